using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace DalvoNor
{
    /// <summary>
    /// Represents the parent component of a message.
    /// </summary>
    public class MiralioMessage
    {
        private string msgID;
        private MsgHeader enHeader;
        private MsgBody enBody;

        /// <summary>
        /// Nothing-args constructor.
        /// </summary>
        public MiralioMessage()
        {
            // Every field stays null until set through the properties, so ToXML needs EnHeader and
            // EnBody assigned first.
            this.msgID = null;
            this.enHeader = null;
            this.enBody = null;
        }

        /// <summary>
        /// Constructor to be used by the sender.
        /// </summary>
        /// <param name="inHeader">Header component of message.</param>
        /// <param name="inBody">Body component of message.</param>
        public MiralioMessage(MsgHeader inHeader, MsgBody inBody)
        {
            // Each sent message gets a fresh GUID as its id.
            this.msgID = Guid.NewGuid().ToString();
            this.enHeader = inHeader;
            this.enBody = inBody;
        }

        /// <summary>
        /// Constructor to be used by the receiver.
        /// Parses the message and creates the matching body.
        /// </summary>
        /// <param name="xmlStr">The string to be read and parsed.</param>
        public MiralioMessage(string xmlStr)
        {
            // The whole string is read once here to pick the body type, then read again by the
            // header and body parsers below.
            StringReader rdr = new StringReader(xmlStr);
            XmlTextReader xmlRdr = new XmlTextReader(rdr);
            // No resolver is set, so external entities and DTD references in the message are not
            // fetched.
            xmlRdr.XmlResolver = null;
            try
            {
                while (xmlRdr.Read())
                {
                    if (xmlRdr.NodeType == XmlNodeType.Element)
                    {
                        if (xmlRdr.Name == "Message")
                        {
                            // Only the first attribute of Message is taken as the id, whatever its
                            // name.
                            xmlRdr.MoveToNextAttribute();
                            this.msgID = xmlRdr.Value;
                        }
                        else if (xmlRdr.Name == "Cmd")
                        {
                            while (xmlRdr.MoveToNextAttribute()) // Read attributes.
                            {
                                if (xmlRdr.Name == "type")
                                {
                                    // Enum.Parse throws ArgumentException on an unknown type
                                    // value, and that exception is not caught below; the parsed
                                    // value itself is not kept.
                                    CommandMsg.CommandTypes cmdType = (CommandMsg.CommandTypes)Enum.Parse(typeof(CommandMsg.CommandTypes), xmlRdr.Value);
                                    
                                    this.enBody = new CommandMsg();
                                }
                            }
                        }
                        else if (xmlRdr.Name == "SingleMeasurement")
                        {
                            this.enBody = new SingleMeasMsg();
                        }
                        else if (xmlRdr.Name == "Image")
                        {
                            this.enBody = new ImageMsg();
                        }
                        else if (xmlRdr.Name == "OpenStudy")
                        {
                            this.enBody = new OpenStudyMsg();
                        }
                        else if (xmlRdr.Name == "ClientStatus")
                        {
                            this.enBody = new ClientStatusMsg();
                        }
                        else if (xmlRdr.Name == "RequestMeasurements")
                        {
                            this.enBody = new RequestMeasurementsMsg();
                        }
                        else if (xmlRdr.Name == "ReportSize")
                        {
                            this.enBody = new ReportSizeMsg();
                        }
                        else if (xmlRdr.Name == "SendReport")
                        {
                            this.enBody = new SendReportMsg();
                        }
                        else if (xmlRdr.Name == "KeyboardShortcuts")
                        {
                            // Unlike the other bodies, this one receives the full XML in its
                            // constructor; ParseXML is still called on it afterwards.
                            this.enBody = new KeyboardShortcutsMsg(xmlStr);
                        }
                    }
                }
            }
            catch(XmlException)
            {
            }
            
            this.enHeader = new MsgHeader();
            this.enHeader.ParseXML(xmlStr);
            // With no recognised body element, EnBody stays null and ToXML and ToString on this
            // message will throw.
            if (this.enBody != null)
            {
                this.enBody.ParseXML(xmlStr);
            }
        }

        /// <summary>
        /// Gets this message's identification.
        /// </summary>
        public string MsgID
        {
            get { return this.msgID; }
        }

        /// <summary>
        /// Gets and sets the EnHeader of this message.
        /// </summary>
        public MsgHeader EnHeader
        {
            get { return this.enHeader; }
            set { this.enHeader = value; }
        }

        /// <summary>
        /// Gets and sets the body of this message.
        /// </summary>
        public MsgBody EnBody
        {
            get { return this.enBody; }
            set { this.enBody = value; }
        }

        /// <summary>
        /// Creates the XML string representation of this message.
        /// </summary>
        public string ToXML()
        {
            // The id is concatenated without escaping; header and body supply their own XML
            // fragments.
            return "<?xml version='1.0'?>" + "<Message id=\"" + this.msgID + "\">" + this.enHeader.ToXML() + this.enBody.ToXML() + "</Message>";
        }

        /// <summary>
        /// Creates a debug string of this message.
        /// </summary>
        public override string ToString()
        {
            return this.enHeader.ToString() + Environment.NewLine + this.enBody.ToString();
        }
    }
}
