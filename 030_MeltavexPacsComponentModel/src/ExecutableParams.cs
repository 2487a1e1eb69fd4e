using System;
using System.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Base for parameter objects handed to Execute; its ToString lists every public property so
    /// logs show what was passed.
    /// </summary>
    public class ExecutableParams
    {
        /// <summary>
        /// Overridden ToString method that breaks out the derived class by public property.
        /// </summary>
        /// <returns>Custom report of all public properties present on derived class.</returns>
        public override string ToString()
        {
            string report = GetType().Name;

            // TypeDescriptor sees the runtime type, so properties of derived classes are listed
            // too. With no properties the report is just the type name and a newline.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
            {
                report = String.Format("{0}\n\t\t{1}: {2}", report, pd.Name, pd.GetValue(this));
            }

            return String.Format("{0}\n", report);
        }
    }

    /// <summary>
    /// Adds a Result slot so an executable can hand a typed result back inside the same object that
    /// carried its parameters.
    /// </summary>
    public class ExecutableParams<RESULT> : ExecutableParams
    {
        #region Fields (1)

        private RESULT _result;

        #endregion

        #region Public Properties (1)

        public RESULT Result
        {
            get { return _result; }
            set { _result = value; }
        }

        #endregion
    }
}
