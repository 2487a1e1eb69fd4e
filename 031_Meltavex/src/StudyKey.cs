/*
 * Registry key for a whole study. It is equal to another StudyKey exactly when their study UIDs
 * compare equal with ==, and never equals a key of another type.
 */
using System;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Common.DicomData;

sealed class StudyKey : ModelProviderKey
{
    #region Fields

    private Uid _studyInstanceUID;

    #endregion
    #region Methods

    /// <summary>
    /// obj must not be null.
    /// </summary>
    public static ModelProviderKey FromStudyPatient(StudyPatientModel obj)
    {
        return new StudyKey(obj.StudyInstanceUID);
    }


    public override Boolean Equals(ModelProviderKey obj)
    {
        Boolean equal = ReferenceEquals(this, obj);

        if (!equal)
        {
            StudyKey key = obj as StudyKey;
            if (key != null)
            {
                equal = _studyInstanceUID == key._studyInstanceUID;
            }
        }

        return equal;
    }


    public override Int32 GetHashCode()
    {
        // Hashes the UID's string form, and a null UID hashes to 0.
        return _studyInstanceUID == null ? 0 : ((String)_studyInstanceUID).GetHashCode();
    }

    #endregion
    #region Initialization

    private StudyKey(Uid studyInstanceUID)
    {
        _studyInstanceUID = studyInstanceUID;
    }

    #endregion
}
