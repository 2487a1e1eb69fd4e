/*
 * Keeps a named list of region-growing batches and saves it as XML, one file per name. Load builds
 * the path from the name and tries to read that file. On any failure it returns a new history with
 * that name and an empty batch list, so callers can add batches and call Save without null checks.
 * Save writes back to the same path. GetXmlDirectory picks a network share when the user's domain
 * name contains a fixed marker and that share exists; otherwise it picks a folder under the common
 * application data directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// The region history is a list of batches, a batch is that characteristic of one run of the region
    /// growing code.  For prdoucing histograms of intensities on region edges and borders
    /// </summary>
    [Serializable]
    public class RegionHistory
    {
        /// <summary>
        /// Save builds the file name from this value, so two histories with the same name read and
        /// write one file.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Batch")]
        public List<RegionBatch> Batches { get; set; }

        private RegionHistory()
        {
        }

        /// <summary>
        /// Example: name "aorta" gives &lt;directory&gt;/RegionHistory-aorta.xml; the name is put
        /// into the file name as given, with no escaping.
        /// </summary>
        private static string GetXmlPath(string name)
        {
            return Path.Combine(RegionHistory.GetXmlDirectory(), "RegionHistory-" + name + ".xml");
        }

        public static string GetXmlDirectory()
        {
            // The check ignores case because the domain name is lowered before the search.
            bool meltavexUser = System.Environment.UserDomainName.ToLower().Contains("meltavex");
            string sharedPath = "\\\\files.example\\public\\researcher\\RegionHistory";
            string defaultPath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData
                    ), "Meltavex", "Graphics");
            // The share is used only when both conditions hold; otherwise the local default is
            // used, which Save creates if it is missing.
            return (meltavexUser && Directory.Exists((sharedPath)) ? sharedPath : defaultPath);
        }

        public static RegionHistory LoadFile(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                XmlSerializer ser = new XmlSerializer(typeof(RegionHistory));
                // The as-cast gives null when the root does not deserialize to a RegionHistory,
                // and Load treats that the same as a failed read.
                return ser.Deserialize(fs) as RegionHistory;
            }
        }

        public static RegionHistory Load(string name)
        {
            RegionHistory history = null;
            // Any exception, such as a missing file or malformed XML, is swallowed, so Load always
            // returns a usable history.
            try
            {
                history = LoadFile(GetXmlPath(name));
            }
            catch (Exception)
            {
                // fall through
            }

            if (history == null)
            {
                history = new RegionHistory();
                history.Name = name;
            }
            // Covers both a fresh history and a loaded one whose Batches came back null, so
            // Batches is never null after Load.
            if (history.Batches == null)
            {
                history.Batches = new List<RegionBatch>();
            }
            return history;
        }

        public void Save()
        {
            string path = GetXmlPath(this.Name);
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // File.Create truncates an existing file, so each save replaces the whole history.
            using (FileStream fileStream = File.Create(path))
            {
                XmlSerializer ser = new XmlSerializer(this.GetType());
                ser.Serialize(fileStream, this);
            }
        }
    }
}
