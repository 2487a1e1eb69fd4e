/*
 * Defines the message body contract of producing XML, filling fields from XML and describing
 * itself, and implements it for a command message whose single type attribute names a CommandTypes
 * member.
 */
using System;
using System.Xml;
using System.IO;

namespace DalvoNor
{
    public abstract class MsgBody
    {
	    /// <summary>
	    /// Each subclass must write XML that its own ParseXML can read back.
	    /// </summary>
	    public abstract string ToXML();
	    public abstract void ParseXML(String xmlStr);
	    public abstract override String ToString();
    }

    public class CommandMsg : MsgBody
    {
	    public enum CommandTypes
	    {
		    VIEWING_STUDY,
		    CLOSING_STUDY,
		    CLOSED_STUDY,
		    NEXT_PAGE,
		    PREV_PAGE,
		    TAKE_SNAPSHOT,
		    TAKE_SCREENGRAB,
		    LOCK,
		    UNLOCK,
		    EXIT,
		    MINIMIZE,
		    MAXIMIZE,
            GET_KEYBOARD_SHORTCUTS,
            FOCUS_ON_WEBCLIENT,
            LOGIN,
	    }
	    /// <summary>
	    /// Defaults to VIEWING_STUDY, the first member, until set or parsed.
	    /// </summary>
	    private CommandTypes cmdType;

	    public CommandMsg()
	    {

	    }

	    public CommandMsg(CommandTypes type)
	    {
		    this.cmdType = type;
	    }

	    public CommandTypes CmdType
	    {
		    get
		    {
			    return this.cmdType;
		    }
            set
            {
                this.cmdType = value;
            }
	    }

	    public override String ToXML()
	    {
		    // Writes the member name, for example <Cmd type="LOCK"/>, which Enum.Parse in ParseXML
		    // turns back into the value.
		    String msgStr = "<Cmd type=\"" + Enum.GetName(typeof(CommandTypes), this.cmdType) + "\"/>";
		    return msgStr;
	    }

	    public override void ParseXML(String xmlStr)
	    {
		    try
		    {
			    TextReader sr = new StringReader(xmlStr);
			    XmlTextReader xmlr = new XmlTextReader(sr);
			    xmlr.DtdProcessing = DtdProcessing.Prohibit;
			    xmlr.XmlResolver = null;
			    while (xmlr.Read())
			    {
				    if (xmlr.NodeType == XmlNodeType.Element)
				    {
					    if (xmlr.Name == "Cmd")
					    {
						    while (xmlr.MoveToNextAttribute())
						    {
							    if (xmlr.Name == "type")
							    {
								    this.cmdType = (CommandTypes)Enum.Parse(typeof(CommandTypes), xmlr.Value);
								    // Stops at the first type attribute; the outer break then ends
								    // reading after the first Cmd element, and an XmlException
								    // leaves cmdType unchanged.
								    break;
							    }
						    }
						    break;
					    }
				    }
			    }
		    }
		    catch (XmlException)
		    {
		    }
	    }

	    public override string ToString()
	    {
		    return "Command = " + Enum.GetName(typeof(CommandTypes), this.cmdType);
	    }
    }
}
