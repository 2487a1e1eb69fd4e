/*
 * Event argument types for commands: one carries a captured image as a byte array, the other an
 * audit record of an operation name and its details.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ImageCapturedArgs : EventArgs
    {
        private byte[] _image;
        public ImageCapturedArgs(byte[] image)
        {
            _image = image;
        }

        public byte[] Image
        {
            get { return _image; }
        }
    }

    public class AuditArgs : EventArgs
    {
        public AuditArgs(string operation, string details)
        {
            Operation = operation;
            Details = details;
        }

        public string Operation { get; private set; }
        public string Details { get; private set; }
    }
}
