/*
 * Delegate signatures for lightbox and object events; each takes the sender first, then a study
 * document, hanging protocol, cancel arguments or the affected object.
 */
using System.ComponentModel;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Internal, unlike the other delegates here, so only this assembly can declare handlers of
    /// this type.
    /// </summary>
    internal delegate void LightBoxSelectionChangeHandler( object sender, StudyDocumentViewModel studyDocument, HangingProtocolDefinition hangingProtocol);
    public delegate void LightBoxStudyDocumentHandler( object sender, StudyDocumentViewModel document);

    /// <summary>
    /// The constraint limits A to CancelEventArgs or a subclass, so every handler receives a Cancel
    /// property it can set.
    /// </summary>
    public delegate void ObjectCancelEventHandler<A>( object sender, A args )
        where A : CancelEventArgs;

    public delegate void ObjectChangedEventHandler( object sender, object obj );

    public delegate void ObjectChangingEventHandler( object sender, object obj );

    public delegate void ObjectClosedEventHandler( object sender, object obj );

    public delegate void ObjectOpenedEventHandler( object sender, object obj );
}
