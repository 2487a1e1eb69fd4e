using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRVOILUTModuleIOD
    /// </summary>
    [Serializable()]
    public sealed class NRVOILUTModuleIOD : VOILUTModuleIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRVOILUTModuleIOD( )
        {

        }


        /// <summary>
        /// Construct a NRVOILUTModuleIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>

		public NRVOILUTModuleIOD( ElementList elist ) : base( elist )
		{ }


        #endregion

        #region " Public Class Level Interfaces"

        /// <summary>
        /// Gets if WindowCenter exists
        /// </summary>
        public bool HasMeltavexWindowCenter
        {
            get
            {
                // Use this for a presence test, because the MeltavexWindowCenter getter adds the
                // element if it is missing.
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER );
            }
        }

        /// <summary>
        /// Gets the WindowCenter
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER, VR.DS )]
        public DecimalList MeltavexWindowCenter
        {
            get
            {
                // A read inserts an empty DS element when the element is absent, so
                // HasMeltavexWindowCenter is true afterwards.
                if ( !elist.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER ) )
                {
                    elist.Add( new Element( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER, VR.DS ) );
                }

                Element e = elist.Get( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER );
                // A new DecimalList is made over the element on every call; edits made through it
                // change the element itself.
                DecimalList rval = new DecimalList( e );
                return ( rval );
            }
        }


        /// <summary>
        /// Gets if WindowWidth exists
        /// </summary>
        public bool HasMeltavexWindowWidth
        {
            get
            {
                // Use this for a presence test, because the MeltavexWindowWidth getter adds the
                // element if it is missing.
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH );
            }
        }

        /// <summary>
        /// Gets the WindowWidth
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH, VR.DS )]
        public DecimalList MeltavexWindowWidth
        {
            get
            {
                // A read inserts an empty DS element when the element is absent.
                if ( !elist.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH ) )
                {
                    elist.Add( new Element( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH, VR.DS ) );
                }
                Element e = elist.Get( (VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH );

                // A new DecimalList is made over the element on every call; edits go straight into
                // the element.
                DecimalList rval = new DecimalList( e );
                return ( rval );
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasMeltavexColorMapName
        {
            get
            {
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_COLOR_MAP_NAME );
            }
        }

        
        /// <summary>
        /// Gets and Sets MeltavexColorMapName
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_COLOR_MAP_NAME, VR.ST )]
        public string MeltavexColorMapName
        {
            get
            {
                return GetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_COLOR_MAP_NAME );
            }
            set
            {
                // A null, empty or all-whitespace name removes the element rather than storing a
                // blank value, so HasMeltavexColorMapName then returns false.
                if ( string.IsNullOrWhiteSpace( value ) )
                {
                    BaseElementList.Remove( (VrDictionary.Tags)PrivateDictionary.Tags.NR_COLOR_MAP_NAME );
                }
                else
                {
                    // Any other value is stored as ST text exactly as given, with no trimming.
                    SetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_COLOR_MAP_NAME, VR.ST, value );
                }
            }
        }

        #endregion
    }
}
