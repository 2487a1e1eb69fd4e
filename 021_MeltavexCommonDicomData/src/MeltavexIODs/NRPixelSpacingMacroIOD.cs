/*
 * Exposes nine pixel-spacing elements, eight standard and one private, as PixelSpacingIOD views
 * over elements in the inherited element list. Each accessor first adds an empty element of the
 * declared VR when the tag is absent. It then wraps that element in a new PixelSpacingIOD marked
 * Owned = false, so reading a property is enough to create its element. The matching Has
 * properties test presence without changing the list, and they are how to tell whether a dataset
 * carried the value. Every spacing uses DS except ObjectPixelSpacingInCenterOfBeam, which uses FL.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRPixelSpacingMacroIOD
    /// </summary>
    [Serializable()]
    public sealed class NRPixelSpacingMacroIOD : BasicPixelSpacingCalibrationMacroIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRPixelSpacingMacroIOD( )
        {

        }


        /// <summary>
        /// Construct a NRPixelSpacingMacroIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>
		public NRPixelSpacingMacroIOD( ElementList elist ) : base( elist )
		{ }


        #endregion


        #region " Public Class Level Interfaces "

        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasImagerPixelSpacing
        {
            get
            {
                // This only reports. Unlike the ImagerPixelSpacing getter below, it never adds the
                // element, so call it first when absence must be detected.
                return BaseElementList.Exists( VrDictionary.Tags.ImagerPixelSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets ImagerPixelSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.ImagerPixelSpacing, VR.DS )]
        public PixelSpacingIOD ImagerPixelSpacing
        {
            get
            {
                // Reading this property on a dataset without the tag inserts an empty DS element,
                // and HasImagerPixelSpacing returns true from then on.
                if ( !BaseElementList.Exists( VrDictionary.Tags.ImagerPixelSpacing ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.ImagerPixelSpacing, VR.DS ) );
                }
                // A fresh PixelSpacingIOD is built on every read, so two reads return distinct
                // wrapper objects around the same Element fetched by Get.
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.ImagerPixelSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasNominalScannedPixelSpacing
        {
            get
            {
                return BaseElementList.Exists( VrDictionary.Tags.NominalScannedPixelSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets NominalScannedPixelSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.NominalScannedPixelSpacing, VR.DS )]
        public PixelSpacingIOD NominalScannedPixelSpacing
        {
            get
            {
                // This is the same add-if-missing step as ImagerPixelSpacing. Because of the
                // Exists check, Add is attempted only when the tag is missing, so repeated reads
                // do not add again.
                if ( !BaseElementList.Exists( VrDictionary.Tags.NominalScannedPixelSpacing ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.NominalScannedPixelSpacing, VR.DS ) );
                }
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.NominalScannedPixelSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasImagePlanePixelSpacing
        {
            get
            {
                // This has no side effect. The ImagePlanePixelSpacing getter, by contrast, leaves
                // an element behind even when the caller only wanted to check for a value.
                return BaseElementList.Exists( VrDictionary.Tags.ImagePlanePixelSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets ImagePlanePixelSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.ImagePlanePixelSpacing, VR.DS )]
        public PixelSpacingIOD ImagePlanePixelSpacing
        {
            get
            {
                // Add runs only on the first read of a missing tag. Later reads find the element
                // and go straight to Get.
                if ( !BaseElementList.Exists( VrDictionary.Tags.ImagePlanePixelSpacing ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.ImagePlanePixelSpacing, VR.DS ) );
                }
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.ImagePlanePixelSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasCompensatorPixelSpacing
        {
            get
            {
                // Once any read of CompensatorPixelSpacing has run, this returns true, whether or
                // not a value was ever written.
                return BaseElementList.Exists( VrDictionary.Tags.CompensatorPixelSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets CompensatorPixelSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.CompensatorPixelSpacing, VR.DS )]
        public PixelSpacingIOD CompensatorPixelSpacing
        {
            get
            {
                if ( !BaseElementList.Exists( VrDictionary.Tags.CompensatorPixelSpacing ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.CompensatorPixelSpacing, VR.DS ) );
                }
                // Get is reached only once the element is known to exist, because the branch above
                // adds it when it is missing.
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.CompensatorPixelSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasDetectorElementSpacing
        {
            get
            {
                // Check this before reading DetectorElementSpacing if an absent tag must stay
                // absent.
                return BaseElementList.Exists( VrDictionary.Tags.DetectorElementSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets DetectorElementSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.DetectorElementSpacing, VR.DS )]
        public PixelSpacingIOD DetectorElementSpacing
        {
            get
            {
                if ( !BaseElementList.Exists( VrDictionary.Tags.DetectorElementSpacing ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.DetectorElementSpacing, VR.DS ) );
                }
                // Owned is set in an object initializer, so it is assigned right after the
                // constructor runs and before the wrapper is returned.
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.DetectorElementSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasPresentationPixelSpacing
        {
            get
            {
                // This only reports. Any read of PresentationPixelSpacing turns a false result
                // here into true.
                return BaseElementList.Exists( VrDictionary.Tags.PresentationPixelSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets PresentationPixelSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.PresentationPixelSpacing, VR.DS )]
        public PixelSpacingIOD PresentationPixelSpacing
        {
            get
            {
                if ( !BaseElementList.Exists( VrDictionary.Tags.PresentationPixelSpacing ) )
                {
                    // The inserted element carries VR DS, the same VR named in the VRAttribute on
                    // this property.
                    BaseElementList.Add( new Element( VrDictionary.Tags.PresentationPixelSpacing, VR.DS ) );
                }
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.PresentationPixelSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasPrinterPixelSpacing
        {
            get
            {
                return BaseElementList.Exists( VrDictionary.Tags.PrinterPixelSpacing );
            }
        }

        
        /// <summary>
        /// Gets or Sets PrinterPixelSpacing
        /// </summary>
        [VRAttribute( VrDictionary.Tags.PrinterPixelSpacing, VR.DS )]
        public PixelSpacingIOD PrinterPixelSpacing
        {
            get
            {
                if ( !BaseElementList.Exists( VrDictionary.Tags.PrinterPixelSpacing ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.PrinterPixelSpacing, VR.DS ) );
                }
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.PrinterPixelSpacing ) ) { Owned = false };
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasObjectPixelSpacingInCenterOfBeam
        {
            get
            {
                // The element tested here is created with VR FL by its accessor, so this pair
                // differs from the others only in VR.
                return BaseElementList.Exists( VrDictionary.Tags.ObjectPixelSpacingInCenterOfBeam );
            }
        }

        
        /// <summary>
        /// Gets or Sets ObjectPixelSpacingInCenterOfBeam
        /// </summary>
        [VRAttribute( VrDictionary.Tags.ObjectPixelSpacingInCenterOfBeam, VR.FL )]
        public PixelSpacingIOD ObjectPixelSpacingInCenterOfBeam
        {
            get
            {
                if ( !BaseElementList.Exists( VrDictionary.Tags.ObjectPixelSpacingInCenterOfBeam ) )
                {
                    // FL here matches the VRAttribute above. The other eight accessors use DS, so
                    // a copy of this block made for another tag needs its VR changed to match that
                    // tag.
                    BaseElementList.Add( new Element( VrDictionary.Tags.ObjectPixelSpacingInCenterOfBeam, VR.FL ) );
                }
                // The same PixelSpacingIOD type wraps this FL element as wraps the DS ones, and
                // the wrapper is built the same way whatever the VR.
                return new PixelSpacingIOD( BaseElementList.Get( VrDictionary.Tags.ObjectPixelSpacingInCenterOfBeam ) ) { Owned = false };
            }
        }

        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasMeltavexPixelSpacing
        {
            get
            {
                // The private tag is passed to Exists as uint, whereas the VRAttribute casts it to
                // VrDictionary.Tags. The numeric tag value is the same in both.
                return BaseElementList.Exists( (uint)PrivateDictionary.Tags.NR_PIXEL_SPACING );
            }
        }


        /// <summary>
        /// Gets or Sets MeltavexPixelSpacing
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_PIXEL_SPACING, VR.DS )]
        public PixelSpacingIOD MeltavexPixelSpacing
        {
            get
            {
                // Exists, Add and Get all take the uint form of the private tag, so the three
                // calls address one element.
                if ( !BaseElementList.Exists( (uint)PrivateDictionary.Tags.NR_PIXEL_SPACING ) )
                {
                    // A missing private element is created as DS, matching the VRAttribute.
                    BaseElementList.Add( new Element( (uint)PrivateDictionary.Tags.NR_PIXEL_SPACING, VR.DS ) );
                }
                // As with the standard tags, each read returns a new PixelSpacingIOD over the one
                // stored element, marked Owned = false.
                return new PixelSpacingIOD( BaseElementList.Get( (uint)PrivateDictionary.Tags.NR_PIXEL_SPACING ) ) { Owned = false };
            }
        }

        #endregion

    }
}
