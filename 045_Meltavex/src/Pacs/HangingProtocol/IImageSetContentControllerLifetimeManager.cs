/*
 * Disposable manager that takes an observable image set sequence and exposes observable image set
 * content controllers.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IImageSetContentControllerLifetimeManager : IDisposable
    {
        IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence { get; set; }
        IObservableEnumerable<IImageSetContentController> ImageSetContentControllers { get; }
    }
}
