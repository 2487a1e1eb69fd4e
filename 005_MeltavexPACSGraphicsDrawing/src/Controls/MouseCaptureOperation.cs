/*
 * Pairs a MovingOperation value with a Single delta through plain read-write properties that do no
 * validation and do not depend on each other.
 */
#region global using directives

using System;

#endregion

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Being a struct, each assignment or return copies both fields.
    /// </summary>
    public struct MouseCaptureOperation
    {
        private MovingOperation _movingOp;
        private Single _delta;

        public MovingOperation MovingOp
        {
            get { return _movingOp; }
            set { _movingOp = value; }
        }
        public Single Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }
    }
}
