/*
 * Disposable manager that receives image set content controllers through add, remove and clear,
 * exposing them as a plain enumerable and display set content controllers as an observable
 * collection.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    interface ISeriesDisplaySetContentControllerLifetimeManager : IDisposable
    {
        IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }
        IEnumerable<IImageSetContentController> ImageSetContentControllers { get; }
        void AddImageSetContentController( IImageSetContentController controller );
        void RemoveImageSetContentController( IImageSetContentController controller );
        void ClearImageSetContentControllers();
    }
}
