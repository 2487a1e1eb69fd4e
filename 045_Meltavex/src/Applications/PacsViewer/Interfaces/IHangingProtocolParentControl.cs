using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    
    /// <summary>
    /// lastActiveChild is the previously active child and may be null when no child was active
    /// before.
    /// </summary>
    public delegate void ActiveChildChangedHandler(IHangingProtocolParentControl sender,
                                                   IHangingProtocolControl lastActiveChild);
    
    /// <summary>
    /// Raised with the document the newly active child now shows.
    /// </summary>
    public delegate void ActiveDocumentChangedHandler(
        IHangingProtocolParentControl sender, DicomDocument newActiveDocument);
    
    /// <summary>
    /// Controls that implement the IHangingProtocolParentControl interface are containing
    /// controls that manage one or more controls of a type that implement 
    /// IHangingProtocolControl.  When a hanging protocol is set on a
    /// parent control it makes changes to the number and arrangement of child controls.
    /// The parent control will create a control for every image box that is required by
    /// a hanging protocol.  When the hanging protocol of a containing control changes
    /// the size and arrangement of existing controls need to be changed in addition to 
    /// adding or removing controls.
    /// </summary>
    public interface IHangingProtocolParentControl
    {
        /// <summary>
        /// Setting a protocol adds, removes and resizes children to fit its image boxes.
        /// </summary>
        LegacyHangingProtocol HangingProtocol { get; set; }
        
        /// <summary>
        /// Changing the active child raises ActiveChildChanged with the previous child.
        /// </summary>
        IHangingProtocolControl ActiveChild { get; set; }
        
        event ActiveChildChangedHandler ActiveChildChanged;
        
        event ActiveDocumentChangedHandler ActiveDocumentChanged;

        /// <summary>
        /// The index gives the image box slot in the current protocol that the new child fills.
        /// </summary>
        IHangingProtocolControl CreateChildControl(int index);
        
        /// <summary>
        /// The caller passes only a child that this parent created.
        /// </summary>
        void RemoveChildControl(IHangingProtocolControl control);
        
        /// <summary>
        /// Reapplies size and arrangement after children are added or removed.
        /// </summary>
        void UpdateControls();
    }
}
