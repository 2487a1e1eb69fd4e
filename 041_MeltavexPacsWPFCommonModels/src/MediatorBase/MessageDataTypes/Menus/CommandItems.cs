using System.Collections.Generic;
using Meltavex.Pacs.WPFCommon.Models;

namespace Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes.Menus
{
    /// <summary>
    /// Message payload carrying the menu or toolbar entries the host sends to a view.
    /// </summary>
    public class CommandItems
    {
        public List<CommandItem> Commands { get; set; }
    }
}
