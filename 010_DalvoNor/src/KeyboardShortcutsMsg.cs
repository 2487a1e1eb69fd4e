/*
 * Carries keyboard bindings as nine key names, each defaulting to a Keys member name such as "F1"
 * or "PageUp". The bindings come from the defaults, from nine strings, or from existing XML. The
 * first two paths build KeyboardShortcutsXML through ToXML, while the XML path keeps the given
 * text and decodes its attributes into the fields. ParseXML does nothing, so an instance is filled
 * only through its constructors.
 */
using System;
using System.Xml.Linq;
using System.Windows.Forms;

public class KeyboardShortcutsMsg : DalvoNor.MsgBody
{
    private string keyboardShortcutsXML;
    /// <summary>
    /// Defaults are Keys enum names, so lockKey holds the text "F1" and exitKey holds "Escape".
    /// </summary>
    private string lockKey = Keys.F1.ToString();
    private string unlockKey = Keys.F2.ToString();
    private string minimizeKey = Keys.F3.ToString();
    private string maximizeKey = Keys.F4.ToString();
    private string takeScreengrabKey = Keys.F8.ToString();
    private string takeSnapshotKey = Keys.F12.ToString();
    private string exitKey = Keys.Escape.ToString();
    private string nextPageKey = Keys.PageDown.ToString();
    private string prevPageKey = Keys.PageUp.ToString();

    public KeyboardShortcutsMsg() {
        CreateKeyboardShortcutsXML();
    }
    /// <summary>
    /// KeyboardShortcutsXML keeps this exact text rather than a rebuilt form, while the fields take
    /// the decoded attribute values.
    /// </summary>
    public KeyboardShortcutsMsg(string keyboardShortcutsXML)
    {
        this.keyboardShortcutsXML = keyboardShortcutsXML;
        DecodeKeyboardShortcutsXML();
    }
    public KeyboardShortcutsMsg(string lockKey, string unlockKey, string minimizeKey, string maximizeKey,
                                string exitKey, string takeScreengrabKey, string takeSnapshotKey,
                                string nextPageKey, string prevPageKey)
    {
        this.lockKey = lockKey;
        this.unlockKey = unlockKey;
        this.minimizeKey = minimizeKey;
        this.maximizeKey = maximizeKey;
        this.takeScreengrabKey = takeScreengrabKey;
        this.takeSnapshotKey = takeSnapshotKey;
        this.exitKey = exitKey;
        this.nextPageKey = nextPageKey;
        this.prevPageKey = prevPageKey;
        // Runs after every field is assigned, because ToXML reads the fields and the stored XML is
        // not rebuilt later.
        CreateKeyboardShortcutsXML();
    }

    public string KeyboardShortcutsXML {
        get { return keyboardShortcutsXML; }
    }

    public override string ToXML()
    {
        string body;
        // With the defaults, the result starts <KeyboardShortcuts lockKey="F1" unlockKey="F2" and
        // ends exitKey="Escape" nextPageKey="PageDown" prevPageKey="PageUp" />. Values are
        // inserted unescaped.
        body = "<KeyboardShortcuts lockKey=\"{0}\" unlockKey=\"{1}\" minimizeKey=\"{2}\" maximizeKey=\"{3}\" " +
                                   "takeScreengrabKey=\"{4}\" takeSnapshotKey=\"{5}\" exitKey=\"{6}\" " +
                                   "nextPageKey=\"{7}\" prevPageKey=\"{8}\" />";
        return String.Format(body, lockKey, unlockKey, minimizeKey, maximizeKey, takeScreengrabKey, 
                                   takeSnapshotKey, exitKey, nextPageKey, prevPageKey);  
    }
    /// <summary>
    /// Leaves all fields unchanged; decoding happens only in the XML constructor.
    /// </summary>
    public override void ParseXML(string xmlStr)
    {
    }
    public override string ToString()
    {
        string output = "KeyboardShortcuts:" + Environment.NewLine + 
                        "lockKey=\"{0}\"" + Environment.NewLine +
                        "unlockKey=\"{1}\"" + Environment.NewLine +
                        "minimizeKey=\"{2}\"" + Environment.NewLine +
                        "maximizeKey=\"{3}\"" + Environment.NewLine +
                        "takeScreengrabKey=\"{4}\"" + Environment.NewLine +
                        "takeSnapshotKey=\"{5}\"" + Environment.NewLine +
                        "exitKey=\"{6}\"" + Environment.NewLine +
                        "nextPageKey=\"{7}\"" + Environment.NewLine +
                        "prevPageKey=\"{8}\"";
        return String.Format(output, lockKey, unlockKey, minimizeKey, maximizeKey, takeScreengrabKey, 
                                   takeSnapshotKey, exitKey, nextPageKey, prevPageKey);  
    }
    private void DecodeKeyboardShortcutsXML() {
        // XDocument.Parse throws XmlException on malformed text, and nothing here catches it, so
        // the constructor fails.
        XDocument xdata = XDocument.Parse(keyboardShortcutsXML);
        if (xdata != null) 
        {
            XElement xel = xdata.Root;
			// Every attribute must be present on the root element: Attribute returns null for a
			// missing one, and reading Value then throws NullReferenceException.
			lockKey = xel.Attribute("lockKey").Value;
			unlockKey = xel.Attribute("unlockKey").Value;
			minimizeKey = xel.Attribute("minimizeKey").Value;
			maximizeKey = xel.Attribute("maximizeKey").Value;
			takeScreengrabKey = xel.Attribute("takeScreengrabKey").Value;
			takeSnapshotKey = xel.Attribute("takeSnapshotKey").Value;
			exitKey = xel.Attribute("exitKey").Value;
			nextPageKey = xel.Attribute("nextPageKey").Value;
			prevPageKey = xel.Attribute("prevPageKey").Value;
        }
    }
    private void CreateKeyboardShortcutsXML()
    {
       keyboardShortcutsXML = ToXML();
    }

}
