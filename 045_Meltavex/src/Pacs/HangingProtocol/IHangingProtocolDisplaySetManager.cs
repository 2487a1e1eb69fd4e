/*
 * Disposable manager that takes a presentation group and observable image set controllers, and
 * exposes observable display set content controllers.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IHangingProtocolDisplaySetManager : IDisposable
    {
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
        IObservableEnumerable<IImageSetContentController> ImageSetContentControllers { get; set; }
        IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }
    }
}
