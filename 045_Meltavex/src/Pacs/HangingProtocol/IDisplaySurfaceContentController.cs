/*
 * Disposable controller exposing a study presenter display surface, its image box controls as an
 * observable collection, and a settable presentation group.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySurfaceContentController :
    IDisposable
    {
        StudyPresenterDisplaySurface DisplaySurface { get; }
        IObservableEnumerable<ImageBoxControl> ImageBoxControls { get; }
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
    }
}
