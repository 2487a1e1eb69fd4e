/*
 * Carries a list of menu command items together with an integer Mode as one message payload.
 */
using Meltavex.Pacs.OrbitalMenu.Models;
using System.Collections.Generic;

namespace Meltavex.Pacs.OrbitalMenu.Messages.MessageDataTypes
{
    public class OrbitalIncomingPrefMessage
    {
        public List<OrbitalMenuCommandItem> Menus { get; set; }
        public int Mode { get; set; }
    }
}
