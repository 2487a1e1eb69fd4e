/*
 * Exception carrying the fixed message "Incompatible Element Value".
 */
using System;

namespace Meltavex.Common.DicomData {
    public class IncompatibleTypeException : System.Exception {
        public IncompatibleTypeException() : base("Incompatible Element Value") {
        }
    }
}
