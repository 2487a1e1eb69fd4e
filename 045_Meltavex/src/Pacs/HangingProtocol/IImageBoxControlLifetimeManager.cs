/*
 * Disposable manager exposing observable image box controls for a presentation group.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IImageBoxControlLifetimeManager :
    IDisposable
    {
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
        IObservableEnumerable<ImageBoxControl> ImageBoxControls { get; }
        /// <summary>
        /// Events asking a listener to suspend layout and later resume it.
        /// </summary>
        event EventHandler SuspendLayoutRequest;
        event EventHandler ResumeLayoutRequest;
    }
}
