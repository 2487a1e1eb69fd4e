/*
 * Disposable controller holding two collections, image set and display set content controllers,
 * each with add, remove and clear methods and an enumerable view.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IImageSetAssignmentController : IDisposable
    {
        IEnumerable<IImageSetContentController> ImageSetContentControllers { get; }
        IEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }
        void AddImageSetContentController( IImageSetContentController controller );
        void RemoveImageSetContentController( IImageSetContentController controller );
        void ClearImageSetContentControllers();
        /// <summary>
        /// The display set methods mirror the image set methods above one for one.
        /// </summary>
        void AddDisplaySetContentController( IDisplaySetContentController controller );
        void RemoveDisplaySetContentController( IDisplaySetContentController controller );
        void ClearDisplaySetContentControllers();
    }
}
