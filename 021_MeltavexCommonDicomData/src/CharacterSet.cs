/*
 * Wraps a character-set element, whose tag must be SpecificCharacterSet or
 * SpecificCharacterSetOfFileSetDescriptorFile, and turns its values into .NET text encodings. Two
 * static tables, built once by the static constructor, translate between enum members and value
 * strings. ToCharacterSet normalizes a string, looks it up, and throws UnknownCharacterSet for
 * anything not listed. Each constructor, the indexer setter, Add and the BaseElement setter change
 * the element and then call updateEncodingFromCharsets. That call rebuilds the charsets list and
 * both encodings from scratch, so DefaultEncoding, ExtensionEncoding and GetEncoder follow the
 * values as set through this class. Dispose releases the element only when this instance owns it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData
{
    public sealed class CharacterSet : IDisposable
    {
        #region Public Inner Classes

        /// <summary>
        /// Thrown by ToCharacterSet; Given holds the string after trimming, upper-casing and any
        /// '-' or '_' replacement, not the caller's raw input.
        /// </summary>
        public class UnknownCharacterSet : System.Exception
        {
            string given = "";
            public string Given { get { return given; } }

            public UnknownCharacterSet( string given )
                : base( "Unknown Character Set" )
            {
                this.given = given;
            }
        }

        #endregion

        #region Public Enums

        /// <summary>
        /// Empty stands for a blank value; every other member has exactly one canonical string in
        /// internalToString, and each of those strings is also a key in internalToEnum, so a member
        /// round-trips through CharsetToString and ToCharacterSet.
        /// </summary>
        public enum CharacterSets
        {
            Empty,
            IsoIr6,
            IsoIr100,
            IsoIr101,
            IsoIr109,
            IsoIr110,
            IsoIr144,
            IsoIr192,
            Gb18030,
            IsoIr127,
            IsoIr126,
            IsoIr138,
            IsoIr148,
            IsoIr13,
            IsoIr166,
            Iso2022Ir6,
            Iso2022Ir100,
            Iso2022Ir101,
            Iso2022Ir109,
            Iso2022Ir110,
            Iso2022Ir144,
            Iso2022Ir126,
            Iso2022Ir127,
            Iso2022Ir138,
            Iso2022Ir148,
            Iso2022Ir13,
            Iso2022Ir166,
            Iso2022Ir87,
            Iso2022Ir159,
            Iso2022Ir149,
        }

        #endregion

        #region Public Static Methods and Fields

        /// <summary>
        /// Used for upper-casing in ToCharacterSet, so lookups give the same result whatever the
        /// thread's current culture is.
        /// </summary>
        public static readonly CultureInfo DefaultCultureInfo = new CultureInfo( "en-US" );

        /// <summary>
        /// Filled only by createInternalToString; every enum member has an entry, so
        /// CharsetToString throws KeyNotFoundException only for an integer cast that names no
        /// member.
        /// </summary>
        static Dictionary<CharacterSets, string> internalToString;
        /// <summary>
        /// Keys are upper case because ToCharacterSet upper-cases its input before looking it up;
        /// several aliases such as "ISO IR100" map to the same member.
        /// </summary>
        static Dictionary<string, CharacterSets> internalToEnum;

        /// <summary>
        /// Builds both tables before any static or instance member runs, which ToCharacterSet and
        /// updateEncodingFromCharsets depend on.
        /// </summary>
        static CharacterSet()
        {
            createInternalToString();
        }

        public static string CharsetToString( CharacterSets cs )
        {
            return internalToString[cs];
        }

        /// <summary>
        /// Blank or whitespace input returns Empty without a lookup; a null argument fails at Trim.
        /// </summary>
        public static CharacterSets ToCharacterSet( string cs )
        {
            CharacterSets returnValue = CharacterSets.Empty;

            string normalCharset = cs.Trim().ToUpper( DefaultCultureInfo );
            if ( normalCharset.Length > 0 )
            {
                if ( internalToEnum.ContainsKey( normalCharset ) == false )
                {
                    // The exact form is tried first, then '-' and '_' become spaces. For example,
                    // "iso-ir 100" becomes "ISO-IR 100", misses, becomes "ISO IR 100" and maps to
                    // IsoIr100. By contrast, "ISO-IR 101" becomes "ISO IR 101", which is not a
                    // key, so it throws.
                    normalCharset = normalCharset.Replace( '-', ' ' );
                    normalCharset = normalCharset.Replace( '_', ' ' );
                    if ( internalToEnum.ContainsKey( normalCharset ) == false )
                    {
                        throw new CharacterSet.UnknownCharacterSet( normalCharset );
                    }
                }
                returnValue = internalToEnum[normalCharset];
            }
            return returnValue;
        }

        #endregion


        #region CharacterSet Constructor

        /// <summary>
        /// Owns a new element holding the single value "ISO_IR 100", so Dispose will dispose it.
        /// </summary>
        public CharacterSet()
        {
            owned = true;
            baseElement = new Element( VrDictionary.Tags.SpecificCharacterSet, VR.CS, "ISO_IR 100" );
            init();
        }

        /// <summary>
        /// Leaves Owned false, so the caller keeps responsibility for disposing e; an element with
        /// no values first gets "ISO_IR 100" added to it.
        /// </summary>
        public CharacterSet( Element e )
        {
            if ( e.Tag != VrDictionary.Tags.SpecificCharacterSet &&
                 e.Tag != VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
            {
                throw new UnexpectedElementException( "Invalid Element for Character Set.", VrDictionary.Tags.SpecificCharacterSet );
            }
            baseElement = e;
            // The default is written into the caller's element itself, not into a copy held here.
            if ( e.VM == 0 )
            {
                baseElement.Add( "ISO_IR 100" );
            }
            init();
        }

        #endregion

        #region Private and Internal Things
        
        /// <summary>
        /// May be null after Dispose or after BaseElement is set to null;
        /// updateEncodingFromCharsets then yields an empty list and code page 1252 for both
        /// encodings.
        /// </summary>
        Element baseElement;
        /// <summary>
        /// Distinct, non-blank values in element order; because blanks and repeats are skipped, it
        /// can be shorter than the element's value count.
        /// </summary>
        List<CharacterSets> charsets = new List<CharacterSets>();

        /// <summary>
        /// Used for indexer position 0 and, after updateEncodingFromCharsets, never null.
        /// </summary>
        System.Text.Encoding internalDefaultEncoding;
        /// <summary>
        /// Used for every position other than 0; if no value selects its own extension encoding, it
        /// is the same object as the default encoding.
        /// </summary>
        System.Text.Encoding internalExtensionEncoding;

        /// <summary>
        /// Parses every value, so one unrecognized string makes this throw UnknownCharacterSet
        /// partway through, with charsets and the encodings only partly rebuilt.
        /// </summary>
        void updateEncodingFromCharsets()
        {
            charsets.Clear();

            internalDefaultEncoding = null;
            internalExtensionEncoding = null;

            if ( baseElement != null )
            {
                for ( int index = 0 ; index < baseElement.VM ; index++ )
                {
                    string value = baseElement.GetValue( index ) as string;
                    if ( value.Trim().Length == 0 )
                    {
                        // ( 0008,0005 ) is 
                        //    a. Not Present; or
                        //    b. Zero Length (Only a single Value may have zero length) 
                        //       and Code Extensions are not used; or 
                        //    c. Contains a single Value and Code Extensions are used.

                        // If we have more than one value.
                        if ( baseElement.VM > 1 )
                        {
                            // Code page 1252 is only a starting point here: a later value in the
                            // loop can still overwrite the default encoding.
                            internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1252 );
                        }
                        continue;
                    }
                    else
                    {
                        // Repeated values are added to charsets only once, but each one still
                        // passes through the switch below.
                        CharacterSets cs = ToCharacterSet( value );
                        if ( charsets.Contains( cs ) == false )
                        {
                            charsets.Add( cs );
                        }
                    }

                    // Each case writes one of the two fields, so for each field the last value in
                    // the loop wins. For example, "ISO_IR 101","ISO_IR 144" leaves the default at
                    // code page 1251. IsoIr192, Gb18030, Iso2022Ir87 and Iso2022Ir159 set the
                    // extension encoding; every other member sets the default.
                    switch ( ToCharacterSet(value) )
                    {
                        case CharacterSets.IsoIr101: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1250 ); break;
                        case CharacterSets.IsoIr109: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1254 ); break;
                        case CharacterSets.IsoIr110: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1257 ); break;

                        case CharacterSets.IsoIr144: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1251 ); break;


                        case CharacterSets.IsoIr192: internalExtensionEncoding = System.Text.Encoding.GetEncoding(65001); break;
                        case CharacterSets.Gb18030: internalExtensionEncoding = System.Text.Encoding.GetEncoding( 54936 ); break;
                        case CharacterSets.IsoIr127: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1256 ); break;
                        case CharacterSets.IsoIr126: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1253 ); break;

                        case CharacterSets.IsoIr138: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1255 ); break;
                        case CharacterSets.IsoIr148: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1254 ); break;
                        case CharacterSets.IsoIr13: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 932 ); break;
                        case CharacterSets.IsoIr166: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 874 ); break;
 
                        case CharacterSets.Iso2022Ir101: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1250 ); break;
                        case CharacterSets.Iso2022Ir109: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1254 ); break;
                        case CharacterSets.Iso2022Ir110: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1257 ); break;
                        case CharacterSets.Iso2022Ir144: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1251 ); break;


                        case CharacterSets.Iso2022Ir127: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1256 ); break;
                        case CharacterSets.Iso2022Ir126: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1253 ); break;
                        case CharacterSets.Iso2022Ir138: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1255 ); break;
                        case CharacterSets.Iso2022Ir148: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1254 ); break;
                        case CharacterSets.Iso2022Ir13: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 932 ); break;
                        case CharacterSets.Iso2022Ir166: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 874 ); break; 
                        
                        case CharacterSets.Iso2022Ir87: internalExtensionEncoding = System.Text.Encoding.GetEncoding( 50220 ); break;
                        case CharacterSets.Iso2022Ir159: internalExtensionEncoding = System.Text.Encoding.GetEncoding( 50220 ); break;
                        case CharacterSets.Iso2022Ir149: internalDefaultEncoding = System.Text.Encoding.GetEncoding( 949 ); break;

                        case CharacterSets.IsoIr6:
                        case CharacterSets.IsoIr100:
                        // Iso2022Ir6 and Iso2022Ir100 have no case of their own and fall here, so
                        // they also select code page 1252.
                        default:
                            internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1252 );
                            break;
                    }
                }
            }

            // If still nothing.
            if ( internalDefaultEncoding == null )
            {
                // Example: the single value "ISO IR 192" sets only the extension encoding to
                // 65001, so the default becomes that same encoding here.
                if ( internalExtensionEncoding == null )
                {
                    internalDefaultEncoding = System.Text.Encoding.GetEncoding( 1252 );
                }
                else
                {
                    internalDefaultEncoding = internalExtensionEncoding;
                }
            }

            // If no extended character set.
            if ( internalExtensionEncoding == null )
            {
                // Example: "ISO 2022 IR 6","ISO 2022 IR 87" gives default 1252 and extension
                // 50220, while "ISO_IR 100" alone gives 1252 for both.
                internalExtensionEncoding = internalDefaultEncoding;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a new alias must not duplicate an existing
        /// string; aliases in internalToEnum must be upper case to be reachable.
        /// </summary>
        static void createInternalToString()
        {
            internalToString = new Dictionary<CharacterSets, string>();
            internalToString.Add( CharacterSets.IsoIr6, "ISO IR 6" );
            internalToString.Add( CharacterSets.IsoIr100, "ISO_IR 100" );
            internalToString.Add( CharacterSets.IsoIr101, "ISO_IR 101" );
            internalToString.Add( CharacterSets.IsoIr109, "ISO_IR 109" );
            internalToString.Add( CharacterSets.IsoIr110, "ISO_IR 110" );
            internalToString.Add( CharacterSets.IsoIr144, "ISO_IR 144" );
            internalToString.Add( CharacterSets.IsoIr192, "ISO IR 192" );
            internalToString.Add( CharacterSets.Gb18030, "GB18030" );
            internalToString.Add( CharacterSets.IsoIr127, "ISO_IR 127" );
            internalToString.Add( CharacterSets.IsoIr126, "ISO_IR 126" );
            internalToString.Add( CharacterSets.IsoIr138, "ISO_IR 138" );
            internalToString.Add( CharacterSets.IsoIr148, "ISO_IR 148" );
            internalToString.Add( CharacterSets.IsoIr13, "ISO_IR 13" );
            internalToString.Add( CharacterSets.IsoIr166, "ISO_IR 166" );
            internalToString.Add( CharacterSets.Iso2022Ir6, "ISO 2022 IR 6" );
            internalToString.Add( CharacterSets.Iso2022Ir100, "ISO 2022 IR 100" );
            internalToString.Add( CharacterSets.Iso2022Ir101, "ISO 2022 IR 101" );
            internalToString.Add( CharacterSets.Iso2022Ir109, "ISO 2022 IR 109" );
            internalToString.Add( CharacterSets.Iso2022Ir110, "ISO 2022 IR 110" );
            internalToString.Add( CharacterSets.Iso2022Ir144, "ISO 2022 IR 144" );
            internalToString.Add( CharacterSets.Iso2022Ir127, "ISO 2022 IR 127" );
            internalToString.Add( CharacterSets.Iso2022Ir126, "ISO 2022 IR 126" );
            internalToString.Add( CharacterSets.Iso2022Ir138, "ISO 2022 IR 138" );
            internalToString.Add( CharacterSets.Iso2022Ir148, "ISO 2022 IR 148" );
            internalToString.Add( CharacterSets.Iso2022Ir13, "ISO 2022 IR 13" );
            internalToString.Add( CharacterSets.Iso2022Ir166, "ISO 2022 IR 166" );
            internalToString.Add( CharacterSets.Iso2022Ir87, "ISO 2022 IR 87" );
            internalToString.Add( CharacterSets.Iso2022Ir159, "ISO 2022 IR 159" );
            internalToString.Add( CharacterSets.Iso2022Ir149, "ISO 2022 IR 149" );

            // ToCharacterSet never looks up the empty string, since it returns Empty for blank
            // input first; these entries keep the two tables symmetric.
            internalToString.Add( CharacterSets.Empty, "" );

            internalToEnum = new Dictionary<string, CharacterSets>();
            internalToEnum.Add( "ISO IR 6", CharacterSets.IsoIr6 );
            internalToEnum.Add( "ISO_IR 100", CharacterSets.IsoIr100 );
            internalToEnum.Add( "ISO IR 100", CharacterSets.IsoIr100 );
            internalToEnum.Add( "ISO IR100", CharacterSets.IsoIr100 );
            internalToEnum.Add( "ISO_IR 101", CharacterSets.IsoIr101 );
            internalToEnum.Add( "ISO_IR 109", CharacterSets.IsoIr109 );
            internalToEnum.Add( "ISO_IR 110", CharacterSets.IsoIr110 );
            internalToEnum.Add( "ISO_IR 144", CharacterSets.IsoIr144 );
            internalToEnum.Add( "ISO IR 192", CharacterSets.IsoIr192 );
            internalToEnum.Add( "GB18030", CharacterSets.Gb18030 );
            internalToEnum.Add( "ISO_IR 127", CharacterSets.IsoIr127 );
            internalToEnum.Add( "ISO_IR 126", CharacterSets.IsoIr126 );
            internalToEnum.Add( "ISO_IR 138", CharacterSets.IsoIr138 );
            internalToEnum.Add( "ISO_IR 148", CharacterSets.IsoIr148 );
            internalToEnum.Add( "ISO_IR 13", CharacterSets.IsoIr13 );
            internalToEnum.Add( "ISO_IR 166", CharacterSets.IsoIr166 );
            internalToEnum.Add( "ISO 2022 IR 6", CharacterSets.Iso2022Ir6 );
            internalToEnum.Add( "ISO 2022 IR 100", CharacterSets.Iso2022Ir100 );
            internalToEnum.Add( "ISO 2022 IR 101", CharacterSets.Iso2022Ir101 );
            internalToEnum.Add( "ISO 2022 IR 109", CharacterSets.Iso2022Ir109 );
            internalToEnum.Add( "ISO 2022 IR 110", CharacterSets.Iso2022Ir110 );
            internalToEnum.Add( "ISO 2022 IR 144", CharacterSets.Iso2022Ir144 );
            internalToEnum.Add( "ISO 2022 IR 127", CharacterSets.Iso2022Ir127 );
            internalToEnum.Add( "ISO 2022 IR 126", CharacterSets.Iso2022Ir126 );
            internalToEnum.Add( "ISO 2022 IR 138", CharacterSets.Iso2022Ir138 );
            internalToEnum.Add( "ISO 2022 IR 148", CharacterSets.Iso2022Ir148 );
            internalToEnum.Add( "ISO 2022 IR 13", CharacterSets.Iso2022Ir13 );
            internalToEnum.Add( "ISO 2022 IR 166", CharacterSets.Iso2022Ir166 );
            internalToEnum.Add( "ISO 2022 IR 87", CharacterSets.Iso2022Ir87 );
            internalToEnum.Add( "ISO 2022 IR 159", CharacterSets.Iso2022Ir159 );
            internalToEnum.Add( "ISO 2022 IR 149", CharacterSets.Iso2022Ir149 );
            internalToEnum.Add( "", CharacterSets.Empty );
        }

        /// <summary>
        /// Shared tail of both constructors; it runs after baseElement is set, because the rebuild
        /// reads it.
        /// </summary>
        private void init()
        {
            updateEncodingFromCharsets();
        }

         #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Afterwards baseElement and charsets are null, so members that read them can no longer be
        /// used on this instance.
        /// </summary>
        public void Dispose()
        {
            if ( owned )
            {
                ( (Model)baseElement ).Dispose();
            }
            baseElement = null;
            charsets = null;
        }

        bool owned = false;
        /// <summary>
        /// Decides whether Dispose also disposes the element; only the parameterless constructor
        /// sets it to true.
        /// </summary>
        public bool Owned
        {
            get
            {
                return owned;
            }
            set
            {
                owned = value;
            }
        }

        /// <summary>
        /// Counts the element's values, including blank ones, so it can exceed the number of
        /// entries in charsets.
        /// </summary>
        public int Count
        {
            get
            {
                return baseElement.VM;
            }
        }

       
        public CharacterSets this[int index]
        {
            get
            {
                // Handles an element whose list of values is longer than charsets, as when a blank
                // value is skipped. For example, with values "","ISO 2022 IR 87", the value count
                // is 2 and charsets holds only Iso2022Ir87, so this[1] returns charsets[0].
                if (index > 0 && index + 1 == baseElement.VM && charsets.Count < baseElement.VM)
                {
                    return charsets[index-1];
                }
                return charsets[index];
            }
            set
            {
                // Writes the canonical string for value into the element, then rebuilds so the
                // encodings match the new value.
                baseElement.SetValue( index, CharsetToString( value ) );
                updateEncodingFromCharsets();
            }
        }

        /// <summary>
        /// A member already present in charsets is not appended again, but the rebuild runs either
        /// way.
        /// </summary>
        public void Add( CharacterSets value )
        {
            if ( charsets.Contains(value) == false ) 
            {
                baseElement.Add(CharsetToString( value ));
            }
            updateEncodingFromCharsets();
        }

        /// <summary>
        /// A replacement element is checked for the same two tags as the constructor; null is
        /// accepted.
        /// </summary>
        public Element BaseElement
        {
            get
            {
                return baseElement;
            }
            set
            {
                if ( value != null &&
                     value.Tag != VrDictionary.Tags.SpecificCharacterSet &&
                     value.Tag != VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
                {
                    throw new UnexpectedElementException( "Invalid DicomElement for Character Set.", VrDictionary.Tags.SpecificCharacterSet );
                }
                baseElement = value;
                updateEncodingFromCharsets();
            }
        }

        public System.Text.Encoding DefaultEncoding
        {
            get
            {
                return internalDefaultEncoding;
            }
        }

        public System.Text.Encoding ExtensionEncoding
        {
            get
            {
                return internalExtensionEncoding;
            }
        }

        /// <summary>
        /// Index 0 gets the default encoding; any other index, negative ones included, gets the
        /// extension encoding.
        /// </summary>
        public System.Text.Encoding GetEncoder( int index )
        {
            if ( index == 0 )
            {
                return internalDefaultEncoding;
            }
            else
            {
                return internalExtensionEncoding;
            }
        }

        #endregion
    }
}
