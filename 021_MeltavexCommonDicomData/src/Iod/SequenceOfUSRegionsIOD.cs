/*
 * Typed accessors over a Sequence of Ultrasound Regions element, built on the SQIOD base and its
 * inherited Get/Set helpers. Values read with GetULong are exposed as long, those read with
 * GetUShort or GetSignedLong as int, and those read with GetDouble as double. The four table
 * properties instead add an empty element of a fixed VR when missing and wrap it in a list type,
 * so reading them changes the data. Counts such as NumberOfTableBreakPoints and
 * NumberOfTableEntries are separate attributes that the list properties never update.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3 A.22.4 Sequence of Ultrasound Regions Macro
    public sealed class SequenceOfUSRegionsIOD : SQIOD
    {
        //PS 3.3 A.22.4  Table A.22-11
        public SequenceOfUSRegionsIOD() : base(VrDictionary.Tags.SequenceOfUltrasoundRegions)
        {
        }
        /// <summary>
        /// The base constructor receives e first. The element's tag must then be
        /// SequenceOfUltrasoundRegions, or an ApplicationException is thrown.
        /// </summary>
        public SequenceOfUSRegionsIOD(Element e) : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != VrDictionary.Tags.SequenceOfUltrasoundRegions)
            {
                throw new ApplicationException("Invalid Element for Sequence of Ultrasound Regions");
            }
        }
        /// <summary>
        /// The four region corner values are independent properties; nothing here checks that a
        /// minimum is below its maximum, so MinX0 = 10 with MaxX1 = 5 is stored as given.
        /// </summary>
        public long RegionLocationMinX0
        {
            get
            {
                return GetULong(Meltavex.Common.DicomData.VrDictionary.Tags.RegionLocationMinX0);
            }
            set
            {
                SetULong(Meltavex.Common.DicomData.VrDictionary.Tags.RegionLocationMinX0, value);
            }
        }
        public long RegionLocationMinY0
        {
            get
            {
                return GetULong(Meltavex.Common.DicomData.VrDictionary.Tags.RegionLocationMinY0);
            }
            set
            {
                SetULong(VrDictionary.Tags.RegionLocationMinY0, value);
            }
        }
        public long RegionLocationMaxX1
        {
            get
            {
                return GetULong(VrDictionary.Tags.RegionLocationMaxX1);
            }
            set
            {

                SetULong(VrDictionary.Tags.RegionLocationMaxX1, value);
            }
        }
        public long RegionLocationMaxY1
        {
            get
            {
                return GetULong(VrDictionary.Tags.RegionLocationMaxY1);
            }
            set
            {
                SetULong(VrDictionary.Tags.RegionLocationMaxY1, value);
            }
        }
        /// <summary>
        /// Exposed as int but read and written through the US helpers; this class does no range
        /// check, so a value such as 70000 is passed to SetUShort unchanged.
        /// </summary>
        public int PhysicalUnitsXDirection
        {
            get
            {
                return GetUShort(VrDictionary.Tags.PhysicalUnitsXDirection);
            }
            set
            {
                SetUShort(VrDictionary.Tags.PhysicalUnitsXDirection, value);
            }
        }
        public int PhysicalUnitsYDirection
        {
            get
            {
                return GetUShort(VrDictionary.Tags.PhysicalUnitsYDirection);
            }
            set
            {
                SetUShort(VrDictionary.Tags.PhysicalUnitsYDirection, value);
            }
        }
        /// <summary>
        /// Double values go straight through GetDouble and SetDouble with no scaling.
        /// </summary>
        public double PhysicalDeltaX
        {
            get
            {
                return GetDouble(VrDictionary.Tags.PhysicalDeltaX);
            }
            set
            {
                SetDouble(VrDictionary.Tags.PhysicalDeltaX, value);
            }
        }
        public double PhysicalDeltaY
        {
            get
            {
                return GetDouble(VrDictionary.Tags.PhysicalDeltaY);
            }
            set
            {
                SetDouble(VrDictionary.Tags.PhysicalDeltaY, value);
            }
        }
        /// <summary>
        /// Signed int through GetSignedLong, so negative coordinates such as -20 round-trip.
        /// </summary>
        public int ReferencePixelX0
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.ReferencePixelX0);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.ReferencePixelX0, value);
            }
        }
        public int ReferencePixelY0
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.ReferencePixelY0);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.ReferencePixelY0, value);
            }
        }
        public double ReferencePixelPhysicalValueX
        {
            get
            {
                return GetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueX);
            }
            set
            {
                SetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueX, value);
            }
        }
        public double ReferencePixelPhysicalValueY
        {
            get
            {
                return GetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueY);
            }
            set
            {
                SetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueY, value);
            }
        }
        /// <summary>
        /// A coded value kept as a plain int; no enum mapping is done here.
        /// </summary>
        public int RegionSpatialFormat
        {
            get
            {
                return GetUShort(VrDictionary.Tags.RegionSpatialFormat);
            }
            set
            {
                SetUShort(VrDictionary.Tags.RegionSpatialFormat, value);
            }
        }
        public int RegionDataType
        {
            get
            {
                return GetUShort(VrDictionary.Tags.RegionDataType);
            }
            set
            {
                SetUShort(VrDictionary.Tags.RegionDataType, value);
            }
        }
        /// <summary>
        /// All flag bits are held in one long and not broken out, so callers test bits themselves,
        /// for example RegionFlags &amp; 1.
        /// </summary>
        public long RegionFlags
        {
            get
            {
                return GetULong(VrDictionary.Tags.RegionFlags);
            }
            set
            {
                SetULong(VrDictionary.Tags.RegionFlags, value);
            }
        }
        public int PixelComponentOrganization
        {
            get
            {
                return GetUShort(VrDictionary.Tags.PixelComponentOrganization);
            }
            set
            {
                SetUShort(VrDictionary.Tags.PixelComponentOrganization, value);
            }

        }
        /// <summary>
        /// Mask kept as a long through the UL helpers, with no bit handling in this class.
        /// </summary>
        public long PixelComponentMask
        {
            get
            {
                return GetULong(VrDictionary.Tags.PixelComponentMask);
            }
            set
            {
                SetULong(VrDictionary.Tags.PixelComponentMask, value);
            }
        }
        /// <summary>
        /// Range start and stop are separate values; this class does not enforce their order.
        /// </summary>
        public long PixelComponentRangeStart
        {
            get
            {
                return GetULong(VrDictionary.Tags.PixelComponentRangeStart);
            }
            set
            {
                SetULong(VrDictionary.Tags.PixelComponentRangeStart, value);
            }
        }
        public long PixelComponentRangeStop
        {
            get
            {
                return GetULong(VrDictionary.Tags.PixelComponentRangeStop);
            }
            set
            {
                SetULong(VrDictionary.Tags.PixelComponentRangeStop, value);
            }
        }
        public int PixelComponentPhysicalUnits
        {
            get
            {
                return GetUShort(VrDictionary.Tags.PixelComponentPhysicalUnits);
            }
            set
            {
                SetUShort(VrDictionary.Tags.PixelComponentPhysicalUnits, value);
            }
        }
        public int PixelComponentDataType
        {
            get
            {
                return GetUShort(VrDictionary.Tags.PixelComponentDataType);
            }
            set
            {
                SetUShort(VrDictionary.Tags.PixelComponentDataType, value);
            }
        }
        public long NumberOfTableBreakPoints
        {
            get
            {
                return GetULong(VrDictionary.Tags.NumberOfTableBreakPoints);
            }
            set
            {
                SetULong(VrDictionary.Tags.NumberOfTableBreakPoints, value);
            }
        }
        /// <summary>
        /// Uses the inherited e directly rather than the Get helpers. A missing tag is first added
        /// as an empty UL element, then GetSequenceElement fetches it for the LongList wrapper.
        /// Filling the list does not change NumberOfTableBreakPoints.
        /// </summary>
        public LongList TableOfXBreakPoints
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.TableOfXBreakPoints))
                {
                    e.Add(new Element(VrDictionary.Tags.TableOfXBreakPoints, VR.UL));
                }
                return new LongList(e.GetSequenceElement(Meltavex.Common.DicomData.VrDictionary.Tags.TableOfXBreakPoints));
            }
        }
        /// <summary>
        /// Same pattern with an FD element and a DoubleList. The X and Y tables are separate
        /// elements, and nothing here keeps their lengths equal.
        /// </summary>
        public DoubleList TableOfYBreakPoints
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.TableOfYBreakPoints))
                {
                    e.Add(new Element(VrDictionary.Tags.TableOfYBreakPoints, VR.FD));
                }
                return new DoubleList(e.GetSequenceElement(VrDictionary.Tags.TableOfYBreakPoints));
            }
        }
        /// <summary>
        /// Stored on its own; the TableOfPixelValues and TableOfParameterValues getters never read
        /// or update it.
        /// </summary>
        public long NumberOfTableEntries
        {
            get
            {

                return GetULong(VrDictionary.Tags.NumberOfTableEntries);
            }
            set
            {
                SetULong(VrDictionary.Tags.NumberOfTableEntries, value);
            }
        }
        /// <summary>
        /// Created as an empty UL element on first read and wrapped in a LongList.
        /// </summary>
        public LongList TableOfPixelValues
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.TableOfPixelValues))
                {
                    e.Add(new Element(VrDictionary.Tags.TableOfPixelValues, VR.UL));
                }
                return new LongList(e.GetSequenceElement(VrDictionary.Tags.TableOfPixelValues));
            }
        }
        /// <summary>
        /// Uses an FL element and a FloatList, so values have single precision, unlike the
        /// FD-backed TableOfYBreakPoints.
        /// </summary>
        public FloatList TableOfParameterValues
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.TableOfParameterValues))
                {
                    e.Add(new Element(VrDictionary.Tags.TableOfParameterValues, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(VrDictionary.Tags.TableOfParameterValues));
            }
        }
        /// <summary>
        /// Read and written through the UL helpers as a long.
        /// </summary>
        public long TransducerFrequency
        {
            get
            {
                return GetULong(VrDictionary.Tags.TransducerFrequency);
            }
            set
            {
                SetULong(VrDictionary.Tags.TransducerFrequency, value);
            }
        }
        public long PulseRepetitionFrequency
        {
            get
            {
                return GetULong(VrDictionary.Tags.PulseRepetitionFrequency);
            }
            set
            {
                SetULong(VrDictionary.Tags.PulseRepetitionFrequency, value);
            }
        }
        /// <summary>
        /// Angles are plain doubles with no unit conversion in this class.
        /// </summary>
        public double DopplerCorrectionAngle
        {
            get
            {
                return GetDouble(VrDictionary.Tags.DopplerCorrectionAngle);
            }
            set
            {
                SetDouble(VrDictionary.Tags.DopplerCorrectionAngle, value);
            }
        }
        public double SteeringAngle
        {
            get
            {
                return GetDouble(VrDictionary.Tags.SteeringAngle);
            }
            set
            {
                SetDouble(VrDictionary.Tags.SteeringAngle, value);
            }
        }
        /// <summary>
        /// Doppler sample positions are signed ints, so negative positions round-trip.
        /// </summary>
        public int DopplerSampleVolumeXPosition
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.DopplerSampleVolumeXPosition);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.DopplerSampleVolumeXPosition, value);
            }
        }
        public int DopplerSampleVolumeYPosition
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.DopplerSampleVolumeYPosition);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.DopplerSampleVolumeYPosition, value);
            }
        }
        /// <summary>
        /// The two line endpoints are stored as four separate signed values, each set individually.
        /// </summary>
        public int TMLinePositionX0
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.TMLinePositionX0);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.TMLinePositionX0, value);
            }
        }
        public int TMLinePositionY0
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.TMLinePositionY0);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.TMLinePositionY0, value);
            }
        }
        public int TMLinePositionX1
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.TMLinePositionX1);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.TMLinePositionX1, value);
            }
        }
        public int TMLinePositionY1
        {
            get
            {
                return GetSignedLong(VrDictionary.Tags.TMLinePositionY1);
            }
            set
            {
                SetSignedLong(VrDictionary.Tags.TMLinePositionY1, value);
            }
        }
    }
}
