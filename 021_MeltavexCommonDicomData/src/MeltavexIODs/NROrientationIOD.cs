using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIods
{
    /// <summary>
    /// NROrientationIOD
    /// </summary>
    public class NROrientationIOD : IODLegacy
    {
        #region " Private Variables "

        /// <summary>
        /// cached referenced image sequence
        /// </summary>
        private SequenceIOD<ImageSOPInstanceReferenceMacroIOD> m_referencedImageSequence;

        #endregion

        #region " Constructors "

        /// <summary>
        /// Create a new iod with it's own Element List.
        /// </summary>
        public NROrientationIOD( )
        {

        }


        /// <summary>
        /// Construct a NROrientationIOD instance with the specified element list.
        /// </summary>
        /// <param name="list"></param>
        public NROrientationIOD( ElementList list ) : base( list )
        { }


        /// <summary>
        /// Construct a NROrientationIOD instance with the specified element list and ownership.
        /// </summary>
        /// <param name="elist"></param>
        /// <param name="owned"></param>
        public NROrientationIOD( ElementList elist, bool owned ) : base( elist, owned )
        { }

        #endregion

        #region " Public Class Level Interfaces "

        /// <summary>
        /// Gets the ReferencedImageSequence
        /// </summary>
        public SequenceIOD<ImageSOPInstanceReferenceMacroIOD> ReferencedImageSequence
        {
            get
            {
                // The sequence element is created on first read, so reading the property adds an
                // empty sequence to the list.
                if ( !Exists( VrDictionary.Tags.ReferencedImageSequence ) )
                {
                    BaseElementList.Add( new Element( VrDictionary.Tags.ReferencedImageSequence, VR.SQ ) );
                }
                // The wrapper is built once per instance and reused, so every caller works on the
                // same SequenceIOD.
                if ( m_referencedImageSequence == null )
                {
                    // The 0u argument is passed through to SequenceIOD as given.
                    m_referencedImageSequence = new SequenceIOD<ImageSOPInstanceReferenceMacroIOD>( BaseElementList.Get( VrDictionary.Tags.ReferencedImageSequence ), 0u );
                }
                return m_referencedImageSequence;
            }
        }


        /// <summary>
        /// Gets and Sets the image rotation
        /// </summary>
        public ushort Orientation
        {
            get
            {
                // The image rotation is read as an unsigned 16-bit value.
                return GetUShort( VrDictionary.Tags.ImageRotation );
            }
            set
            {
                SetUShort( VrDictionary.Tags.ImageRotation, value );
            }
        }


        /// <summary>
        /// Gets and Sets whether the image is flipped horizontally
        /// </summary>
        public bool FlipAroundVerticalAxis
        {
            get
            {
                // The comparison ignores case, so "y" also counts as flipped; a missing element or
                // any other text counts as not flipped.
                if ( string.Compare( GetString( VrDictionary.Tags.ImageHorizontalFlip ), "Y", true ) == 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if ( value )
                {
                    // The setter always writes an explicit "Y" or "N", so after any assignment the
                    // element exists.
                    SetString( VrDictionary.Tags.ImageHorizontalFlip, VR.CS, "Y" );
                }
                else
                {
                    SetString( VrDictionary.Tags.ImageHorizontalFlip, VR.CS, "N" );
                }
            }
        }

        #endregion
    }
}
