/*
 * Exposes the nuclear medicine image attributes held in the inherited element list as typed
 * properties. Each property maps to one tag from VrDictionary.Tags. Scalar values go through
 * base-class helpers such as GetString, SetInteger or SetDecimal, and string writes also pass the
 * VR the element should carry. List-valued getters add an empty element of the right VR when the
 * tag is absent and then wrap it, so reading them changes elist. Sequence getters go through
 * GetReferencedInstanceIOD.
 */
namespace Meltavex.Common.DicomData.Iod
{
	using System;
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex A.38.5  NM Image Module)</para>
	/// <para>
	/// This module contains the image description and specific attributes 
	/// for NM images.</para>
	/// </summary>
	public sealed class NMImageModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the NMImageModuleIOD
		/// class.  You never need to explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMImageModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMImageModuleIOD(ElementList el) : base(el)
		{
		}


		public ImageTypeIOD ImageType
		{
			get 
			{
            // Reading ImageType adds an empty CS element if the tag is absent, so the wrapper
            // always has an element to work on.
            if (elist.Exists(VrDictionary.Tags.ImageType) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
            }
            // Each read builds a new ImageTypeIOD over the element that Get returns for the tag.
            return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));	
			}
		}
		
		
		public string ImageID
		{
			get 
			{
								return GetString(VrDictionary.Tags.ImageId);
			}
			set 
			{
				// Null is rejected here before SetString is reached, while an empty string is
				// passed through as it is.
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				// SH is given so that an element created by this write carries the short string
				// VR.
				SetString(VrDictionary.Tags.ImageId, VR.SH, (string)value);
			}
		}
		
		
		public bool LossyImageCompression
		{
			get 
			{
				// The stored code is trimmed and upper-cased, and only its last character decides
				// the result.
				string val = GetString(VrDictionary.Tags.LossyImageCompression).Trim().ToUpper();
				// For example, " 01 " becomes "01" and gives true, "00" gives false, and a bare
				// "1" also gives true.
				if (val.EndsWith("1"))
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
				if (value)
				{
					// The setter always writes a two-digit code, which the getter reads back from
					// its final digit.
					SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "01");
				}
				else
				{
					SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "00");
				}
			}
		}
		
		
		public int CountsAccumulated
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.CountsAccumulated);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.CountsAccumulated, (int)value);
			}
		}
		
		
		public string AcquisitionTerminationCondition
		{
			get 
			{
								return GetString(VrDictionary.Tags.AcquisitionTerminationCondition);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.AcquisitionTerminationCondition, VR.CS, (string)value);
			}
		}
		
		
		public decimal TableHeight
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.TableHeight);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.TableHeight, (decimal)value);
			}
		}
		
		
		public decimal TableTraverse
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.TableTraverse);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.TableTraverse, (decimal)value);
			}
		}
		
		
		public int ActualFrameDuration
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.ActualFrameDuration);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.ActualFrameDuration, (int)value);
			}
		}
		
		
		public int CountRate
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.CountRate);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.CountRate, (int)value);
			}
		}
		
		
		public string ProcessingFunction
		{
			get 
			{
								return GetString(VrDictionary.Tags.ProcessingFunction);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.ProcessingFunction, VR.LO, (string)value);
			}
		}
		
		
		public StringList CorrectedImage
		{
			get 
			{
            // CorrectedImage follows the same add-if-missing pattern with a CS element, so this
            // getter also changes elist.
            if (elist.Exists(VrDictionary.Tags.CorrectedImage) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.CorrectedImage, VR.CS));
            }
            return new StringList(elist.Get(VrDictionary.Tags.CorrectedImage));	
			}
		}
		
		
		public StringList WholeBodyTechnique
		{
			get 
			{
            // WholeBodyTechnique likewise adds an empty CS element before it is wrapped as a
            // StringList.
            if (elist.Exists(VrDictionary.Tags.WholeBodyTechnique) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.WholeBodyTechnique, VR.CS));
            }
            return new StringList(elist.Get(VrDictionary.Tags.WholeBodyTechnique));	
			}
		}
		
		
		public decimal ScanVelocity
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.ScanVelocity);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.ScanVelocity, (decimal)value);
			}
		}
		
		
		public int ScanLength
		{
			get 
			{
				return GetInteger(VrDictionary.Tags.ScanLength);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.ScanLength, (int)value);
			}
		}
		
		
		public ReferencedInstanceIOD ReferencedOverlaySequence
		{
			get 
			{
				// This getter reads the tag named ReferencedOverlaySequenceRetired, and no setter
				// is provided.
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedOverlaySequenceRetired);
							}
		}
		
		
		public AbstractSyntax ReferencedSOPClassUID
		{
			get 
			{
								// The class UID is read as an AbstractSyntax through GetASN but
								// written with SetUid, the same helper that the instance UID
								// setter uses.
								return GetASN(VrDictionary.Tags.ReferencedSopClassUid);
			}
			set 
			{
				SetUid(VrDictionary.Tags.ReferencedSopClassUid, (AbstractSyntax)value);
			}
		}
		
		
		public Uid ReferencedSOPInstanceUID
		{
			get 
			{
								return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid);
			}
			set 
			{
				SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, (Uid)value);
			}
		}
		
		
		public ReferencedInstanceIOD ReferencedCurveSequence
		{
			get 
			{
				// Like the overlay sequence, this getter reads a tag named with the Retired suffix
				// and offers no setter.
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedCurveSequenceRetired);
							}
		}
		
		
		public string TriggerSourceOrType
		{
			get 
			{
								return GetString(VrDictionary.Tags.TriggerSourceOrType);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				// The LO VR allows a longer text value here than the SH VR that ImageID uses.
				SetString(VrDictionary.Tags.TriggerSourceOrType, VR.LO, (string)value);
			}
		}
		
	}
}
