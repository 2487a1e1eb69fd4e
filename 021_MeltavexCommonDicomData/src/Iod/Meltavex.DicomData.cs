using System;
using Meltavex.Common;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Simplified interface to arbitrary-length lists of doubles.
    /// </summary>
    /// <remarks>
    /// Uses an underlying Element that is expected to be of type FD.  Note that this class uses
    /// an arbitrary-length list to hold the values.
    /// Note that doubles have been chosen over single-precision floats because it is much easier
    /// to perform casts using the double type while avoiding conversion errors found while using
    /// a float type.  This choice also reduces potential problems arising from converting double
    /// (VR.FD) Elements into a float-based type, since not all values may fit in the range of a
    /// float.  Because of this, the underlying Element always returns and sets values using this
    /// type.
    /// 
    /// Additionally, the IList interface methods have been implemented explicitly to prevent
    /// overload issues.
    /// </remarks>
    public sealed class DoubleList : System.Collections.Generic.IList<double>
    {
        /// <summary>
        /// The only state held. Every member below asks this element for its values again on each
        /// call, so the list keeps no values of its own.
        /// </summary>
        private Element ee;

        /// <summary>
        /// Exposes the element passed to the constructor. It is never null, and its VR is always
        /// FD, because the constructor rejects anything else.
        /// </summary>
        public Element BaseElement
        {
            get
            {
                return ee;
            }
        }

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="DoubleList"/> using a specified <see cref="Element"/> instance.
        /// </summary>
        /// <param name="e">The underlying <see cref="Element"/> of the <see cref="DoubleList"/>.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="e"/> parameter is null.</exception>
        /// <exception cref="IncompatibleTypeException">The <see cref="Element"/> instance was of the wrong type.</exception>
        public DoubleList(Element e)
	    {
            // A null element would make every later call throw NullReferenceException, so the
            // check is done up front.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only FD elements are accepted. The indexer and the enumerator cast each stored value
            // straight to double and depend on this check.
            if (e.VR != VR.FD)
            {
                throw new IncompatibleTypeException();
            }

            // The element is fixed here and never replaced, so BaseElement always returns the same
            // instance.
            ee = e;
	    }

        #endregion Constructors

        #region IList<double> Members

        /// <summary>
        /// The explicit IList and ICollection members below repeat the public members further down
        /// line for line. A change to one set must be made to the other too, or callers will see
        /// different results depending on whether they hold a DoubleList or an interface reference.
        /// </summary>
        int System.Collections.Generic.IList<double>.IndexOf(double item)
        {
            return ee.ValuesLocal.IndexOf(item);
        }

        void System.Collections.Generic.IList<double>.Insert(int index, double item)
        {
            ee.ValuesLocal.Insert(index, item);
        }

        void System.Collections.Generic.IList<double>.RemoveAt(int index)
        {
            ee.ValuesLocal.RemoveAt(index);
        }

        double System.Collections.Generic.IList<double>.this[int index]
        {
            get
            {
                // The unboxing cast only succeeds when the stored object is a double. A value of
                // any other type throws InvalidCastException here.
                return (double)ee.ValuesLocal[index];
            }
            set
            {
                ee.ValuesLocal[index] = value;
            }
        }

        #endregion

        #region ICollection<double> Members

        void System.Collections.Generic.ICollection<double>.Add(double item)
        {
            ee.ValuesLocal.Add(item);
        }

        void System.Collections.Generic.ICollection<double>.Clear()
        {
            ee.ValuesLocal.Clear();
        }

        bool System.Collections.Generic.ICollection<double>.Contains(double item)
        {
            return ee.ValuesLocal.Contains(item);
        }

        void System.Collections.Generic.ICollection<double>.CopyTo(double[] array, int arrayIndex)
        {
            ee.ValuesLocal.CopyTo(array, arrayIndex);
        }

        int System.Collections.Generic.ICollection<double>.Count
        {
            get
            {
                return ee.ValuesLocal.Count;
            }
        }

        bool System.Collections.Generic.ICollection<double>.IsReadOnly
        {
            get
            {
                return ee.ValuesLocal.IsReadOnly;
            }
        }

        /// <summary>
        /// Returns false without touching the element when the item is absent. The list is scanned
        /// twice, once by Contains and once by Remove.
        /// </summary>
        bool System.Collections.Generic.ICollection<double>.Remove(double item)
        {
            if (ee.ValuesLocal.Contains(item))
            {
                ee.ValuesLocal.Remove(item);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region IEnumerable<double> Members

        System.Collections.Generic.IEnumerator<double> System.Collections.Generic.IEnumerable<double>.GetEnumerator()
        {
            // Both enumerators are built over the element's value enumerator and not over
            // GetArrayValue.
            return new DoubleEnumerator(ee);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new DoubleEnumerator(ee);
        }

        #endregion

        #region IList<double> Members

        /// <summary>
        /// The public members from here on carry the same behaviour as the explicit implementations
        /// above.
        /// </summary>
        public int IndexOf(double item)
        {
            return ee.ValuesLocal.IndexOf(item);
        }

        public void Insert(int index, double item)
        {
            ee.ValuesLocal.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            ee.ValuesLocal.RemoveAt(index);
        }

        public double this[int index]
        {
            get
            {
                // Index range checks are left to the list returned by GetArrayValue.
                return (double)ee.ValuesLocal[index];
            }
            set
            {
                ee.ValuesLocal[index] = value;
            }
        }

        #endregion

        #region ICollection<double> Members

        /// <summary>
        /// The value goes into whatever list GetArrayValue returns, with no check of its own.
        /// </summary>
        public void Add(double item)
        {
            ee.ValuesLocal.Add(item);
        }

        /// <summary>
        /// Clearing leaves the element in place. Only its values are removed.
        /// </summary>
        public void Clear()
        {
            ee.ValuesLocal.Clear();
        }

        public bool Contains(double item)
        {
            return ee.ValuesLocal.Contains(item);
        }

        /// <summary>
        /// Array and index checks are left to the list returned by GetArrayValue.
        /// </summary>
        public void CopyTo(double[] array, int arrayIndex)
        {
            ee.ValuesLocal.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return ee.ValuesLocal.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ee.ValuesLocal.IsReadOnly;
            }
        }

        /// <summary>
        /// Returns true only after Contains has found the item. When the item is absent, nothing is
        /// changed.
        /// </summary>
        public bool Remove(double item)
        {
            if (ee.ValuesLocal.Contains(item))
            {
                ee.ValuesLocal.Remove(item);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region IEnumerable<double> Members

        /// <summary>
        /// Each call returns a new enumerator that starts before the first value.
        /// </summary>
        public System.Collections.Generic.IEnumerator<double> GetEnumerator()
        {
            return new DoubleEnumerator(ee);
        }

        #endregion

        #region DoubleEnumerator Class

        /// <summary>
        /// Adapts the element's untyped value enumerator to IEnumerator&lt;double&gt;, casting each
        /// value as it is read.
        /// </summary>
        internal class DoubleEnumerator : System.Collections.Generic.IEnumerator<double>
        {
            private Element parent;
            private System.Collections.IEnumerator element;

            /// <summary>
            /// The enumerator keeps the element it was created from, even if other code later
            /// changes the element's values.
            /// </summary>
            public DoubleEnumerator(Element e)
            {
                parent = e;
                // Taken once at construction. Reset goes back through this same enumerator and
                // does not request a new one.
                element = parent.GetValueEnumerator();
            }

            #region IEnumerator<double> Members

            double System.Collections.Generic.IEnumerator<double>.Current
            {
                get
                {
                    // Behaviour before the first MoveNext or after the last value is whatever the
                    // underlying enumerator does. A non-double value throws InvalidCastException.
                    return (double)element.Current;
                }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Both fields are nulled, so any use of the enumerator after Dispose throws
            /// NullReferenceException.
            /// </summary>
            void IDisposable.Dispose()
            {
                parent = null;
                element = null;
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    // The value is boxed again as a double for callers of the non-generic
                    // interface.
                    return (double)element.Current;
                }
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return element.MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                element.Reset();
            }

            #endregion
        }

        #endregion
    }


    /// <summary>
    /// Typed accessors for the DX Anatomy Imaged module. All reads and writes go to the element
    /// list held by the base class.
    /// </summary>
    public sealed class DXAnatomyImagedModuleIOD : IODLegacy
    {

        /// <summary>
        /// Creates a new DX Anatomy Imaged Module IOD.
        /// </summary>

        public DXAnatomyImagedModuleIOD() : base() { }

        ///<summary>
        /// Creates a new DX Anatomy Imaged Module IOD with specified ElementList.
        /// </summary>

        public DXAnatomyImagedModuleIOD(ElementList el) : base(el) { }

        ///<summary>
        /// Image plane(s) or regions of the body where one or more imaging procedures were performed on a patient's body.
        /// Laterality (Type: 1).
        /// </summary>

        public string ImageLaterality
        {
            get
            {
                // What is returned when the element is absent is decided by GetString in the base
                // class.
                return GetString(VrDictionary.Tags.ImageLaterality);
            }
            set
            {
                // Null is rejected, but an empty string is passed through to SetString as is.
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ImageLaterality, VR.CS, value);
            }
        }

        ///<summary>
        /// Sequence of coded terms corresponding to focus area of one or more imaging procedures that produced this
        /// image within the procedures specified.
        /// Anatomic Region Sequence (Type: 1).
        /// </summary>

        public CodeSequenceMacroIOD AnatomicRegionSequence
        {
            get
            {
                // Reading this property adds an empty SQ element when none is present, so a plain
                // get changes the element list. Any later write will then include the empty
                // sequence.
                if ( !elist.Exists(VrDictionary.Tags.AnatomicRegionSequence) )
                {
                    elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence,
                    VR.SQ));
                }
                // A new wrapper is created on every read, over the single element stored under
                // this tag.
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
            }
        }

        ///<summary>
        /// Sequence of modifiers of terms included in the Anatomic Region Sequence (0008,2228).
        /// Anatomic Region Modifier Sequence (Type: 3).
        /// </summary>

        public CodeSequenceMacroIOD AnatomicRegionModifierSequence
        {
            get
            {
                if ( !elist.Exists(VrDictionary.Tags.AnatomicRegionModifierSequence) )
                {
                    // Same rule as above: the first read creates the element, even though this
                    // sequence is Type 3.
                    elist.Add(new Element(VrDictionary.Tags.AnatomicRegionModifierSequence,
                    VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AnatomicRegionModifierSequence));
            }
        }

        ///<summary>
        /// Anatomic structure(s) that are the primary or only anatomic structure of interest.
        /// Primary Anatomic Structure Sequence (Type: 1).
        /// </summary>

        public CodeSequenceMacroIOD PrimaryAnatomicStructureSequence
        {
            get
            {
                if ( !elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence) )
                {
                    // The first read creates an empty SQ element under this tag.
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence,
                    VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
            }
        }

        ///<summary>
        /// Modifiers further clarifying the anatomic structure specified in the Primary Anatomic Structure Sequence
        /// (0008,2230).
        /// Primary Anatomic Structure Modifier Sequence (Type: 1C).
        /// </summary>

        public CodeSequenceMacroIOD PrimaryAnatomicStructureModifierSequence
        {
            get
            {
                if ( !elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence) )
                {
                    // The first read creates the element, whether or not the condition for this
                    // Type 1C sequence holds.
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence,
                    VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence));
            }
        }

        ///<summary>
        /// Value for the Code Value element in a defined context group.
        /// Grp 0008 Elm 0100. Code Value (Type: 1).
        /// </summary>

        public string CodeValue
        {
            get
            {
                return GetString(VrDictionary.Tags.CodeValue);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                // Code Value is stored as SH. Null is rejected before the write.
                SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
            }
        }

        ///<summary>
        /// Designates the coding scheme within which the code value is uniquely defined.
        /// Coding Scheme Designator (Type: 1).
        /// </summary>

        public string CodingSchemeDesignator
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeDesignator);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
            }
        }

        ///<summary>
        /// A version label for the coding scheme.
        /// Coding Scheme Version (Type: 1C).
        /// </summary>

        public string CodingSchemeVersion
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeVersion);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
            }
        }

        ///<summary>
        /// Definition of the Coded Concept Value.
        /// Code Meaning (Type: 1).
        /// </summary>

        public string CodeMeaning
        {
            get
            {
                return GetString(VrDictionary.Tags.CodeMeaning);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
            }
        }

        ///<summary>
        /// Internationally unique human-legible string for coded concepts used when context is allowed to vary at
        /// level of object realization.
        /// Context Identifier (Type: 2).
        /// </summary>

        public string ContextIdentifier
        {
            get
            {
                return GetString(VrDictionary.Tags.ContextIdentifier);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ContextIdentifier, VR.CS, value);
            }
        }

        ///<summary>
        /// DICOM mapping resource to which context group is mapped.
        /// Mapping Resource (Type: 3).
        /// </summary>

        public string MappingResource
        {
            get
            {
                return GetString(VrDictionary.Tags.MappingResource);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.MappingResource, VR.CS, value);
            }
        }

        ///<summary>
        /// Date and time the CID specified by Context Identifier was last updated.
        /// Context Group Version (Type: 1).
        /// </summary>

        public DateTime ContextGroupVersion
        {
            get
            {
                // Date and time handling, including the case of a missing element, is left to
                // GetDateTime in the base class.
                return GetDateTime(VrDictionary.Tags.ContextGroupVersion);
            }
            set
            {
                 SetDateTime(VrDictionary.Tags.ContextGroupVersion, value);
            }
        }

        ///<summary>
        /// Indicates whether locally-defined extensions to this context group have been permitted.
        /// Context Group Extension Flag (Type: 1).
        /// </summary>

        public bool ContextGroupExtensionFlag
        {
            get
            {
                // Leading and trailing spaces are dropped and case is ignored, so "yes" and " YES
                // " read as true. Any other content, including "NO" and an empty value, reads as
                // false.
                if ( GetString(VrDictionary.Tags.ContextGroupExtensionFlag).Trim().ToUpper() == "YES" )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Only the two upper-case forms are ever written, and both read back as expected
                // through the getter.
                string boolStr = value ? "YES" : "NO";
                // This setter adds a new CS element through elist.Add rather than going through
                // SetString like the string properties do.
                elist.Add(new Element(VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, (object) boolStr));
            }
        }

        ///<summary>
        /// Date and time the locally-defined extension to the context group specified by Context Identifier was last
        /// updated.
        /// Context Group Local Version (Type: 1).
        /// </summary>

        public DateTime ContextGroupLocalVersion
        {
            get
            {
                return GetDateTime(VrDictionary.Tags.ContextGroupLocalVersion);
            }
            set
            {
                 SetDateTime(VrDictionary.Tags.ContextGroupLocalVersion, value);
            }
        }

        ///<summary>
        /// Uniquely identifies the creator of the locally-defined extension to the context group specified by Context
        /// Identifier.
        /// Context Group Extension Creator UID (Type: 1).
        /// </summary>

        public Uid ContextGroupExtensionCreatorUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid);
            }
            set
            {
                 SetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, value);
            }
        }

    }

    /// <summary>
    /// Typed accessors for the DX Detector module. They share the element list given to the
    /// constructor, or created by the base class.
    /// </summary>
    public sealed class DXDetectorModuleIOD : IODLegacy
    {

        /// <summary>
        /// Creates a new DX Detector Module IOD.
        /// </summary>

        public DXDetectorModuleIOD() : base() { }

        ///<summary>
        /// Creates a new DX Detector Module IOD with specified ElementList.
        /// </summary>

        public DXDetectorModuleIOD(ElementList el) : base(el) { }

        ///<summary>
        /// Type of detector.
        /// Detector Type (Type: 1).
        /// </summary>

        public string DetectorType
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorType);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorType, VR.CS, value);
            }
        }

        ///<summary>
        /// Configuration of detector.
        /// Detector Configuration (Type: 3).
        /// </summary>

        public string DetectorConfiguration
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorConfiguration);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorConfiguration, VR.CS, value);
            }
        }

        ///<summary>
        /// Description of the detector.
        /// Detector Description (Type: 3).
        /// </summary>

        public string DetectorDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorDescription);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorDescription, VR.LT, value);
            }
        }

        ///<summary>
        /// Description of the detector mode.
        /// Detector Mode (Type: 3).
        /// </summary>

        public string DetectorMode
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorMode);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorMode, VR.LT, value);
            }
        }

        ///<summary>
        /// Manufacturer's designation of the detector unit's identity, for purposes of TSE and calibration
        /// identification.
        /// Detector ID (Type: 3).
        /// </summary>

        public string DetectorID
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorId);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorId, VR.SH, value);
            }
        }

        ///<summary>
        /// Date of the last calibration of the detector, e.g. Flat-Field/Pixel Shift.
        /// Date of Last Detector Calibration (Type: 3).
        /// </summary>

        public DateTime DateOfLastDetectorCalibration
        {
            get
            {
                // Only the date part is read from this element. The time is kept in the separate
                // element below.
                return GetDate(VrDictionary.Tags.DateOfLastDetectorCalibration);
            }
            set
            {
                 SetDate(VrDictionary.Tags.DateOfLastDetectorCalibration, value);
            }
        }

        ///<summary>
        /// Time of the last calibration of the detector, e.g. Flat-Field/Pixel Shift.
        /// Time of Last Detector Calibration (Type: 3).
        /// </summary>

        public DateTime TimeOfLastDetectorCalibration
        {
            get
            {
                // Only the time part is read from this element. The date part of the result comes
                // from GetTime in the base class.
                return GetTime(VrDictionary.Tags.TimeOfLastDetectorCalibration);
            }
            set
            {
                 SetTime(VrDictionary.Tags.TimeOfLastDetectorCalibration, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the <see cref="VrDictionary.Tags.DateOfLastDetectorCalibration"/> and <see cref="VrDictionary.Tags.TimeOfLastDetectorCalibration"/> elements combined into a single value.
        /// </summary>
        public DateTime DateTimeOfLastDetectorCalibration
        {
            get
            {
                // Joins the separate date element and time element into one value. How a missing
                // part is handled is decided by GetCombinedDateTime.
                return GetCombinedDateTime(VrDictionary.Tags.DateOfLastDetectorCalibration, VrDictionary.Tags.TimeOfLastDetectorCalibration);
            }
            set
            {
                // The same value is written twice: its date goes into the date element and its
                // time into the time element. Setting this property always overwrites both.
                SetDate(VrDictionary.Tags.DateOfLastDetectorCalibration, value);
                SetTime(VrDictionary.Tags.TimeOfLastDetectorCalibration, value);
            }
        }

        ///<summary>
        /// Cumulative number of X-Ray exposures made from this unit since last calibration.
        /// Exposures on Detector Since Last Calibration (Type: 3).
        /// </summary>

        public int ExposuresOnDetectorSinceLastCalibration
        {
            get
            {
                // How a missing element or a non-numeric value is handled is decided by
                // GetInteger.
                return GetInteger(VrDictionary.Tags.ExposuresOnDetectorSinceLastCalibration);
            }
            set
            {
                SetInteger(VrDictionary.Tags.ExposuresOnDetectorSinceLastCalibration, value);
            }
        }

        ///<summary>
        /// Cumulative number of X-Ray exposures made on this unit since it was manufactured.
        /// Exposures on Detector Since Manufactured (Type: 3).
        /// </summary>

        public int ExposuresOnDetectorSinceManufactured
        {
            get
            {
                return GetInteger(VrDictionary.Tags.ExposuresOnDetectorSinceManufactured);
            }
            set
            {
                SetInteger(VrDictionary.Tags.ExposuresOnDetectorSinceManufactured, value);
            }
        }

        ///<summary>
        /// Time elapsed between the previous X-Ray exposure, and the exposure resulting in captured image.
        /// Detector Time Since Last Exposure (Type: 3).
        /// </summary>

        public decimal DetectorTimeSinceLastExposure
        {
            get
            {
                // Stored through the base class decimal helpers, so no precision is lost to a
                // double conversion here.
                return GetDecimal(VrDictionary.Tags.DetectorTimeSinceLastExposure);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DetectorTimeSinceLastExposure, value);
            }
        }

        ///<summary>
        /// Duration of time between when the detector begins capturing information from incident radiation, and when
        /// it is activated to send this information to detector electronics.
        /// Detector Active Time (Type: 3).
        /// </summary>

        public decimal DetectorActiveTime
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DetectorActiveTime);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DetectorActiveTime, value);
            }
        }

        ///<summary>
        /// Time between X-Ray exposure and detector activation.
        /// Detector Activation Offset From Exposure (Type: 3).
        /// </summary>

        public decimal DetectorActivationOffsetFromExposure
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DetectorActivationOffsetFromExposure);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DetectorActivationOffsetFromExposure, value);
            }
        }

        ///<summary>
        /// Defines the inherent degree of hardware signal summation (binning) during readout.
        /// Detector Binning (Type: 3).
        /// </summary>

        public DecimalList DetectorBinning
        {
            get
            {
                // The first read adds an empty DS element, so even this Type 3 list will exist
                // after being read.
                if ( !elist.Exists(VrDictionary.Tags.DetectorBinning) )
                {
                    elist.Add(new Element(VrDictionary.Tags.DetectorBinning,
                    VR.DS));
                }
                // A new DecimalList is created on each read, over the element stored under this
                // tag.
                return new DecimalList(elist.Get(VrDictionary.Tags.DetectorBinning));
            }
        }

        ///<summary>
        /// Manufacturer of the detector.
        /// Detector Manufacturer Name (Type: 2).
        /// </summary>

        public string DetectorManufacturerName
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorManufacturerName);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorManufacturerName, VR.LO, value);
            }
        }

        ///<summary>
        /// Manufacturer's model name of the detector.
        /// Detector Manufacturer's Model Name (Type: 2).
        /// </summary>

        public string DetectorManufacturersModelName
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorManufacturersModelName);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorManufacturersModelName, VR.LO, value);
            }
        }

        ///<summary>
        /// Indicates whether detector conditions (e.g. temperature, current, voltage) deviated from nominal during
        /// image capture.
        /// Detector Conditions Nominal Flag (Type: 3).
        /// </summary>

        public bool DetectorConditionsNominalFlag
        {
            get
            {
                // Same parsing rule as the other flags: only a trimmed, case-insensitive "YES"
                // gives true.
                if ( GetString(VrDictionary.Tags.DetectorConditionsNominalFlag).Trim().ToUpper() == "YES" )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                string boolStr = value ? "YES" : "NO";
                // Written as a new CS element through elist.Add, the same as the other flag
                // setters.
                elist.Add(new Element(VrDictionary.Tags.DetectorConditionsNominalFlag, VR.CS, (object) boolStr));
            }
        }

        ///<summary>
        /// Temperature of the detector (e.g., CCD IC) at image capture, in degrees C.
        /// Detector Temperature (Type: 3).
        /// </summary>

        public decimal DetectorTemperature
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DetectorTemperature);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DetectorTemperature, value);
            }
        }

        ///<summary>
        /// Sensitivity of the detector unit (for film scanners, that part of the DX Detector Module that scans the
        /// film) in ISO speed units.
        /// Sensitivity (Type: 3).
        /// </summary>

        public decimal Sensitivity
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.Sensitivity);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.Sensitivity, value);
            }
        }

        ///<summary>
        /// Identifies the shape of the field of view (FOV) of a detector.
        /// Field of View Shape (Type: 1).
        /// </summary>

        public string FieldOfViewShape
        {
            get
            {
                return GetString(VrDictionary.Tags.FieldOfViewShape);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.FieldOfViewShape, VR.CS, value);
            }
        }

        ///<summary>
        /// Dimensions of the Field of View (FOV).
        /// Field of View Dimensions (Type: 1C).
        /// </summary>

        public IntegerList FieldOfViewDimensions
        {
            get
            {
                // The first read adds an empty IS element. The wrapper returned is an IntegerList,
                // not a DecimalList.
                if ( !elist.Exists(VrDictionary.Tags.FieldOfViewDimensions) )
                {
                    elist.Add(new Element(VrDictionary.Tags.FieldOfViewDimensions,
                    VR.IS));
                }
                return new IntegerList(elist.Get(VrDictionary.Tags.FieldOfViewDimensions));
            }
        }

        ///<summary>
        /// Center of Field of View (FOV) relative to the center of each isocentrically rotated frame, in centimeters.
        /// Field of View Origin (Type: 1C).
        /// </summary>

        public DecimalList FieldOfViewOrigin
        {
            get
            {
                // The first read adds an empty DS element under this tag.
                if ( !elist.Exists(VrDictionary.Tags.FieldOfViewOrigin) )
                {
                    elist.Add(new Element(VrDictionary.Tags.FieldOfViewOrigin,
                    VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.FieldOfViewOrigin));
            }
        }

        ///<summary>
        /// Angle from y axis of image row axis, measured clockwise, in degrees.
        /// Field of View Rotation (Type: 1).
        /// </summary>

        public decimal FieldOfViewRotation
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.FieldOfViewRotation);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.FieldOfViewRotation, value);
            }
        }

        ///<summary>
        /// Horizontal viewing mode of field of view.
        /// Field of View Horizontal Flip (Type: 1).
        /// </summary>

        public bool FieldOfViewHorizontalFlip
        {
            get
            {
                // Only a trimmed, case-insensitive "YES" gives true. Anything else, including a
                // missing value, gives false.
                if ( GetString(VrDictionary.Tags.FieldOfViewHorizontalFlip).Trim().ToUpper() == "YES" )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Only "YES" or "NO" is ever written.
                string boolStr = value ? "YES" : "NO";
                elist.Add(new Element(VrDictionary.Tags.FieldOfViewHorizontalFlip, VR.CS, (object) boolStr));
            }
        }

        ///<summary>
        /// Nominal physical separation, column spacing \ row spacing, in mm, between pixels on the flat panel imager.
        /// Imager Pixel Spacing (Type: 1C).
        /// </summary>

        public DecimalList ImagerPixelSpacing
        {
            get
            {
                // The first read adds an empty DS element. The comment above describes two values,
                // column spacing then row spacing, in that order.
                if ( !elist.Exists(VrDictionary.Tags.ImagerPixelSpacing) )
                {
                    elist.Add(new Element(VrDictionary.Tags.ImagerPixelSpacing,
                    VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.ImagerPixelSpacing));
            }
        }

        ///<summary>
        /// Physical dimensions, x\y, of detector element, in mm, e.g., CCD.
        /// Detector Element Physical Size (Type: 1C).
        /// </summary>

        public DecimalList DetectorElementPhysicalSize
        {
            get
            {
                // The first read adds an empty DS element under this tag.
                if ( !elist.Exists(VrDictionary.Tags.DetectorElementPhysicalSize) )
                {
                    elist.Add(new Element(VrDictionary.Tags.DetectorElementPhysicalSize,
                    VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.DetectorElementPhysicalSize));
            }
        }

        ///<summary>
        /// Physical spacing, x\y, in mm of detector element, e.g., CCD.
        /// Detector Element Spacing (Type: 3).
        /// </summary>

        public DecimalList DetectorElementSpacing
        {
            get
            {
                // The first read adds an empty DS element, even though this element is Type 3.
                if ( !elist.Exists(VrDictionary.Tags.DetectorElementSpacing) )
                {
                    elist.Add(new Element(VrDictionary.Tags.DetectorElementSpacing,
                    VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.DetectorElementSpacing));
            }
        }

        ///<summary>
        /// Area of the imaging device that is sensitive to the X-Ray photons.
        /// Detector Active Shape (Type: 3).
        /// </summary>

        public string DetectorActiveShape
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorActiveShape);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DetectorActiveShape, VR.CS, value);
            }
        }

        ///<summary>
        /// Width and height, x\y, in mm for the area of detection on the imaging device.
        /// Detector Active Dimensions (Type: 1C).
        /// </summary>

        public DecimalList DetectorActiveDimensions
        {
            get
            {
                // The first read adds an empty DS element under the Detector Active Dimensions
                // tag.
                if ( !elist.Exists(VrDictionary.Tags.DetectorActiveDimensions) )
                {
                    elist.Add(new Element(VrDictionary.Tags.DetectorActiveDimensions,
                    VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.DetectorActiveDimensions));
            }
        }

        ///<summary>
        /// Centre coordinates of the area of detection on the imaging device related to the centre of the image, in
        /// mm.
        /// Detector Active Dimensions (Type: 1C).
        /// </summary>

        public DecimalList DetectorActiveOrigin
        {
            get
            {
                // The existence check, the add and the get below all use the Detector Active
                // Dimensions tag. Reading this property therefore touches the same element as
                // DetectorActiveDimensions.
                if ( !elist.Exists(VrDictionary.Tags.DetectorActiveDimensions) )
                {
                    elist.Add(new Element(VrDictionary.Tags.DetectorActiveDimensions,
                    VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.DetectorActiveDimensions));
            }
        }

        ///<summary>
        /// User defined cassette identifier.
        /// Cassette ID (Type: 3).
        /// </summary>

        public string CassetteID
        {
            get
            {
                return GetString(VrDictionary.Tags.CassetteID);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                // Stored as CS, with null rejected before the write.
                SetString(VrDictionary.Tags.CassetteID, VR.CS, value);
            }
        }

        ///<summary>
        /// User defined plate identifier or screen identifier (in Hex).
        /// Plate ID (Type: 3).
        /// </summary>

        public string PlateID
        {
            get
            {
                return GetString(VrDictionary.Tags.PlateId);
            }
            set
            {
                if ( value == null )
                {
                throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PlateId, VR.CS, value);
            }
        }

    }

        /// <summary>
    /// Wrapper class for a DICOM Digital X-Ray Image
    /// </summary>

    public sealed class DXImageIOD : ImageIOD
    {

        /// <summary>
        /// Creates a new DXImageIOD.
        /// </summary>

        public DXImageIOD() : base()
        {
        }

        ///<summary>
        /// Creates a new DXImageIOD with specified ElementList.
        /// </summary>

        public DXImageIOD(ElementList el) : base(el) { }

        ///<summary>
        /// SpecimenIdentification
        /// </summary>

        public SpecimenIdentificationModule SpecimenIdentification
        {
            get
            {
                // Each module property below builds a new wrapper over the same element list on
                // every read. Nothing is cached, so all the modules read and write one shared
                // store, and a write made through one wrapper is seen by every other.
                return new SpecimenIdentificationModule(elist);
            }
        }

        ///<summary>
        /// DXSeriesModule
        /// </summary>

        public DXSeriesModuleIOD DXSeriesModule
        {
            get
            {
                return new DXSeriesModuleIOD(elist);
            }
        }

        ///<summary>
        /// FrameOfReferenceModule
        /// </summary>

        public FrameOfReferenceModuleIOD FrameOfReferenceModule
        {
            get
            {
                return new FrameOfReferenceModuleIOD(elist);
            }
        }

        ///<summary>
        /// ContrastBolusModule
        /// </summary>

        public ContrastBolusModuleIOD ContrastBolusModule
        {
            get
            {
                return new ContrastBolusModuleIOD(elist);
            }
        }

        ///<summary>
        /// DisplayShutterModule
        /// </summary>

        public DisplayShutterModuleIOD DisplayShutterModule
        {
            get
            {
                return new DisplayShutterModuleIOD(elist);
            }
        }

        ///<summary>
        /// DeviceModule
        /// </summary>

        public DeviceModuleIOD DeviceModule
        {
            get
            {
                return new DeviceModuleIOD(elist);
            }
        }

        ///<summary>
        /// InterventionModule
        /// </summary>

        public InterventionModuleIOD InterventionModule
        {
            get
            {
                return new InterventionModuleIOD(elist);
            }
        }

        ///<summary>
        /// XRayCollimatorModule
        /// </summary>

        public XRayCollimatorModuleIOD XRayCollimatorModule
        {
            get
            {
                return new XRayCollimatorModuleIOD(elist);
            }
        }

        ///<summary>
        /// XRayTomographyAcquisitionModule
        /// </summary>

        public XRayTomographyAcquisitionModuleIOD XRayTomographyAcquisitionModule
        {
            get
            {
                return new XRayTomographyAcquisitionModuleIOD(elist);
            }
        }

        ///<summary>
        /// XRayAcquisitionDoseModule
        /// </summary>

        public XRayAcquisitionDoseModuleIOD XRayAcquisitionDoseModule
        {
            get
            {
                return new XRayAcquisitionDoseModuleIOD(elist);
            }
        }

        ///<summary>
        /// XRayGenerationModule
        /// </summary>

        public XRayGenerationModuleIOD XRayGenerationModule
        {
            get
            {
                return new XRayGenerationModuleIOD(elist);
            }
        }

        ///<summary>
        /// XRayFiltrationModule
        /// </summary>

        public XRayFiltrationModuleIOD XRayFiltrationModule
        {
            get
            {
                return new XRayFiltrationModuleIOD(elist);
            }
        }

        ///<summary>
        /// XRayGridModule
        /// </summary>

        public XRayGridModuleIOD XRayGridModule
        {
            get
            {
                return new XRayGridModuleIOD(elist);
            }
        }

        ///<summary>
        /// DXAnatomyImagedModule
        /// </summary>

        public DXAnatomyImagedModuleIOD DXAnatomyImagedModule
        {
            get
            {
                // Lazy creation in this module's sequence getters adds elements to the shared
                // list, so reading through this wrapper can change what the other modules see.
                return new DXAnatomyImagedModuleIOD(elist);
            }
        }

        ///<summary>
        /// DXImageModule
        /// </summary>

        public DXImageModuleIOD DXImageModule
        {
            get
            {
                return new DXImageModuleIOD(elist);
            }
        }

        ///<summary>
        /// DXDetectorModule
        /// </summary>

        public DXDetectorModuleIOD DXDetectorModule
        {
            get
            {
                // Reading list or sequence properties through this wrapper can also add empty
                // elements to the shared list.
                return new DXDetectorModuleIOD(elist);
            }
        }

        ///<summary>
        /// DXPositioningModule
        /// </summary>

        public DXPositioningModuleIOD DXPositioningModule
        {
            get
            {
                return new DXPositioningModuleIOD(elist);
            }
        }

        ///<summary>
        /// OverlayPlaneModule
        /// </summary>

        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            get
            {
                return new OverlayPlaneModuleIOD(elist);
            }
        }

        ///<summary>
        /// Curvemodule
        /// </summary>

        public CurvemoduleIOD Curvemodule
        {
            get
            {
                return new CurvemoduleIOD(elist);
            }
        }

        ///<summary>
        /// VOILUTModule
        /// </summary>

        public VOILUTModuleIOD VOILUTModule
        {
            get
            {
                return new VOILUTModuleIOD(elist);
            }
        }

        ///<summary>
        /// ImageHistogramModule
        /// </summary>

        public ImageHistogramModuleIOD ImageHistogramModule
        {
            get
            {
                return new ImageHistogramModuleIOD(elist);
            }
        }

        ///<summary>
        /// AcquisitionContextModule
        /// </summary>

        public AcquisitionContextModuleIOD AcquisitionContextModule
        {
            get
            {
                return new AcquisitionContextModuleIOD(elist);
            }
        }

    }

}
