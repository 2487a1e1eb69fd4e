using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of a DirectoryInformationModule defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DirectoryInformationModule : IODLegacy
	{
		#region Constructors
		public DirectoryInformationModule() : base(){ }
		public DirectoryInformationModule(ElementList el) : base(el){ }
		#endregion

		/// <summary>
		/// This property gets or sets the OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity
		/// </summary>
		public long OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity
		{
			get
			{
				// The value is read as an unsigned long and returned as a long, so it cannot be
				// negative.
				return GetULong(VrDictionary.Tags.OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity);
			}
			set
			{
				SetULong(VrDictionary.Tags.OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity, value);
			}
		}

		/// <summary>
		/// This property gets or sets the OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity
		/// </summary>
		public long OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity
		{
			get
			{
				return GetULong(VrDictionary.Tags.OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity);
			}
			set
			{
				SetULong(VrDictionary.Tags.OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity, value);
			}
		}

		/// <summary>
		/// This property gets or sets the FileSetConsistencyFlag
		/// </summary>
		public bool FileSetConsistencyFlag
		{
			get
			{
				// A missing flag element is created as an empty US element on read, so the getter
				// writes to the list.
				if (!elist.Exists(VrDictionary.Tags.FileSetConsistencyFlag))
				{
					elist.Add(new Element(VrDictionary.Tags.FileSetConsistencyFlag, VR.US));
				}
				// Only 0x0001 counts as true; any other stored value, including 0xFFFF, reads as
				// false.
				return GetUShort(VrDictionary.Tags.FileSetConsistencyFlag) == 0x0001;
			}
			set
			{
				if (value)
				{
					SetUShort(VrDictionary.Tags.FileSetConsistencyFlag, 0x0001);
				}
				else
				{
					SetUShort(VrDictionary.Tags.FileSetConsistencyFlag, 0x0000);
				}
			}
		}

		/// <summary>
		/// This property gets or sets the DirectoryRecordSequence
		/// </summary>
		public DirectoryRecordSequenceIOD DirectoryRecordSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.DirectoryRecordSequence))
				{
					// Reading creates the record sequence if absent, and the constructor it feeds
					// then accepts the element because the tag matches.
					elist.Add(new Element(VrDictionary.Tags.DirectoryRecordSequence, VR.SQ));
				}
				return new DirectoryRecordSequenceIOD(
					elist.Get(VrDictionary.Tags.DirectoryRecordSequence));
			}
		}
	}
}
