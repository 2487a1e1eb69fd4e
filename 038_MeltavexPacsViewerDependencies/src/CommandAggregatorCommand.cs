using System;

using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ViewerDependencies
{
    /// <summary>
    /// This class represents a command that can be registered with an ICommandAggregator object.
    /// </summary>
    public class CommandAggregatorCommand
    {
        /// <summary>
        /// Paths begin with this root; a command registered without a path sits at the top level.
        /// </summary>
        public const string CommandPath_Root = @"\\";
        /// <summary>
        /// Nested groups are joined with a single backslash, as in the StudyForm paths below.
        /// </summary>
        public const string CommandPath_Separator = @"\";

        // Study Browser
        public const string CommandPath_StudyBrowser_File = @"\\StudyBrowser_File";
        /// <summary>
        /// Top-level groups hang directly off the root with no separator between root and name.
        /// </summary>
        public const string CommandPath_StudyBrowser_WorklistPopup = @"\\StudyBrowser_WorklistPopup";
        public const string CommandPath_StudyBrowser_Study = @"\\StudyBrowser_Study";
        public const string CommandPath_StudyBrowser_View = @"\\StudyBrowser_View";
        public const string CommandPath_StudyBrowser_Settings = @"\\StudyBrowser_Settings";
        public const string CommandPath_StudyBrowser_Help = @"\\StudyBrowser_Help";
        // StudyForm Menu
        public const string CommandPath_StudyForm_Study = @"\\StudyForm_Menu\StudyForm_Study";
        public const string CommandPath_StudyForm_Series = @"\\StudyForm_Menu\StudyForm_Series";
        public const string CommandPath_StudyForm_Image = @"\\StudyForm_Menu\StudyForm_Image";
        public const string CommandPath_StudyForm_Navigation = @"\\StudyForm_Menu\StudyForm_Navigation";
        public const string CommandPath_StudyForm_CustomizeToolbar = @"\\StudyForm_Menu\StudyForm_CustomizeToolbar";
        public const string CommandPath_StudyForm_Help = @"\\StudyForm_Menu\StudyForm_Help";

        private string m_commandPath;
        private string m_commandName;
        private CommandViewModel m_command;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="command">The command to register.</param>
        /// <param name="commandPath">An optional name of the group / menu to which this command should be registered.</param>
        public CommandAggregatorCommand(CommandViewModel command, string commandPath = CommandPath_Root)
        {
            // A wrapper without a command has nothing to show, so it is rejected here rather than
            // when the aggregator uses it.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.Command = command;
            // The path is stored as given; null or a custom string is not checked against the
            // constants above.
            this.CommandPath = commandPath;
        }

        /// <summary>
        /// Gets or sets a string representing the hierarchy in which this command will be added.
        /// </summary>
        public string CommandPath
        {
            get { return m_commandPath; }
            set { m_commandPath = value; }
        }

        /// <summary>
        /// Gets or sets the alternative command name to be used instead of 
        /// the default Command.LabelText
        /// </summary>
        public string CommandName
        {
            // Null means the command's own label text is used.
            get { return m_commandName; }
            set { m_commandName = value; }
        }

        /// <summary>
        /// Gets the command being wrapped by this object.
        /// </summary>
        public CommandViewModel Command
        {
            get { return m_command; }
            // Set only by the constructor, so the wrapped command never changes after
            // registration.
            private set { m_command = value; }
        }
    }
}
