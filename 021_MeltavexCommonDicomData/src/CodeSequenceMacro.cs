namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Class for wrapping code sequences. This models the code sequences defined in DICOM Part 16 
    /// as the Code Sequence Macro. This is in the form of a key and associated value.
    /// </summary>
    public class CodeSequenceMacro
    {
        /// <summary>
        /// Identifier/designator of the dictionary containing the code. This effectively defines 
        /// the key.
        /// </summary>
        private string codingSchemeDesignator;
        /// <summary>
        /// The identifying code of this item.
        /// </summary>
        private string codeValue;
        /// <summary>
        /// The value of the code. This is effectively the value in the key/value pair.
        /// </summary>
        private string codeMeaning;
        /// <summary>
        /// The version of the dictionary used to define the code.
        /// </summary>
        private string codingSchemeVersion;

        /// <summary>
        /// Create an empty instance of the CodeSequenceMacro class.
        /// </summary>
        public CodeSequenceMacro()
        {
        }

        /// <summary>
        /// Create an instance of CodeSequenceMacro.
        /// 
        /// An example of this would be the following:
        /// 
        /// codingSchemeDesignator = "SNM3", 
        /// codeValue = "10115", 
        /// codeMeaning = "Hyperextended", 
        /// codingSchemeVersion = "09.04.15"
        /// </summary>
        /// <param name="codingSchemeDesignator">The name of the code dictionary/context.</param>
        /// <param name="codeValue">The code itself.</param>
        /// <param name="codeMeaning">The value tied to the code.</param>
        /// <param name="codingSchemeVersion">Optional scheme version.</param>
        public CodeSequenceMacro(string codingSchemeDesignator, string codeValue, string codeMeaning, string codingSchemeVersion = "")
        {
            this.CodingSchemeDesignator = codingSchemeDesignator;
            this.CodeValue = codeValue;
            this.CodeMeaning = codeMeaning;
            this.CodingSchemeVersion = codingSchemeVersion;
        }

        /// <summary>
        /// Gets and sets the coding scheme designator.
        /// </summary>
        public string CodingSchemeDesignator
        {
            get { return this.codingSchemeDesignator; }
            set { this.codingSchemeDesignator = value; }
        }

        /// <summary>
        /// Gets and sets the code value.
        /// </summary>
        public string CodeValue
        {
            get { return this.codeValue; }
            set { this.codeValue = value; }
        }

        /// <summary>
        /// Gets and sets the code meaning.
        /// </summary>
        public string CodeMeaning
        {
            get { return this.codeMeaning; }
            set { this.codeMeaning = value; }
        }

        /// <summary>
        /// Gets and sets the code scheme version.
        /// </summary>
        public string CodingSchemeVersion
        {
            get { return this.codingSchemeVersion; }
            set { this.codingSchemeVersion = value; }
        }

        /// <summary>
        /// Determines if two instances of CodeSequenceMacro are equal.
        /// </summary>
        /// <param name="obj">
        /// Object being compared against.
        /// </param>
        /// <returns>
        /// True if the objects match.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as CodeSequenceMacro);
        }

        /// <summary>
        /// Determines if two instances of CodeSequenceMacro are equal.
        /// </summary>
        /// <param name="obj">
        /// Object being compared against.
        /// </param>
        /// <returns>
        /// True if the objects match.
        /// </returns>
        public bool Equals(CodeSequenceMacro obj)
        {
            // base.Equals is reference equality; if that fails, all four fields are compared with
            // current-culture rules, so results can vary with the thread's culture.
            bool isEqual = base.Equals(obj);
            if (!isEqual && obj != null)
            {
                // Designator, value, meaning and version must all match; two entries differing
                // only in version are not equal.
                isEqual = string.Equals(this.CodingSchemeDesignator, obj.CodingSchemeDesignator, System.StringComparison.CurrentCulture) &&
                    string.Equals(this.CodeValue, obj.CodeValue, System.StringComparison.CurrentCulture) &&
                    string.Equals(this.CodeMeaning, obj.CodeMeaning, System.StringComparison.CurrentCulture) &&
                    string.Equals(this.CodingSchemeVersion, obj.CodingSchemeVersion, System.StringComparison.CurrentCulture);
            }

            return isEqual;
        }

        /// <summary>
        /// Equality check for two CodeSequenceMacro objects.
        /// </summary>
        /// <param name="lhs">
        /// Left hand side of comparison.
        /// </param>
        /// <param name="rhs">
        /// Right hand size of comparison.
        /// </param>
        /// <returns>
        /// True if the two CodeSequenceMacro instances match.
        /// </returns>
        public static bool operator ==(CodeSequenceMacro lhs, CodeSequenceMacro rhs)
        {
            // Null on the left is handled here because calling Equals on it would throw; two nulls
            // are equal.
            bool isAreEqual = false;

            if ((object)lhs == null)
            {
                isAreEqual = ((object)rhs == null);
            }
            else
            {
                isAreEqual = lhs.Equals(rhs);
            }

            return isAreEqual;
        }

        /// <summary>
        /// Inequality check for two CodeSequenceMacro objects.
        /// </summary>
        /// <param name="lhs">
        /// Left hand side of check.
        /// </param>
        /// <param name="rhs">
        /// Right hand side of check.
        /// </param>
        /// <returns>
        /// True if the two CodeSequenceMacro do not match.
        /// </returns>
        public static bool operator !=(CodeSequenceMacro lhs, CodeSequenceMacro rhs)
        {
            bool isNotEqual = false;

            if ((object)lhs == null)
            {
                isNotEqual = ((object)rhs != null);
            }
            else
            {
                isNotEqual = !lhs.Equals(rhs);
            }

            return isNotEqual;
        }

        /// <summary>
        /// Default hash code method.
        /// </summary>
        /// <returns>
        /// The hash code for the object.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash comes from reference identity while Equals compares field values, so equal
            // entries can hash differently and hash-based collections may not treat them as
            // duplicates.
            return base.GetHashCode();
        }

        /// <summary>
        /// String representation of the current state of the object.
        /// </summary>
        /// <returns>
        /// The string representing the current state of the object.
        /// </returns>
        public override string ToString()
        {
            // The scheme version is left out, so entries differing only in version print the same.
            return string.Format("{0}:{1}:{2}", this.CodingSchemeDesignator, this.CodeValue, this.CodeMeaning);
        }
    }
}
