namespace Meltavex.Pacs.WPFCommon.Interfaces
{
    /// <summary>
    /// A menu or toolbar entry as the command data helpers see it.
    /// </summary>
    public interface ICommandItem
    {
        string CommandIdentifier { get; }

        string DisplayText { get; }
    }
}
