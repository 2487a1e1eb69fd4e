namespace Meltavex.Pacs.HangingProtocol
{
    using System;
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Definition of a Study Type Sequence object
    /// </summary>
    public class StudyTypeDefinition : System.ICloneable
    {
        /// <summary>
        /// The three code sequences start as null and are created on first read, so readers always
        /// get a sequence back, possibly an empty one.
        /// </summary>
        CodeSequenceMacroSequence mAnatomicRegionSequence;
        CodeSequenceMacroSequence mProcedureCodeSequence;
        CodeSequenceMacroSequence mReasonForRequestedProcedureCodeSequence;
        string mModality;
        string mStudyDescription;
        BodyPart mBodyPartExamined;
        Laterality mLaterality;

        /// <summary>
        /// Constructor. Creates an empty object.
        /// </summary>
        public StudyTypeDefinition()
        {
            // Empty strings are used instead of null, so a new object compares equal to another
            // new object on these fields.
            Modality = string.Empty;
            StudyDescription = string.Empty;
            BodyPartExamined = BodyPart.NA;
            Laterality = Laterality.NA;
        }

        /// <summary>
        /// The modality to be matched against
        /// </summary>
        public string Modality
        {
            get
            {
                return mModality;
            }
            set
            {
                // Null can still be assigned here, and it compares unequal to an empty string in
                // Equals.
                mModality = value;
            }
        }

        /// <summary>
        /// The text string to be matched against the study description
        /// </summary>
        public string StudyDescription
        {
            get
            {
                return mStudyDescription;
            }
            set
            {
                mStudyDescription = value;
            }
        }

        /// <summary>
        /// The body part to be matched against
        /// </summary>
        public BodyPart BodyPartExamined
        {
            get
            {
                return mBodyPartExamined;
            }
            set
            {
                mBodyPartExamined = value;
            }
        }

        /// <summary>
        /// The anatomic region sequence to be matched against
        /// </summary>
        public CodeSequenceMacroSequence AnatomicRegionSequence
        {
            get
            {
                if (mAnatomicRegionSequence == null)
                {
                    mAnatomicRegionSequence = new CodeSequenceMacroSequence();
                }
                return mAnatomicRegionSequence;
            }
        }

        /// <summary>
        /// The laterality to be matched against
        /// </summary>
        public Laterality Laterality
        {
            get
            {
                return mLaterality;
            }
            set
            {
                mLaterality = value;
            }
        }

        /// <summary>
        /// The procedure code sequence to be matched against
        /// </summary>
        public CodeSequenceMacroSequence ProcedureCodeSequence
        {
            get
            {
                if (mProcedureCodeSequence == null)
                {
                    mProcedureCodeSequence = new CodeSequenceMacroSequence();
                }
                return mProcedureCodeSequence;
            }
        }

        /// <summary>
        /// The reason for requested procedure code sequence to be matched against
        /// </summary>
        public CodeSequenceMacroSequence ReasonForRequestedProcedureCodeSequence
        {
            get
            {
                if (mReasonForRequestedProcedureCodeSequence == null)
                {
                    mReasonForRequestedProcedureCodeSequence = new CodeSequenceMacroSequence();
                }
                return mReasonForRequestedProcedureCodeSequence;
            }
        }

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public StudyTypeDefinition Clone()
        {
            StudyTypeDefinition result = new StudyTypeDefinition()
                {
                    Modality = this.Modality,
                    StudyDescription = this.StudyDescription,
                    BodyPartExamined = this.BodyPartExamined,
                    Laterality = this.Laterality,
                    mAnatomicRegionSequence = this.AnatomicRegionSequence.Clone(),
                    mProcedureCodeSequence = this.ProcedureCodeSequence.Clone(),
                    mReasonForRequestedProcedureCodeSequence = this.ReasonForRequestedProcedureCodeSequence.Clone()
                };
            return result;
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #region Equality and Comparison functions

        /// <summary>
        /// Compare two objects for equality
        /// </summary>
        /// <param name="obj">The object to check</param>
        /// <returns>True or false</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as StudyTypeDefinition);
        }

        /// <summary>
        /// Compare two objects for equality
        /// </summary>
        /// <param name="obj">The object to check</param>
        /// <returns>True or false</returns>
        public bool Equals(StudyTypeDefinition obj)
        {
            // The same reference is equal at once, so the field compare runs only for two
            // different objects.
            bool eq = base.Equals(obj);
            if (!eq && obj != null)
            {
                // Strings are compared with ordinal ==. How the sequences are compared depends on
                // CodeSequenceMacroSequence's == operator. Reading those properties creates empty
                // sequences on both sides if they were null.
                eq = (Modality == obj.Modality) &&
                    (StudyDescription == obj.StudyDescription) &&
                    (BodyPartExamined == obj.BodyPartExamined) &&
                    (AnatomicRegionSequence == obj.AnatomicRegionSequence) &&
                    (Laterality == obj.Laterality) &&
                    (ProcedureCodeSequence == obj.ProcedureCodeSequence) &&
                    (ReasonForRequestedProcedureCodeSequence == obj.ReasonForRequestedProcedureCodeSequence);
            }
            return eq;
        }

        /// <summary>
        /// Compare two objects for equality
        /// </summary>
        /// <param name="lhs">The \c StudyTypeDefinition on the left</param>
        /// <param name="rhs">The \c StudyTypeDefinition on the right</param>
        /// <returns>True or false</returns>
        public static bool operator ==(StudyTypeDefinition lhs, StudyTypeDefinition rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// Compare two objects for equality
        /// </summary>
        /// <param name="lhs">The \c StudyTypeDefinition on the left</param>
        /// <param name="rhs">The \c StudyTypeDefinition on the right</param>
        /// <returns>True or false</returns>
        public static bool operator !=(StudyTypeDefinition lhs, StudyTypeDefinition rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = !Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// Provide a hash code for this object
        /// </summary>
        /// <returns>A hash code of this object</returns>
        public override int GetHashCode()
        {
            // The hash is based on reference while Equals compares by value, so two equal objects
            // can hash differently.
            return base.GetHashCode();
        }

        #endregion
    }
}
