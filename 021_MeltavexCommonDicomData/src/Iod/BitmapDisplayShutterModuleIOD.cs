/*
 * Represents a bitmap display shutter module over IODLegacy's element list: a CS shape string plus
 * three integer fields stored through the base's GetUShort/SetUShort helpers.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BitmapDisplayShutterModuleIOD: IODLegacy
    {
        /// <summary>
        /// A fresh module gets ShutterShape set to BITMAP through the property setter. The
        /// ElementList overload leaves whatever shape the supplied list already holds.
        /// </summary>
        public BitmapDisplayShutterModuleIOD():base(){ShutterShape="BITMAP";}
        public BitmapDisplayShutterModuleIOD (ElementList el):base(el){}
                public string ShutterShape
        {
            get {return GetString(VrDictionary.Tags.ShutterShape);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.ShutterShape,VR.CS,value);}
        }
                public int ShutterOverlayGroup
        {
            // GetUShort's result is returned as int, so callers receive the value widened rather
            // than as ushort.
            get {return GetUShort(VrDictionary.Tags.ShutterOverlayGroup);}
            set {SetUShort(VrDictionary.Tags.ShutterOverlayGroup,value);}
        }
                public int ShutterPresentationValue
        {
            get {return GetUShort(VrDictionary.Tags.ShutterPresentationValue);}
            set {SetUShort(VrDictionary.Tags.ShutterPresentationValue,value);}
        }
                public int ShutterPresentationColorCIELabValue
        {
            get {return GetUShort(VrDictionary.Tags.ShutterPresentationColorCIELabValue);}
            // The (short) cast keeps only the low 16 bits. In an unchecked context, 40000 becomes
            // -25536 before SetUShort receives it, while the other setters pass their int
            // unchanged.
            set {SetUShort(VrDictionary.Tags.ShutterPresentationColorCIELabValue,(short)value);}
        }
    }
}
