/*
 * Disposable layout manager holding image box controls within a client rectangle, with suspend and
 * resume calls and a docking change handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IImageBoxControlLayoutManager :
        IDisposable
    {
        Rectangle ClientRectangle { get; set; }
        IEnumerable<ImageBoxControl> ImageBoxControls { get; }
        void AddImageBoxControl( ImageBoxControl ibc );
        void RemoveImageBoxControl( ImageBoxControl ibc );
        void ClearImageBoxControls();
        void SuspendLayout();
        /// <summary>
        /// Pairs with SuspendLayout and takes a recalcLayout flag.
        /// </summary>
        void ResumeLayout( bool recalcLayout );
        void OnDockingChanged( object sender, EventArgs e );

    }
}
