/*
 * Reads saved Telerik docking layout XML. For each RadPaneGroup with a non-negative SelectedIndex,
 * it works out a selected index that also counts hidden panes. It then pairs that index with the
 * live RadPane whose Name matches the group's first serialization tag. A group is left out of the
 * result if no pane matches, the matching pane has no group, or the corrected index is past the
 * live group's pane count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Telerik.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    public static class TelerikPreferencesHelper
    {
        public static List<TelerikAdjustedIndexInfo> CorrectSelectedIndices(String preferencesXml, IEnumerable<RadPane> radPanes)
        {
            // DTD processing is ignored and no XmlResolver is set, so reading the XML fetches no
            // external resources.
            XPathDocument xmlContent = new XPathDocument(XmlReader.Create(new StringReader(preferencesXml),
                new XmlReaderSettings {DtdProcessing = DtdProcessing.Ignore, XmlResolver = null}));
            XPathNodeIterator radGroupNodes = xmlContent.CreateNavigator().Select(".//RadPaneGroup");

            List<TelerikAdjustedIndexInfo> resultsList = new List<TelerikAdjustedIndexInfo>();
            foreach (XPathNavigator radGroupNavigator in radGroupNodes)
            {
                ProcessRadPaneGroupXml(radGroupNavigator, resultsList, radPanes);
            }

            return resultsList;
        }

        private static void ProcessRadPaneGroupXml(XPathNavigator radGroupNavigator, 
            List<TelerikAdjustedIndexInfo> resultsList, IEnumerable<RadPane> radPanes)
        {
            // A missing SelectedIndex attribute comes back as an empty string, which int.Parse
            // rejects. The resulting exception ends the whole CorrectSelectedIndices call.
            int selectedIndex = int.Parse(radGroupNavigator.GetAttribute("SelectedIndex", ""));
            if (selectedIndex <= -1) return;

            int currentIndex = 0;
            int hiddenIndex = 0;
            String firstSerializationTag = String.Empty;

            // Counts panes up to the first visible one past SelectedIndex, adding one for each
            // hidden pane seen along the way. For example, with SelectedIndex 2 and panes visible,
            // hidden, visible: the hidden pane adds 1, the third pane stops the loop, and the
            // adjusted index is 3.
            foreach (XPathNavigator radPaneNavigator in radGroupNavigator.Select(".//RadPane"))
            {
                currentIndex += 1;
                // Keeps the first non-empty tag, so leading panes without a tag are passed over.
                if (firstSerializationTag.Length == 0)
                {
                    //save off first serialization tag for later
                    firstSerializationTag = radPaneNavigator.GetAttribute("SerializationTag", "");
                }
                if (radPaneNavigator.GetAttribute("IsHidden", "").Equals("True"))
                {
                    //track how many hidden panes there are
                    hiddenIndex += 1;
                }
                else if (currentIndex > selectedIndex)
                {
                    break;
                }
            }

            //adjust the selected index by the number of hidden panes
            int adjustedIndex = selectedIndex + hiddenIndex;

            //find the pane in the existing panel that corresponds to the serialization tag
            RadPane matchPane = radPanes.FirstOrDefault(radPane => radPane.Name.Equals(firstSerializationTag));
            // The bound check uses the live group's pane count, so an index that fits the saved
            // XML but not the current layout is dropped.
            if (matchPane == null || matchPane.PaneGroup == null || adjustedIndex >= matchPane.PaneGroup.EnumeratePanes().Count()) return;

            //found it
            TelerikAdjustedIndexInfo adjustedIndexInfo = new TelerikAdjustedIndexInfo {AdjustedIndex = adjustedIndex, FirstPaneInGroup = matchPane};
            resultsList.Add(adjustedIndexInfo);
        }
    }

    /// <summary>
    /// Pairs a live pane with the corrected selected index for the group that pane belongs to.
    /// </summary>
    public class TelerikAdjustedIndexInfo
    {
        public RadPane FirstPaneInGroup { get; set; }
        public int AdjustedIndex { get; set; }
    }
}
