/*
 * Groups nested SR findings into one node. Drawing passes each call to every child, and the UID
 * list gathers the UIDs of all children and their nested findings, so the renderer can tell
 * whether any part of the group belongs to a displayed image.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal class CompositeFinding : SRFinding
    {
        public CompositeFinding(string codeMeaning)
            : base(codeMeaning)
        {

        }

        public CompositeFinding()
        {

        }
        
        public override void Draw(Meltavex.Pacs.ViewerDicomImaging.IGraphicsRenderer g, System.Drawing.Rectangle destRect, System.Drawing.Rectangle imageRect, string uid, Meltavex.Pacs.ViewerDicomImaging.FindingPartType partToDisplay, int size)
        {
            foreach (SRFinding child in Findings)
            {
                child.Draw(g, destRect, imageRect, uid, partToDisplay, size);
            }
        }

        public override List<string> MatchingUIDs
        {
            get
            {
                //Return all SRFinding UIDs within this SRFinding
                List<string> returnList = new List<string>();

                // Fills one list in place through recursion instead of building and merging a list
                // at each level.
                GenerateMatchingUidList(returnList, Findings);

                return returnList;
            }
        }

        private void GenerateMatchingUidList(List<string> matchingUids, List<SRFinding> findings)
        {
            foreach (SRFinding child in findings)
            {
                matchingUids.AddRange(child.MatchingUIDs);
                //Iterate over all nested CAD SR Findings
                if (child.Findings.Count > 0)
                {
                    // Descends only when a child has nested findings; the child's own UIDs were
                    // already added just above.
                    GenerateMatchingUidList(matchingUids, child.Findings);
                }
            }
        }
    }
}
