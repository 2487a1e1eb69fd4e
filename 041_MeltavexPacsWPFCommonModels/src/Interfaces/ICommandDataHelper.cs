using System.Windows.Input;

namespace Meltavex.Pacs.WPFCommon.Interfaces
{
    /// <summary>
    /// Maps a command identifier to what a menu or toolbar entry needs: the command to run, its
    /// parameter, tag, icon and hint. Each host (study browser, orbital menu) has its own.
    /// </summary>
    public interface ICommandDataHelper
    {
        ICommand CommandMapping(string commandIdentifier);

        string TagName(string commandIdentifier);

        string TranslateIdentifier(string commandIdentifier);

        bool IsItemVisible(string tagName);

        string IconName(string commandIdentifier);

        bool SupportsCommand(ICommandItem command);

        string Hint(string commandIdentifier);
    }
}
