using Meltavex.Pacs.Documents;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    
    /// <summary>
    /// lastDocument is the document shown before the change, so handlers can compare the old and
    /// new content.
    /// </summary>
    public delegate void DocumentChangedHandler(IHangingProtocolControl sender, DicomDocument lastDocument);

    /// <summary>
    /// This interface is implemented by controls that can be
    /// used in conjuntion with the hanging protocol.
    /// </summary>
    public interface IHangingProtocolControl
    {
        
        /// <summary>
        /// Returns true if the HP control is active and true if the state of the control
        /// shows that there are other hanging protocol controls contained beneath it.
        /// </summary>
        bool HPHasChildren { get; }
        
        /// <summary>
        /// Returns true if the control is active and visible.
        /// </summary>
        bool HPVisible { get; }
        
        /// <summary>
        /// The hosting control that implements the IHangingProtocolControl interface
        /// </summary>
        Control Control { get; }
        
        /// <summary>
        /// Accessor for the uniquely assigned control id.
        /// </summary>
        int ID { get; set; }
        
        /// <summary>
        /// WHEN A CONTROL IS VISIBLE, THIS ACCESSOR CAN BE USED TO GET THE CURRENT DOCUMENT
        /// THAT IS ASSIGNED TO THE CONTROL.  IF A NON EMPTY VALUE IS PASSED TO THIS PROPERTY
        /// THEN AN IN ATTEMPT IS BEGUN TO "LOAD" AND DISPLAY THAT DOCUMENT.
        /// </summary>
        DicomDocument Document { get; set; }
        
        /// <summary>
        /// Indicates that this control's image has been changed.
        /// </summary>
        event DocumentChangedHandler DocumentChanged;
        
        /// <summary>
        /// Method to allow a control to decide Activation or Deactivation.
        /// </summary>
        /// <param name="lastActiveControl">The control that was last active or null if 
        /// Deactivated is the last active control.</param>
        void HPActivated( IHangingProtocolControl lastActiveControl );
        
        /// <summary>
        /// Method to allow a control to decide Activation or Deactivation.
        /// </summary>
        /// <param name="newActiveControl">The control that is currently active or null if
        /// Deactivated is the last active control.</param>
        void HPDeactivated(IHangingProtocolControl newActiveControl);
    }
}
