/*
 * Holds a rotation in degrees and a vertical flip per image, keyed by its SOP common module, and
 * raises OrientationsChanged. Each setter also takes a flag for whether the user started the
 * change.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Pacs.ViewerDicomImaging {
	public interface IOrientationManager {
        ushort GetRotationDegrees(SOPCommonModuleIOD imageID);
        void SetRotationDegrees(SOPCommonModuleIOD imageID, ushort rotationInDegrees, bool wasUserInitiated = true);
        /// <summary>
        /// The delta is a signed short, unlike the unsigned value GetRotationDegrees returns, so it
        /// can be negative.
        /// </summary>
        void AddRotationDegrees(SOPCommonModuleIOD imageID, short rotationInDegrees, bool wasUserInitiated = true);
		bool GetFlipAlongVerticalAccess(SOPCommonModuleIOD imageID);
        void SetFlipAlongVerticalAccess(SOPCommonModuleIOD imageID, bool flipAlongVerticalAccess, bool wasUserInitiated = true);
		event EventHandler OrientationsChanged;
	}
}
