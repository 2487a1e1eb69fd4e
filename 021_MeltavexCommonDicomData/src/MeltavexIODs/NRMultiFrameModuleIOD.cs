using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRMultiFrameModuleIOD
    /// </summary>
    [Serializable()]
    public sealed class NRMultiFrameModuleIOD : MultiFrameModuleIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRMultiFrameModuleIOD( )
        {

        }


        /// <summary>
        /// Construct a NRMultiFrameModuleIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>

		public NRMultiFrameModuleIOD( ElementList elist ) : base( elist )
		{ }


        #endregion

        #region " Public Class Level Interfaces"

        /// <summary>
        /// Gets if MeltavexOriginalNumberOfFrames exists
        /// </summary>
        public bool HasMeltavexOriginalNumberOfFrames
        {
            get
            {
                // Check this before reading MeltavexOriginalNumberOfFrames, because the integer
                // getter cannot show whether the element was present.
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES );
            }
        }

        /// <summary>
        /// Gets and Sets the original number of frames.
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES, VR.IS )]
        public int MeltavexOriginalNumberOfFrames
        {
            get
            {
                // The value is stored as an IS (integer string) element and read back through
                // GetInteger as an int.
                return GetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES );
            }
            set
            {
                // Every assignment is written, including one equal to the current value; this
                // setter does not compare first.
                SetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES, value );
            }
        }

        #endregion
    }
}
