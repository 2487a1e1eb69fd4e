using System;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of an Element defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DirectoryRecordSequenceIOD : SQIOD
	{
		public DirectoryRecordSequenceIOD() : base(VrDictionary.Tags.DirectoryRecordSequence) { }
		public DirectoryRecordSequenceIOD(Element e)
			:
			base(e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// Only the directory record sequence tag is accepted; any other throws
			// ApplicationException.
			if (e.Tag != VrDictionary.Tags.DirectoryRecordSequence) throw new ApplicationException("Invalid Element for DIRECTORY_RECORD_SEQUENCE");
		}

		#region Properties

		/// <summary>
		/// Returns the number of item in the DirectoryRecordSequence
		/// </summary>
		public int ItemCount
		{
			get { return this.e.SequenceItemCount; }
		}

		/// <summary>
		/// This property gets or sets the OffsetOfTheNextDirectoryRecord
		/// </summary>
		public long OffsetOfTheNextDirectoryRecord(int miIndex)
		{
			return GetULong(VrDictionary.Tags.OffsetOfTheNextDirectoryRecord, miIndex);
		}
		public void OffsetOfTheNextDirectoryRecord(long val, int miIndex)
		{
			SetULong(VrDictionary.Tags.OffsetOfTheNextDirectoryRecord, val, miIndex);
		}

		/// <summary>
		/// This property gets or sets the RecordInUseFlag
		/// </summary>
		public bool RecordInUseFlag(int miIndex)
		{
			// Any nonzero value reads as true, which differs from FileSetConsistencyFlag, where
			// only 0x0001 is true.
			return GetUShort(VrDictionary.Tags.RecordInUseFlag, miIndex) != 0x0000;
		}
		public void RecordInUseFlag(bool val, int miIndex)
		{
			if (val)
			{
				// True is written as 0xFFFF and false as 0x0000; the index comes before the value
				// here, unlike SetULong.
				SetUShort(VrDictionary.Tags.RecordInUseFlag, miIndex, 0xFFFF );
			}
			else
			{
				SetUShort(VrDictionary.Tags.RecordInUseFlag, miIndex, 0x0000 );
			}
		}

		/// <summary>
		/// This property gets or sets the OffsetOfReferencedLowerLevelDirectoryEntity
		/// </summary>
		public long OffsetOfReferencedLowerLevelDirectoryEntity(int miIndex)
		{
			return GetULong(VrDictionary.Tags.OffsetOfReferencedLowerLevelDirectoryEntity, miIndex);
		}
		public void OffsetOfReferencedLowerLevelDirectoryEntity(long val, int miIndex)
		{
			SetULong(VrDictionary.Tags.OffsetOfReferencedLowerLevelDirectoryEntity, val, miIndex);
		}

		/// <summary>
		/// This property gets or sets the DirectoryRecordType
		/// </summary>
		public string DirectoryRecordType(int miIndex)
		{
			return GetString(VrDictionary.Tags.DirectoryRecordType, miIndex);
		}
		public void DirectoryRecordType(string val, int miIndex)
		{
			if (val == null)
			{
				throw new System.ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.DirectoryRecordType, miIndex, VR.CS, val);
		}

		/// <summary>
		/// This property gets or sets the PrivateRecordUID
		/// </summary>
		public Uid PrivateRecordUID(int miIndex)
		{
			return GetUid(VrDictionary.Tags.PrivateRecordUid, miIndex);
		}
		public void PrivateRecordUID(Uid val, int miIndex)
		{
			SetUid(VrDictionary.Tags.PrivateRecordUid, val, miIndex);
		}

		/// <summary>
		/// This property gets or sets the ReferencedFileID
		/// </summary>
		public StringList ReferencedFileID(int miIndex)
		{
			// Reading creates an empty CS element in item miIndex when missing, so the getter
			// mutates that item.
			if (!this.e.Exists(VrDictionary.Tags.ReferencedFileId, miIndex))
			{
				this.e.Add(new Element(VrDictionary.Tags.ReferencedFileId, miIndex, VR.CS));
			}
			return 
				new Meltavex.Common.DicomData.Iod.StringList(
				this.e.GetSequenceItemElement(VrDictionary.Tags.ReferencedFileId, miIndex));
		}

		/// <summary>
		/// This property gets or sets the MRDRDirectoryRecordOffset
		/// </summary>
		public long MRDRDirectoryRecordOffset(int miIndex)
		{
			return GetULong(VrDictionary.Tags.MrdrDirectoryRecordOffset, miIndex);
		}
		public void MRDRDirectoryRecordOffset(long val, int miIndex)
		{
			SetULong(VrDictionary.Tags.MrdrDirectoryRecordOffset, val, miIndex);
		}

		/// <summary>
		/// This property gets or sets the ReferencedSOPClassUIDInFile
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUIDInFile(int miIndex)
		{
			return GetASN(VrDictionary.Tags.ReferencedSopClassUidInFile, miIndex);
		}
		public void ReferencedSOPClassUIDInFile(AbstractSyntax val, int miIndex)
		{
			SetUid(VrDictionary.Tags.ReferencedSopClassUidInFile, val, miIndex);
		}

		/// <summary>
		/// This property gets or sets the ReferencedSOPInstanceUIDInFile
		/// </summary>
		public Uid ReferencedSOPInstanceUIDInFile(int miIndex)
		{
			return GetUid(VrDictionary.Tags.ReferencedSopInstanceUidInFile, miIndex);
		}
		public void ReferencedSOPInstanceUIDInFile(Uid val, int miIndex)
		{
			SetUid(VrDictionary.Tags.ReferencedSopInstanceUidInFile, val, miIndex);
		}

		/// <summary>
		/// This property gets or sets the ReferencedTransferSyntaxUIDInFile
		/// </summary>
		public TransferSyntax ReferencedTransferSyntaxUIDInFile(int miIndex)
		{
			var temp = GetString(VrDictionary.Tags.ReferencedTransferSyntaxUidInFile, miIndex);
			// A UID that is not in WellKnownTSNs returns null instead of throwing.
			if (!WellKnownTSNs.Exists(temp))
			{
				return null;
			}
			return WellKnownTSNs.Get(temp);
		}
		public void ReferencedTransferSyntaxUIDInFile(TransferSyntax val, int miIndex)
		{
			// The TransferSyntax is converted to Uid first, so a null val is caught after that
			// conversion.
			Uid temp = val;
			if (temp == null)
			{
				throw new System.ArgumentNullException("value");
			}
			SetString(VrDictionary.Tags.ReferencedTransferSyntaxUidInFile, miIndex, VR.UI, temp.ToString());
		}

		/// <summary>
		/// This property gets or sets the ReferencedRelatedGeneralSOPClassUIDInFile
		/// </summary>
		public AbstractSyntaxList ReferencedRelatedGeneralSOPClassUIDInFile(int miIndex)
		{
			if (!this.e.Exists(VrDictionary.Tags.ReferencedRelatedGeneralSopClassUidInFile, miIndex))
			{
				// Reading adds an empty UI element to the item when absent.
				this.e.Add(new Element(VrDictionary.Tags.ReferencedRelatedGeneralSopClassUidInFile, miIndex, VR.UI));
			}
			return 
				new Meltavex.Common.DicomData.Iod.AbstractSyntaxList(
				this.e.GetSequenceItemElement(VrDictionary.Tags.ReferencedRelatedGeneralSopClassUidInFile, miIndex));
		}

		/// <summary>
		/// This property gets or sets the RecordSelectionKeys
		/// </summary>
		public Meltavex.Common.DicomData.ElementList RecordSelectionKeys(int miIndex)
		{
			return this.e.GetSequenceItem(miIndex);
		}
		public void RecordSelectionKeys(Meltavex.Common.DicomData.ElementList vals, int miIndex)
		{
			if (vals==null) throw new ArgumentNullException("vals");
			// Each element is moved into item miIndex by setting its index before adding it to
			// this sequence.
			foreach (Element v in vals)
			{
				v.SequenceItemIndex = miIndex;
				this.e.Add( v );
			}
			// Once the elements have moved, vals no longer owns them, so they stay in this
			// sequence rather than with vals.
			vals.ElementsOwned = false;
		}
		#endregion
	}
}
