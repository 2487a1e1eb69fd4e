using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIods
{
    /// <summary>
    /// NRPresentationStateIOD
    /// </summary>
    public class NRPresentationStateIOD : PrivateDataIOD
    {
        #region " Constants "

        /// <summary>
        /// private tag (0071,3001) holding the orientation sequence
        /// </summary>
        private const VrDictionary.Tags OrientationSequenceTag = (VrDictionary.Tags)0x00713001;

        #endregion

        #region " Constructors "

        /// <summary>
        /// Create a new iod with it's own Element List.
        /// </summary>
        public NRPresentationStateIOD( ) : base( "NRPresentationStateIOD" )
        {

        }


        /// <summary>
        /// Construct a NRPresentationStateIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>
        public NRPresentationStateIOD( ElementList elist ) : base( "NRPresentationStateIOD", elist )
        { }


        /// <summary>
        /// Construct a NRPresentationStateIOD instance with the specified element list and ownership.
        /// </summary>
        /// <param name="elist"></param>
        /// <param name="owned"></param>
        public NRPresentationStateIOD( ElementList elist, bool owned ) : base( "NRPresentationStateIOD", elist, owned )
        { }

        #endregion

        #region " Public Class Level Interfaces "

        /// <summary>
        /// Gets the OrientationSequence
        /// </summary>
        public SequenceIOD<NROrientationIOD> OrientationSequence
        {
            get
            {
                // Reading the property creates an empty sequence under the private tag (0071,3001)
                // when none exists.
                if ( !Exists( OrientationSequenceTag ) )
                {
                    BaseElementList.Add( new Element( OrientationSequenceTag, VR.SQ ) );
                }
                // A new SequenceIOD wrapper is built on every call, unlike the cached
                // ReferencedImageSequence, so do not rely on the wrapper keeping its identity
                // between reads.
                return new SequenceIOD<NROrientationIOD>( BaseElementList.Get( OrientationSequenceTag ), 0u );
            }
        }

        #endregion
    }
}
