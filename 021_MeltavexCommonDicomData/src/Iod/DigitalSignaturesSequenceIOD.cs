/*
 * Wraps a DICOM sequence element whose tag must be the digital signatures sequence and exposes its
 * item attributes as typed properties. Scalar properties go through the inherited get and set
 * helpers, keyed by tag. The three binary properties each read and write one Stream, kept as value
 * 0 of an OB element that is looked up with e.GetSequenceElement. Their setters create that OB
 * element on first use. The purpose code getter likewise adds an empty SQ element before wrapping
 * it, so reading that property can change the underlying data.
 */
using System;
using System.IO;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of an Element defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DigitalSignaturesSequenceIOD : SQIOD
	{
		public DigitalSignaturesSequenceIOD() : base(VrDictionary.Tags.DigitalSignaturesSequence){ }
		public DigitalSignaturesSequenceIOD(Element e) :
			base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Any element with a different tag is rejected here, so every property reads from the
			// expected sequence.
			if (e.Tag != VrDictionary.Tags.DigitalSignaturesSequence)
			{
				throw new System.ApplicationException("Invalid Element for Digital_Signatures_Sequence");
			}
		}
		#region Sequence properties
		/// <summary>
		/// This property gets or sets the MACIDNumber
		/// </summary>
		public int MACIDNumber
		{
			get
			{
				return GetUShort(VrDictionary.Tags.MacIdNumber);
			}
			set
			{
				SetUShort(VrDictionary.Tags.MacIdNumber, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DigitalSignatureUID
		/// </summary>
		public Uid DigitalSignatureUID
		{
			get
			{
				// Each read builds a new Uid from the stored string, so changing the returned
				// object does not write back.
				return new Uid(GetString(VrDictionary.Tags.DigitalSignatureUid));
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DigitalSignatureUid, VR.UI, value.ToString());
			}
		}

		/// <summary>
		/// This property gets or sets the DigitalSignatureDateTime
		/// </summary>
		public DateTime DigitalSignatureDateTime
		{
			get
			{
				return GetDateTime(VrDictionary.Tags.DigitalSignatureDateTime);
			}
			set
			{
				SetDateTime(VrDictionary.Tags.DigitalSignatureDateTime, value);
			}
		}

		/// <summary>
		/// This property gets or sets the CertificateType
		/// </summary>
		public string CertificateType
		{
			get
			{
				return GetString(VrDictionary.Tags.CertificateType);
			}
			set
			{
				SetString(VrDictionary.Tags.CertificateType, VR.CS, value);
			}
		}

		public Stream CertificateofSigner
		{
			get
			{
				// The result is null when the element is absent or holds no values (VM 0), and
				// also when value 0 is not a Stream, because of the as cast.
				if (e.Exists(VrDictionary.Tags.CertificateOfSigner))
				{
					Element el = e.GetSequenceElement(VrDictionary.Tags.CertificateOfSigner);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				// An empty OB element is created on the first assignment so that
				// GetSequenceElement below finds it.
				if (!e.Exists(VrDictionary.Tags.CertificateOfSigner))
				{
					e.Add(new Element(VrDictionary.Tags.CertificateOfSigner, VR.OB));
				}
				Element el = e.GetSequenceElement(VrDictionary.Tags.CertificateOfSigner);
				// With VM 0 there is no slot 0 to overwrite, so the value is appended; otherwise
				// only the first value is replaced and any later values remain.
				if (el.VM == 0)
				{
					el.Add(value);
				}
				else
				{
					el.SetValue(0, value);
				}
			}
		}

		public Stream Signature
		{
			get
			{
				// Same absent-or-empty-gives-null rule as CertificateofSigner.
				if (e.Exists(VrDictionary.Tags.Signature))
				{
					Element el = e.GetSequenceElement(VrDictionary.Tags.Signature);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				// Same create-then-append-or-replace steps as the certificate setter.
				if (!e.Exists(VrDictionary.Tags.Signature))
				{
					e.Add(new Element(VrDictionary.Tags.Signature, VR.OB));
				}
				Element el = e.GetSequenceElement(VrDictionary.Tags.Signature);
				if (el.VM == 0)
				{
					el.Add(value);
				}
				else
				{
					el.SetValue(0, value);
				}
			}
		}

		/// <summary>
		/// This property gets or sets the CertifiedTimestampType
		/// </summary>
		public string CertifiedTimestampType
		{
			get
			{
				return GetString(VrDictionary.Tags.CertifiedTimestampType);
			}
			set
			{
				SetString(VrDictionary.Tags.CertifiedTimestampType, VR.CS, value);
			}
		}

		public Stream CertifiedTimestamp
		{
			get
			{
				if (e.Exists(VrDictionary.Tags.CertifiedTimestamp))
				{
					Element el = e.GetSequenceElement(VrDictionary.Tags.CertifiedTimestamp);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				// Same create-then-append-or-replace steps as the certificate setter.
				if (!e.Exists(VrDictionary.Tags.CertifiedTimestamp))
				{
					e.Add(new Element(VrDictionary.Tags.CertifiedTimestamp, VR.OB));
				}
				Element el = e.GetSequenceElement(VrDictionary.Tags.CertifiedTimestamp);
				if (el.VM == 0)
				{
					el.Add(value);
				}
				else
				{
					el.SetValue(0, value);
				}
			}
		}

		/// <summary>
		/// This property gets or sets the DigitalSignaturePurposeCodeSequence
		/// </summary>
		public CodeSequenceMacroIOD DigitalSignaturePurposeCodeSequence
		{
			get
			{
				// The getter adds an empty SQ element when it is missing, and each call returns a
				// new wrapper over the same element.
				if (!e.Exists(VrDictionary.Tags.DigitalSignaturePurposeCodeSequence))
				{
					e.Add(new Element(VrDictionary.Tags.DigitalSignaturePurposeCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.DigitalSignaturePurposeCodeSequence));
			}
		}
		#endregion Sequence properties
	}
}
