/*
 * Lets BaseControl children pass captured images up to their parents. When a BaseControl is added
 * as a child, the parent subscribes to the child's ImageCaptured event and raises the same args
 * again from itself, so a capture raised by DoImageCapture anywhere in a tree of these controls
 * reaches the outermost one. Removing the child unsubscribes it. Disposables passed to
 * TrackDisposable go to a DisposableBase, whose Dispose runs when the control is disposed with
 * disposing true.
 */
using System;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    [System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class BaseControl : UserControl
    {
        public event EventHandler<ImageCapturedArgs> ImageCaptured;

        protected virtual void OnImageCaptured(ImageCapturedArgs e)
        {
            if (ImageCaptured != null)
                ImageCaptured(this, e);
        }

        public void DoImageCapture(byte[] image)
        {
            this.OnImageCaptured(new ImageCapturedArgs(image));
        }

        internal virtual void OnChildImageCaptured(object sender, ImageCapturedArgs e)
        {
            this.OnImageCaptured(e);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is BaseControl)
                (e.Control as BaseControl).ImageCaptured += OnChildImageCaptured;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            // Unsubscribing here stops a detached child from still passing its captures to this
            // former parent.
            if (e.Control is BaseControl)
                (e.Control as BaseControl).ImageCaptured -= OnChildImageCaptured;
        }

        private DisposableBase _disposableBase = new DisposableBase();
        protected void TrackDisposable(IDisposable d) { _disposableBase.TrackDisposable(d); }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposableBase.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
