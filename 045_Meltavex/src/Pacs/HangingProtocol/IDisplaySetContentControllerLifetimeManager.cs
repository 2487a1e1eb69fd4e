/*
 * Disposable manager that, for a settable presentation group, exposes an observable collection of
 * display set content controllers.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySetContentControllerLifetimeManager : 
        IDisposable
    {
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
        IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }
    }
}
