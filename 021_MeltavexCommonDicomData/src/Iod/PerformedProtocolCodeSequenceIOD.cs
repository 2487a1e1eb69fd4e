/*
 * Exposes the coded entry inside a performed protocol code sequence element: code value, coding
 * scheme, meaning, context group data, and a nested protocol context sequence. String properties
 * follow the null-rejecting SetString pattern, the two version properties use GetDateTime and
 * SetDateTime, and the extension flag maps between bool and the CS strings YES and NO.
 * ProtocolContextSequence adds an empty SQ element when it is missing and wraps it.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PerformedProtocolCodeSequenceIOD : SQIOD
	{
		public PerformedProtocolCodeSequenceIOD()
			: base(VrDictionary.Tags.PerformedProtocolCodeSequence)
		{

		}

		/// <summary>
		/// Rejects a null element, and any element whose tag is not PerformedProtocolCodeSequence.
		/// </summary>
		public PerformedProtocolCodeSequenceIOD(Element e)
			: base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");


			if (e.Tag != VrDictionary.Tags.PerformedProtocolCodeSequence)
				throw new ApplicationException("Invalid Element for Performed_Protocol_Code_Sequence");
		}

		public string CodeValue
		{
			get
			{
				return GetString(VrDictionary.Tags.CodeValue);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
			}
		}

		public string CodingSchemeDesignator
		{
			get
			{
				return GetString(VrDictionary.Tags.CodingSchemeDesignator);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
			}
		}

		public string CodingSchemeVersion
		{
			get
			{
				return GetString(VrDictionary.Tags.CodingSchemeVersion);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
			}
		}

		public string CodeMeaning
		{
			get
			{
				return GetString(VrDictionary.Tags.CodeMeaning);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
			}
		}

		public string ContextIdentifier
		{
			get
			{
				return GetString(VrDictionary.Tags.ContextIdentifier);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ContextIdentifier, VR.CS, value);
			}
		}

		public string MappingResource
		{
			get
			{
				return GetString(VrDictionary.Tags.MappingResource);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.MappingResource, VR.CS, value);
			}
		}

		/// <summary>
		/// Versions are kept as DateTime values through the base DateTime helpers rather than as
		/// strings.
		/// </summary>
		public DateTime ContextGroupVersion
		{
			get
			{
				return GetDateTime(VrDictionary.Tags.ContextGroupVersion);
			}
			set
			{
				SetDateTime(VrDictionary.Tags.ContextGroupVersion, value);
			}
		}

		/// <summary>
		/// Only the text YES, after trimming and upper-casing, reads as true: " yes " gives true,
		/// while NO, an empty string or any other text gives false. The setter writes YES or NO
		/// through an Add call rather than SetString.
		/// </summary>
		public bool ContextGroupExtensionFlag
		{
			get
			{
				if (GetString(VrDictionary.Tags.ContextGroupExtensionFlag).Trim().ToUpper() == "YES")
				{
					return true;
				}
				return false;
			}
			set
			{
				string d = value == true ? "YES" : "NO";
				e.Add(new Element(VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, d));
			}
		}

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

		public Uid ContextGroupExtensionCreatorUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, 0);
			}
			set
			{
				SetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, value, 0);
			}
		}

		/// <summary>
		/// Each read returns a new ProtocolContextSequenceIOD over the stored element, adding an
		/// empty SQ element first if the tag is absent.
		/// </summary>
		public ProtocolContextSequenceIOD ProtocolContextSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ProtocolContextSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ProtocolContextSequence, VR.SQ));
				}
				return new ProtocolContextSequenceIOD((e.GetSequenceElement(VrDictionary.Tags.ProtocolContextSequence)));
			}
		}
	}
}
