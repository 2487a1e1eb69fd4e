namespace Meltavex.Pacs.RequestProcessor.Resources
{    
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Represents the strong name file resources class for the application.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class Strings
    {
        #region Member Variables (2) 

        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        #endregion Member Variables 

        #region Constructors (1) 

        /// <summary>
        /// Creates a new Strings instance.
        /// </summary>
        internal Strings()
        {
        }

        #endregion Constructors 

        #region Properties (11) 

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Meltavex.Pacs.RequestProcessor.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Represents the command to deselect all counters dlg.
        /// </summary>
        internal static string DeselectAllCountersCommandDescription
        {
            get
            {
                return ResourceManager.GetString(
                    "DeselectAllCountersCommandDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to deselect all counters dlg.
        /// </summary>
        internal static string DeselectAllCountersCommandName
        {
            get
            {
                return ResourceManager.GetString(
                    "DeselectAllCountersCommandName", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to purge dlg.
        /// </summary>
        internal static string PurgeCommandDescription
        {
            get
            {
                return ResourceManager.GetString(
                    "PurgeCommandDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to purge dlg.
        /// </summary>
        internal static string PurgeCommandName
        {
            get
            {
                return ResourceManager.GetString(
                    "PurgeCommandName", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the RequestProcessorManagerView dlg.
        /// </summary>
        internal static string RequestProcessorManagerViewName
        {
            get
            {
                return ResourceManager.GetString(
                    "RequestProcessorManagerViewName", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to reset counters  dlg.
        /// </summary>
        internal static string ResetCountersCommandDescription
        {
            get
            {
                return ResourceManager.GetString(
                    "ResetCountersCommandDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to reset counters  dlg.
        /// </summary>
        internal static string ResetCountersCommandName
        {
            get
            {
                return ResourceManager.GetString(
                    "ResetCountersCommandName", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to select all counters dlg.
        /// </summary>
        internal static string SelectAllCountersCommandDescription
        {
            get
            {
                return ResourceManager.GetString(
                    "SelectAllCountersCommandDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Represents the command to select all counters dlg.
        /// </summary>
        internal static string SelectAllCountersCommandName
        {
            get
            {
                return ResourceManager.GetString(
                    "SelectAllCountersCommandName", resourceCulture);
            }
        }

        #endregion Properties 
    }
}
