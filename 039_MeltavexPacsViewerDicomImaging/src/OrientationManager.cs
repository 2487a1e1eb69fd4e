/*
 * Stores a rotation and a flip about the vertical axis for each image, keyed by SOP Instance UID,
 * and moves them to and from a presentation state's orientation sequence. Loading merges entries
 * without overwriting ones already held. The setters create an entry on first use and mark the
 * store dirty only for user-initiated changes. Saving rebuilds the orientation sequence from the
 * whole store, but only while that dirty flag is set, and then clears it. Loads and setter calls
 * always raise OrientationsChanged, whether or not anything changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIods;
using Meltavex.Instrumentation;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class OrientationManager : IOrientationManager
    {
        /// <summary>
        /// Dirty flag read by SaveOrientations. Only setters called with wasUserInitiated true set
        /// it, so programmatic changes alone never trigger a save. ClearValues does not reset it.
        /// </summary>
        private bool _changesMade;
        private class Orientation
        {
            public Uid SOPInstanceUID;
            public AbstractSyntax ClassUID;
            public UInt16 Degrees;
            public bool FlipAroundVerticalAxis;
        }

        /// <summary>
        /// One Orientation per SOP Instance UID; images without a UID are never stored.
        /// </summary>
        private ConcurrentDictionary<Uid, Orientation> _orientationsByUID = new ConcurrentDictionary<Uid, Orientation>();

        #region IOrientationManager Members

        public void LoadOrientationsFromPresentationState(NRPresentationStateIOD nrPresentationStateIOD)
        {
            foreach (var orientationIOD in nrPresentationStateIOD.OrientationSequence)
            {
                foreach (var referencedImage in orientationIOD.ReferencedImageSequence)
                {
                    // Existing entries keep their values, so settings made before loading win over
                    // the presentation state. A UID listed under several orientation items keeps
                    // the first one met.
                    if (!_orientationsByUID.ContainsKey(referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID))
                    {
                        _orientationsByUID.TryAdd(referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID, new Orientation
                        {
                            SOPInstanceUID = referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID,
                            Degrees = orientationIOD.Orientation,
                            FlipAroundVerticalAxis = orientationIOD.FlipAroundVerticalAxis,
                            ClassUID = referencedImage.SOPInstanceReference.ReferencedSOPClassUID
                        });
                    }
                }
            }
            // Raised once after the whole sequence is read, even if nothing was added. Loading
            // never sets the dirty flag.
            FireOrientationChanged();
        }

        public bool SaveOrientations(PresentationStateModuleIOD presentationState)
        {
            var atLeastOneItemAdded = false;
            if (_changesMade)
            {
                // Existing orientation items are cleared so the sequence is written fresh from the
                // store rather than appended to.
                var nrPresentationState = new NRPresentationStateIOD(presentationState.BaseElementList);
                nrPresentationState.OrientationSequence.Clear();

                // Images with the same degrees and flip are grouped under one orientation item.
                // Example: A and B at 90° unflipped and C at 0° flipped give two items, the first
                // referencing both A and B. Item order follows the dictionary's key order.
                foreach (var uid in _orientationsByUID.Keys)
                {
                    // Check for exact flip and degree match to reference images.
                    var orientationWithUID = nrPresentationState.OrientationSequence.FirstOrDefault(item => item.FlipAroundVerticalAxis == _orientationsByUID[uid].FlipAroundVerticalAxis 
                        && item.Orientation == _orientationsByUID[uid].Degrees);
                    if (orientationWithUID == null)
                    {
                        // Add the UIDs as referenced images.
                        orientationWithUID = new NROrientationIOD();
                        orientationWithUID.Orientation = _orientationsByUID[uid].Degrees;
                        orientationWithUID.FlipAroundVerticalAxis = _orientationsByUID[uid].FlipAroundVerticalAxis;

                        var referencedImage = new ImageSOPInstanceReferenceMacroIOD();
                        referencedImage.SOPInstanceReference.ReferencedSOPClassUID = _orientationsByUID[uid].ClassUID;
                        referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID = uid;
                        orientationWithUID.ReferencedImageSequence.Add(referencedImage);
                        nrPresentationState.OrientationSequence.Add(orientationWithUID);
                        atLeastOneItemAdded = true;
                    }
                    else if (!orientationWithUID.ReferencedImageSequence.Any(refdImage => refdImage.SOPInstanceReference.ReferencedSOPInstanceUID == uid))
                    {
                        // Adds this image to an item created earlier for the same degrees and
                        // flip. The Any check keeps a UID from being referenced twice in one item.
                        var referencedImage = new ImageSOPInstanceReferenceMacroIOD();
                        referencedImage.SOPInstanceReference.ReferencedSOPClassUID = _orientationsByUID[uid].ClassUID;
                        referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID = uid;
                        orientationWithUID.ReferencedImageSequence.Add(referencedImage);
                        atLeastOneItemAdded = true;
                    }
                }

                _changesMade = false;
            }
            // Because the sequence was cleared, this is true whenever changes were pending and the
            // store holds at least one entry. When nothing was pending, the presentation state is
            // left untouched and false is returned.
            return atLeastOneItemAdded;
        }

        public event EventHandler OrientationsChanged;

        /// <summary>
        /// Empties the store without raising OrientationsChanged or changing the dirty flag.
        /// </summary>
        public void ClearValues()
        {
            _orientationsByUID.Clear();
        }
        public int Count()
        {
            return _orientationsByUID.Count();
        }
        #endregion

        #region IOrientationManager Members

        UInt16 IOrientationManager.GetRotationDegrees(SOPCommonModuleIOD image)
        {
            // An image with no UID or no stored entry reports 0 degrees.
            if (image.HasSOPInstanceUID && image.SOPInstanceUID != null && _orientationsByUID.ContainsKey(image.SOPInstanceUID))
            {
                return _orientationsByUID[image.SOPInstanceUID].Degrees;
            }
            return 0;
        }

        void IOrientationManager.SetRotationDegrees(SOPCommonModuleIOD image, UInt16 rotationInDegrees, bool wasUserInitiated)
        {
            // Only the degrees of an existing entry are replaced; its flip is kept. A new entry
            // starts unflipped and records the image's SOP Class UID for saving.
            if (image.HasSOPInstanceUID && _orientationsByUID.ContainsKey(image.SOPInstanceUID))
            {
                _orientationsByUID[image.SOPInstanceUID].Degrees = rotationInDegrees;
            }
            else if (image.HasSOPInstanceUID)
            {
                _orientationsByUID.TryAdd(image.SOPInstanceUID, new Orientation
                {
                    SOPInstanceUID = image.SOPInstanceUID,
                    Degrees = rotationInDegrees,
                    FlipAroundVerticalAxis = false,
                    ClassUID = image.SOPClassUID
                });
            }
            else
            {
                Logging.Default.Warning("OrientationManager.SetRotationDegrees Image does not have an SOPInstanceUID", ErrorSeverity.Warning);
            }

            if (wasUserInitiated)
            {
                _changesMade = true;
            }

            FireOrientationChanged();
        }

        void IOrientationManager.AddRotationDegrees(SOPCommonModuleIOD imageID, Int16 rotationInDegrees, bool wasUserInitiated)
        {
            if (imageID.HasSOPInstanceUID && _orientationsByUID.ContainsKey(imageID.SOPInstanceUID))
            {
                // The ushort and the short add as int, so the sum can be negative before the
                // modulo. Examples: 270 + 180 = 450 gives 90, and 0 + (-90) gives -90, which the
                // next step turns into 270.
                var newDegrees = (_orientationsByUID[imageID.SOPInstanceUID].Degrees + rotationInDegrees) % 360;
                if (newDegrees < 0)
                {
                    newDegrees = 360 + newDegrees;
                }
                _orientationsByUID[imageID.SOPInstanceUID].Degrees = (ushort)newDegrees;
            }
            else if (imageID.HasSOPInstanceUID)
            {
                // For a new entry, the delta itself becomes the angle, normalised the same way:
                // -450 % 360 is -90, stored as 270.
                rotationInDegrees %= 360;
                if (rotationInDegrees < 0)
                {
                    rotationInDegrees = (short)(360 + rotationInDegrees); //rotationInDegrees is a - number here, use + to subtract
                }
                _orientationsByUID.TryAdd(imageID.SOPInstanceUID, new Orientation
                {
                    SOPInstanceUID = imageID.SOPInstanceUID,
                    Degrees = (UInt16)rotationInDegrees,
                    FlipAroundVerticalAxis = false,
                    ClassUID = imageID.SOPClassUID
                });
            }
            else
            {
                Logging.Default.Warning("OrientationManager.AddRotationDegrees: Image does not have an SOPInstanceUID", ErrorSeverity.Warning);
            }

            if (wasUserInitiated)
            {
                _changesMade = true;
            }

            FireOrientationChanged();
        }

        bool IOrientationManager.GetFlipAlongVerticalAccess(SOPCommonModuleIOD image)
        {
            // False for an image with no UID or no entry, so unknown images count as unflipped.
            return image.HasSOPInstanceUID && _orientationsByUID.ContainsKey(image.SOPInstanceUID) 
                && _orientationsByUID[image.SOPInstanceUID].FlipAroundVerticalAxis;
        }

        void IOrientationManager.SetFlipAlongVerticalAccess(SOPCommonModuleIOD image, bool flipAlongVerticalAccess, bool wasUserInitiated)
        {
            if (image.HasSOPInstanceUID && _orientationsByUID.ContainsKey(image.SOPInstanceUID))
            {
                _orientationsByUID[image.SOPInstanceUID].FlipAroundVerticalAxis = flipAlongVerticalAccess;
            }
            else if (image.HasSOPInstanceUID)
            {
                // An entry first created by a flip starts at 0 degrees.
                _orientationsByUID.TryAdd(image.SOPInstanceUID, new Orientation
                {
                    SOPInstanceUID = image.SOPInstanceUID,
                    Degrees = 0,
                    FlipAroundVerticalAxis = flipAlongVerticalAccess,
                    ClassUID = image.SOPClassUID
                });
            }
            else
            {
                Logging.Default.Warning("OrientationManager.SetFlipAlongVerticalAccess: Image does not have an SOPInstanceUID", ErrorSeverity.Warning);
            }

            if (wasUserInitiated)
            {
                _changesMade = true;
            }

            FireOrientationChanged();
        }

        #endregion

        /// <summary>
        /// The null check covers the case with no subscribers. Handlers run synchronously on the
        /// calling thread.
        /// </summary>
        private void FireOrientationChanged()
        {
            if (OrientationsChanged != null)
            {
                OrientationsChanged.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
