/*
 * Builds fixed mammography hanging protocols in memory. Generate matches a protocol name against
 * the viewer's string resources and calls one of seven Generate… methods. Each of those starts
 * from CreateBasicHangingProtocolDefinition and then appends presentation groups made by numbered
 * factory methods. Every display set comes from CreateDisplaySetDefinition, which adds the
 * storage-class, laterality and view filters and the patient orientation; the factories then
 * number and label it, and some add a sort or swap the filters. A display set's image set number
 * points into the sets CreateBasicHangingProtocolDefinition creates: 1 for the current study, 2
 * for all priors together, 3 onward for single priors. The class holds only constants, so every
 * call builds new objects from scratch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.MammographyStudyPresenter.Extensions;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;

using FilterOperation = Meltavex.Pacs.HangingProtocol.FilterOperation;
using SelectorAttribute = Meltavex.Pacs.HangingProtocol.SelectorAttribute;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.MammographyStudyPresenter.Services
{
    using HangingProtocol = Meltavex.Pacs.MammographyStudyPresenter.Models.HangingProtocol;
    /// <summary>
    /// Implements IHangingProtocolGeneratorService on top of Model. The public entry points are
    /// Generate, AddAlternatePresentationGroupsToHangingProtocol and GeneratePresentationGroup;
    /// everything else is private construction code. Group factories are grouped by protocol in
    /// regions, and within a region their numeric suffix matches the Number they give the group.
    /// </summary>
    internal sealed class HangingProtocolGeneratorService : Meltavex.Common.ComponentModel.Model, IHangingProtocolGeneratorService
    {
        #region Constants

        private const string ProtocolName_R_CC = "R CC";

        private const string ProtocolName_R_MLO = "R MLO";

        private const string ProtocolName_L_CC = "L CC";

        private const string ProtocolName_L_MLO = "L MLO";
        #endregion

        #region Hanging Protocol Presentation Group - Overview Without Compare Methods
        /// <summary>
        /// Creates the overview presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewWithoutComparePresentationGroup01()
        {
            // Alternate layout one is a single row of four equal columns, each .25 wide and full
            // height, holding current-study R MLO, L MLO, R CC and L CC from left to right. Unlike
            // groups 02 to 04 of this region, it does not set Enabled, so it keeps whatever
            // default the type gives. It is called only from
            // AddAlternatePresentationGroupsToOverviewHangingProtocol.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "MLO");
            // Display set numbers here run 1 to 4 in the same left-to-right order as the x
            // positions 0, .25, .5 and .75.
            displaySet.Number = 1;
            // The label joins the localized current-study resource with a fixed view and side
            // suffix, so a resource value of "Current" gives "Current - MLO/R".
            displaySet.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 1, "R", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 1, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // Sets are added in Number order, so their position in DisplaySetsSequence and their
            // Number agree.
            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);

            // The caller puts this group into AlternatePresentationGroupsSequence, not into the
            // protocol's main groups.
            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewWithoutComparePresentationGroup02()
        {
            // Same four-column row as group 01, but with CC first: R CC, L CC, R MLO, L MLO. It is
            // created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 1, "L", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 1, "R", "MLO");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewWithoutComparePresentationGroup03()
        {
            // A 2×2 grid of boxes .5 wide and .5 tall. The top row (y 0) has R MLO at x 0 and L
            // MLO at x .5, and the bottom row (y .5) has R CC and L CC. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, .5f), 1, "R", "MLO");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, 0, .5f, .5f), 1, "L", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, .5f, .5f, .5f), 1, "R", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, .5f, .5f, .5f), 1, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // The add order is top-left, top-right, bottom-left, bottom-right, matching Numbers 1
            // to 4.
            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewWithoutComparePresentationGroup04()
        {
            // Mirror of group 03 with CC on the top row and MLO on the bottom row. It is created
            // disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, .5f), 1, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, 0, .5f, .5f), 1, "L", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, .5f, .5f, .5f), 1, "R", "MLO");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, .5f, .5f, .5f), 1, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);

            return presentationGroup;
        }
        #endregion

        #region Hanging Protocol All Pixels Methods

        /// <summary>
        /// Generates the all pixels hanging protocol.
        /// </summary>
        private HangingProtocol GenerateAllPixelsHangingProtocol()
        {
            // Zero priors are requested, so only image set 1 exists and every display set in this
            // protocol names set 1.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyFullSizeHangingProtocolName, Strings.MammographyFullSizeHangingProtocolDescription, 0);

            // The four groups are appended in Number order 1 to 4. Groups 01 and 02 are enabled
            // and 03 and 04 are not.
            hp.PresentationGroupsSequence.Add(CreateAllPixelsPresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateAllPixelsPresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateAllPixelsPresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateAllPixelsPresentationGroup04());

            return hp;
        }

        /// <summary>
        /// Creates the all pixels presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateAllPixelsPresentationGroup01()
        {
            // Two halves, each .5 wide and full height, with current R MLO on the left and current
            // L MLO on the right.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U,
                Enabled = true
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            // CreateDisplaySetDefinition set the image set, filters and orientation; only Number
            // and Label are filled in here.
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // The display sets are added before their image boxes are adjusted below. The loops
            // change the same box objects the sets hold, so the group still sees the new zoom
            // settings.
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            // CreateDisplaySetDefinition leaves zoom untouched, so this protocol is the only one
            // that sets a zoom level (1.0) and a zoom type (ToFit) on its boxes.
            float sbZoomLevel = 1.0f;
            // The same two values are used for both display sets of the group.
            ZoomType ftPageViewZoomType = ZoomType.ToFit;

            // Each display set from the helper holds exactly one image box, so each loop runs
            // once.
            foreach (ImageBoxDefinition box in displaySet1.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
                // AutoStartCine is switched on only in groups 01 and 02; groups 03 and 04 set zoom
                // but leave AutoStartCine as created.
                box.AutoStartCine = true;
            }

            foreach (ImageBoxDefinition box in displaySet2.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
                box.AutoStartCine = true;
            }

            return presentationGroup;

        }

        /// <summary>
        /// Creates the all pixels presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateAllPixelsPresentationGroup02()
        {
            // CC counterpart of group 01: current R CC on the left half and L CC on the right
            // half, enabled, with the same zoom and cine settings.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = true
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            float sbZoomLevel = 1.0f;
            ZoomType ftPageViewZoomType = ZoomType.ToFit;

            // These are the same three box settings as group 01, applied to the CC pair.
            foreach (ImageBoxDefinition box in displaySet1.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
                box.AutoStartCine = true;
            }

            foreach (ImageBoxDefinition box in displaySet2.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
                box.AutoStartCine = true;
            }

            return presentationGroup;
        }

        /// <summary>
        /// Creates the all pixels presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateAllPixelsPresentationGroup03()
        {
            // One breast per screen: current L MLO on the left half and L CC on the right half. It
            // is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "L", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            float sbZoomLevel = 1.0f;
            ZoomType ftPageViewZoomType = ZoomType.ToFit;

            // Only zoom level and zoom type are set here; AutoStartCine stays at its default.
            foreach (ImageBoxDefinition box in displaySet1.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
            }

            foreach (ImageBoxDefinition box in displaySet2.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
            }

            return presentationGroup;
        }

        /// <summary>
        /// Creates the all pixels presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateAllPixelsPresentationGroup04()
        {
            // Right-breast counterpart of group 03 (R MLO left, R CC right), disabled, with zoom
            // set and cine not touched.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "R", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            float sbZoomLevel = 1.0f;
            ZoomType ftPageViewZoomType = ZoomType.ToFit;

            foreach (ImageBoxDefinition box in displaySet1.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
            }

            foreach (ImageBoxDefinition box in displaySet2.ImageBoxesSequence)
            {
                box.ZoomLevel = sbZoomLevel;
                box.ZoomType = ftPageViewZoomType;
            }

            return presentationGroup;
        }
        #endregion

        #region Hanging Protocol Compare Methods

        /// <summary>
        /// Generates the compare hanging protocol.
        /// </summary>
        private HangingProtocol GenerateCompareHangingProtocol()
        {
            // Three priors are requested, so image sets 1 to 5 exist: 1 the current study, 2
            // priors one to three together, and 3, 4, 5 priors one, two and three alone. Groups 09
            // to 12 use sets 3 to 5, and all other groups use sets 1 and 2.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyCompareHangingProtocolName, Strings.MammographyCompareHangingProtocolDescription, 3);

            // Sixteen groups are appended in Number order. Only 01 to 04 are created enabled, and
            // the rest are created disabled.
            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup04());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup05());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup06());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup07());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup08());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup09());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup10());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup11());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup12());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup13());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup14());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup15());

            hp.PresentationGroupsSequence.Add(CreateComparePresentationGroup16());

            return hp;
        }

        /// <summary>
        /// Creates the compare presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup01()
        {
            // Two halves for one view and side: current R MLO (image set 1) on the left and prior
            // R MLO (image set 2) on the right.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U,
                Enabled = true
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 2, "R", "MLO");
            // Numbers follow left-to-right order, so the prior set on the right is number 2.
            displaySet2.Number = 2;
            // Prior labels use the PriorStudy resource in place of CurrentStudy, with the same
            // view and side suffix.
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            // Only the display set that reads image set 2 gets a sort. Set 2 holds priors one
            // through three together, so this orders its images; the current-study set has no
            // sorting operation.
            SortingOperation so = new SortingOperation();
            // ByAcqTime with Decreasing direction; the selector below names attribute 0x00080020.
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            // The same attribute number is used by every prior sort in this class.
            so.SelectorAttribute.Attribute = 0x00080020;
            // AllValueRepresentations lets the selector match the attribute whatever its VR.
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            // A new SortingOperation and SelectorAttribute are built for each display set that
            // sorts, so no two display sets share one instance.
            displaySet2.SortingOperationsSequence.Add(so);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup02()
        {
            // CC counterpart of group 01 for the right side: current R CC left, prior R CC right,
            // prior sorted, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = true
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 2, "R", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            // Same sort settings as group 01, on a separate instance attached to the prior CC set.
            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup03()
        {
            // Left-side MLO pair: current L MLO left and prior L MLO right, enabled, with only the
            // prior sorted.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = true
            };

            // ID Number 1, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "L", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 2, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup04()
        {
            // Left-side CC pair: current L CC left and prior L CC right, enabled, with only the
            // prior sorted.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = true
            };

            // ID Number 1, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "L", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 2, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 05.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup05()
        {
            // Right breast in four columns .25 wide: current R MLO, prior R MLO, current R CC,
            // prior R CC. Both prior columns read image set 2 and each carries its own sort. It is
            // created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 5U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 2, "R", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            // The sort for the first prior column (number 2).
            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, 0, .25f, 1f), 1, "R", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 2, "R", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            // so1 repeats the same settings for the second prior column (number 4) as a separate
            // object.
            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so1);

            // Added in Number order 1 to 4, alternating current and prior.
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 06.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup06()
        {
            // Left-breast counterpart of group 05: current L MLO, prior L MLO, current L CC, prior
            // L CC. The priors are sorted and the group is disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 6U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "L", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 2, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so);

            // ID Number 3, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, 0, .25f, 1f), 1, "L", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 2, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so1);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 07.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup07()
        {
            // MLO views arranged outward from the middle: prior R, current R, current L, prior L.
            // The two current sets sit in the inner columns (.25 and .5) and the priors in the
            // outer ones.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 7U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 2, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            // The outer-left prior (number 1) gets the first sort, and the outer-right prior
            // (number 4) gets so1 below.
            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet1.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Current - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 1, "R", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 2, "L", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so1);

            // Number 1 is now a prior set, unlike groups 01 to 06 where number 1 is always
            // current.
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 08.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup08()
        {
            // CC counterpart of group 07: prior R CC, current R CC, current L CC, prior L CC,
            // outer priors sorted, disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 8U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 2, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet1.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 1, "R", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 1, "L", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 2, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so1);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 09.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup09()
        {
            // Right MLO across four time points in four columns: current from image set 1, then
            // priors one, two and three from image sets 3, 4 and 5. No sort is added to any of
            // them. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 9U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 3, "R", "MLO");
            // Image set 3 is the first single-prior set that CreateBasicHangingProtocolDefinition
            // makes when three priors are requested.
            displaySet2.Number = 2;
            // The suffix " (01)" is appended to the PriorStudy resource before formatting, giving
            // for example "Prior (01) - MLO/R". Sets 4 and 5 get " (02)" and " (03)".
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Prior - MLO/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 4, "R", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/R", Strings.PriorStudy + " (02)");

            // ID Number 4, Label: Prior - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 5, "R", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.PriorStudy + " (03)");

            // Added in time order: current, then priors one to three.
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 10.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup10()
        {
            // Left-MLO counterpart of group 09, with current and priors one to three from image
            // sets 1, 3, 4 and 5.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 10U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "L", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 3, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Prior - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 4, "L", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.PriorStudy + " (02)");

            // ID Number 4, Label: Prior - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 5, "L", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/L", Strings.PriorStudy + " (03)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 11.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup11()
        {
            // Right-CC counterpart of group 09, with current and priors one to three from image
            // sets 1, 3, 4 and 5, and no sorts.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 11U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - CC/R - 01
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 3, "R", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Prior - CC/R - 02
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 4, "R", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/R", Strings.PriorStudy + " (02)");

            // ID Number 4, Label: Prior - CC/R - 03
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 5, "R", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.PriorStudy + " (03)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 12.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup12()
        {
            // Left-CC counterpart of group 09, with current and priors one to three from image
            // sets 1, 3, 4 and 5, and no sorts.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 12U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "L", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - CC/L - 01
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 3, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Prior - CC/L - 02
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 4, "L", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.PriorStudy + " (02)");

            // ID Number 4, Label: Prior - CC/L - 03
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 5, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.PriorStudy + " (03)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 13.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup13()
        {
            // A 2×2 grid for the right breast. The top row holds current and prior MLO and the
            // bottom row current and prior CC. The priors read image set 2 and, unlike groups 01
            // to 08, carry no sorting operation. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 13U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, .5f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, .5f), 2, "R", "MLO");
            // The prior set sits in the right column of the top row (x .5, y 0).
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, .5f, .5f, .5f), 1, "R", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, .5f, .5f, .5f), 2, "R", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.PriorStudy + " (01)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 14.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup14()
        {
            // Left-breast counterpart of group 13: MLO current/prior on top, CC current/prior
            // below, priors from image set 2 without a sort.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 14U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, .5f), 1, "L", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, .5f), 2, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, .5f, .5f, .5f), 1, "L", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, .5f, .5f, .50f), 2, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.PriorStudy + " (01)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 15.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup15()
        {
            // Right breast 2×2 with CC on top and MLO below, current on the left and prior (image
            // set 2, unsorted) on the right.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 15U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, .5f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, .5f), 2, "R", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, .5f, .5f, .5f), 1, "R", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, .5f, .5f, .5f), 2, "R", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.PriorStudy + " (01)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the compare presentation group 16.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateComparePresentationGroup16()
        {
            // Left breast 2×2 with CC on top and MLO below, current left and prior right, priors
            // unsorted, disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 16U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, .5f), 1, "L", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 2, Label: Prior - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, .5f), 2, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.PriorStudy + " (01)");

            // ID Number 3, Label: Current - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, .5f, .5f, .5f), 1, "L", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, .5f, .5f, .5f), 2, "L", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/L", Strings.PriorStudy + " (01)");

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        #endregion

        #region Hanging Protocol Current Methods

        /// <summary>
        /// Generates the current hanging protocol.
        /// </summary>
        private HangingProtocol GenerateCurrentHangingProtocol()
        {
            // Zero priors, so only image set 1 exists. Seven groups are appended; 01, 02 and 07
            // are enabled.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyCurrentHangingProtocolName, Strings.MammographyCurrentHangingProtocolDescription, 0);

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup04());

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup05());

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup06());

            hp.PresentationGroupsSequence.Add(CreateCurrentPresentationGroup07());

            return hp;
        }

        /// <summary>
        /// Creates the current presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup01()
        {
            // Current R MLO on the left half and L MLO on the right half, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U,
                Enabled = true
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the current presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup02()
        {
            // Current R CC on the left half and L CC on the right half, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = true
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the current presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup03()
        {
            // Left breast only, with L MLO on the left half and L CC on the right half. It is
            // created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "L", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the current presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup04()
        {
            // Right breast only, with R MLO on the left half and R CC on the right half. It is
            // created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .5f, 1f), 1, "R", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the current presentation group 05.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup05()
        {
            // Four columns .25 wide: R MLO, L MLO, R CC, L CC, all from the current study. It is
            // created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 5U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.5f, 0, .25f, 1f), 1, "R", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 1, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the current presentation group 06.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup06()
        {
            // Four columns with CC first: R CC, L CC, R MLO, L MLO. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 6U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, .25f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.25f, 0, .25f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.50f, 0, .25f, 1f), 1, "R", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(.75f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the current presentation group 07.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateCurrentPresentationGroup07()
        {
            // One full-screen display set (x 0, y 0, width 1, height 1) from the current study,
            // with no side or view filter. It is enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 7U,
                Enabled = true
            };

            // ID Number 1, Label: All Images
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new System.Drawing.RectangleF(0, 0, 1f, 1f), 1);

            displaySet1.Number = 1;
            // The label comes straight from a resource string with no view or side suffix.
            displaySet1.Label = Strings.DisplaySetLabelAllImages;

            // The helper already added a NotMemberOf filter for the processing storage class on
            // attribute 0x00080016. This second NotMemberOf filter on the same attribute also
            // drops tomosynthesis images, so both classes are kept out.
            FilterOperation filterOp = new FilterOperation();
            // NotMemberOf keeps images whose value is not in the selector's value list.
            filterOp.Operator = FilterByOperator.NotMemberOf;
            filterOp.SelectorAttribute.Attribute = 0x00080016;
            filterOp.SelectorAttribute.AttributeVR = VR.UI;
            // The one excluded value is the tomosynthesis storage class that
            // CreateTomosynthesisFilterOperation uses as a MemberOf filter.
            filterOp.SelectorAttribute.AddUIValue(WellKnownASNs.BreastTomosynthesisImageStorage);
            displaySet1.FilterOperationsSequence.Add(filterOp);

            // The helper sets no orientation when it has neither laterality nor view, so this
            // display set gets one by hand: the side left open (images of both breasts), the
            // bottom Posterior as for the helper's MLO views.
            DisplaySetPatientOrientation orientation = new DisplaySetPatientOrientation(AnatomicDirection.Unspecified, AnatomicDirection.Posterior);
            displaySet1.DisplaySetPatientOrientation = orientation;

            // This group holds just this single display set.
            presentationGroup.DisplaySetsSequence.Add(displaySet1);

            return presentationGroup;
        }
        #endregion

        #region Hanging Protocol Overview Methods

        /// <summary>
        /// Generates the overview hanging protocol.
        /// </summary>
        private HangingProtocol GenerateOverviewHangingProtocol()
        {
            // Three priors, so image sets 1 to 5 exist, although these groups use only sets 1 and
            // 2. Ten groups of eight display sets are appended, then four alternates. Groups 02 to
            // 10 are created disabled; group 01 does not set Enabled.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyOverviewHangingProtocolName, Strings.MammographyOverviewHangingProtocolDescription, 3);

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup04());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup05());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup06());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup07());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup08());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup09());

            hp.PresentationGroupsSequence.Add(CreateOverviewPresentationGroup10());

            // Alternates go in after the main groups, because their dependency indices refer to
            // positions among those groups.
            AddAlternatePresentationGroupsToOverviewHangingProtocol(hp);

            return hp;
        }

        /// <summary>
        /// Add Alternate Presentation Groups To Overview Hanging Protocol
        /// </summary>
        /// <param name="hp"></param>
        private void AddAlternatePresentationGroupsToOverviewHangingProtocol(HangingProtocolDefinition hp)
        {
            // Clearing first means a second call, for example through
            // AddAlternatePresentationGroupsToHangingProtocol on a protocol that already has
            // alternates, replaces the four alternates instead of adding four more.
            hp.AlternatePresentationGroupsSequence.Clear();

            // Each alternate is a new group from the matching CreateOverviewWithoutCompare
            // factory, with the same four current-study sets but no prior sets.
            DisplaySetPresentationGroupDefinition altPresentationGroup01 = CreateOverviewWithoutComparePresentationGroup01();
            // Counted from zero in the order GenerateOverviewHangingProtocol adds them, indices 0,
            // 2 and 8 fall on overview groups 01, 03 and 09. Those are the three layouts that,
            // like this alternate, give MLO columns before CC columns in a single row of views per
            // study.
            altPresentationGroup01.DisplaySetDependencyIndices.AddRange(new int[] { 0, 2, 8 });
            hp.AlternatePresentationGroupsSequence.Add(altPresentationGroup01);

            DisplaySetPresentationGroupDefinition altPresentationGroup02 = CreateOverviewWithoutComparePresentationGroup02();
            // Indices 1, 3 and 9 fall on groups 02, 04 and 10, the CC-first counterparts, matching
            // alternate 02's CC-first row.
            altPresentationGroup02.DisplaySetDependencyIndices.AddRange(new int[] { 1, 3, 9 });
            hp.AlternatePresentationGroupsSequence.Add(altPresentationGroup02);

            DisplaySetPresentationGroupDefinition altPresentationGroup03 = CreateOverviewWithoutComparePresentationGroup03();
            // Indices 4 and 6 fall on groups 05 and 07, which put MLO on the top row and CC below,
            // like the 2×2 grid of alternate 03.
            altPresentationGroup03.DisplaySetDependencyIndices.AddRange(new int[] { 4, 6 });
            hp.AlternatePresentationGroupsSequence.Add(altPresentationGroup03);

            DisplaySetPresentationGroupDefinition altPresentationGroup04 = CreateOverviewWithoutComparePresentationGroup04();
            // Indices 5 and 7 fall on groups 06 and 08, which put CC on top, matching the CC-top
            // grid of alternate 04.
            altPresentationGroup04.DisplaySetDependencyIndices.AddRange(new int[] { 5, 7 });
            hp.AlternatePresentationGroupsSequence.Add(altPresentationGroup04);
        }

        /// <summary>
        /// Creates the overview presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup01()
        {
            // Two rows of four boxes, each .25 wide and .5 tall. The top row shows priors from
            // image set 2 (R MLO, L MLO, R CC, L CC), and the bottom row shows the current study
            // in the same order. Enabled is not set.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U
            };

            // ID Number 1, Label: Prior - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 2U, "R", "MLO");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            // Each of the four prior sets gets its own decreasing sort instance, so, so1, so2 and
            // so3. The four current sets get none.
            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Prior - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .25f, .5f), 2, "L", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet1.SortingOperationsSequence.Add(so1);

            // ID Number 3, Label: Prior - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, .5f), 2, "R", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so2);

            // ID Number 4, Label: Prior - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, .5f), 2, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet3.SortingOperationsSequence.Add(so3);

            // ID Number 5, Label: Current - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, 0.5f, .25f, .5f), 1, "R", "MLO");
            // Bottom-row numbers 5 to 8 continue after the top row's 1 to 4, in the same
            // left-to-right order.
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 6, Label: Current - MLO/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.25f, .5f, 0.25f, 0.5f), 1, "L", "MLO");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 7, Label: Current - CC/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.5f, .5f, .25f, .5f), 1, "R", "CC");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 8, Label: Current - CC/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, 0.25f, 0.5f), 1, "L", "CC");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // Top row first, then bottom row, so Numbers 1 to 8 follow the add order.
            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup02()
        {
            // Like group 01 but CC first: prior R CC, L CC, R MLO, L MLO on top and current in the
            // same order below. Priors are sorted and the group is disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 2, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Prior - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .25f, .5f), 2, "L", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet1.SortingOperationsSequence.Add(so1);

            // ID Number 3, Label: Prior - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, .5f), 2, "R", "MLO");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so2);

            // ID Number 4, Label: Prior - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, .5f), 2, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet3.SortingOperationsSequence.Add(so3);

            // ID Number 5, Label: Current - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, 0.5f, .25f, .5f), 1, "R", "CC");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 6, Label: Current - CC/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.25f, .5f, 0.25f, 0.5f), 1, "L", "CC");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 7, Label: Current - MLO/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.5f, .5f, .25f, .5f), 1, "R", "MLO");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 8, Label: Current - MLO/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, 0.25f, 0.5f), 1, "L", "MLO");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup03()
        {
            // Group 01 turned upside down: current R MLO, L MLO, R CC, L CC on top and sorted
            // priors in the same order below. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 1, "R", "MLO");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .25f, .5f), 1, "L", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, .5f), 1, "R", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, .5f), 1, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 5, Label: Prior - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .25f, .5f), 2, "R", "MLO");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so);

            // ID Number 6, Label: Prior - MLO/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.25f, .5f, 0.25f, 0.5f), 2, "L", "MLO");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet5.SortingOperationsSequence.Add(so1);

            // ID Number 7, Label: Prior - CC/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.5f, .5f, .25f, .5f), 2, "R", "CC");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet6.SortingOperationsSequence.Add(so2);

            // ID Number 8, Label: Prior - CC/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, 0.25f, 0.5f), 2, "L", "CC");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so3);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup04()
        {
            // Current CC-first row on top (R CC, L CC, R MLO, L MLO) and sorted priors in the same
            // order below. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 1, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .25f, .5f), 1, "L", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, .5f), 1, "R", "MLO");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, .5f), 1, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 5, Label: Prior - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .25f, .5f), 2, "R", "CC");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so);

            // ID Number 6, Label: Prior - CC/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.25f, .5f, 0.25f, 0.5f), 2, "L", "CC");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so1 = new SortingOperation();
            so1.SortByCategory = SortByCategory.ByAcqTime;
            so1.SortDirection = SortingDirection.Decreasing;
            so1.SelectorAttribute = new SelectorAttribute();
            so1.SelectorAttribute.Attribute = 0x00080020;
            so1.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet5.SortingOperationsSequence.Add(so1);

            // ID Number 7, Label: Prior - MLO/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.5f, .5f, .25f, .5f), 2, "R", "MLO");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet6.SortingOperationsSequence.Add(so2);

            // ID Number 8, Label: Prior - MLO/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, 0.25f, 0.5f), 2, "L", "MLO");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so3);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 05.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup05()
        {
            // The top row holds MLO views (current R, current L, prior R, prior L) and the bottom
            // row CC views in the same order, so each row compares current against prior for one
            // view. Priors are sorted and the group is disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 5U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 1, "R", "MLO");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .25f, .5f), 1, "L", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Prior - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, .5f), 2, "R", "MLO");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so2);

            // ID Number 4, Label: Prior - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, .5f), 2, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet3.SortingOperationsSequence.Add(so3);

            // ID Number 5, Label: Current - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .25f, .5f), 1, "R", "CC");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 6, Label: Current - CC/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.25f, .5f, 0.25f, 0.5f), 1, "L", "CC");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 7, Label: Prior - CC/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.5f, .5f, .25f, .5f), 2, "R", "CC");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so4 = new SortingOperation();
            so4.SortByCategory = SortByCategory.ByAcqTime;
            so4.SortDirection = SortingDirection.Decreasing;
            so4.SelectorAttribute = new SelectorAttribute();
            so4.SelectorAttribute.Attribute = 0x00080020;
            so4.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet6.SortingOperationsSequence.Add(so4);

            // ID Number 8, Label: Prior - CC/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, 0.25f, 0.5f), 2, "L", "CC");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so5 = new SortingOperation();
            so5.SortByCategory = SortByCategory.ByAcqTime;
            so5.SortDirection = SortingDirection.Decreasing;
            so5.SelectorAttribute = new SelectorAttribute();
            so5.SelectorAttribute.Attribute = 0x00080020;
            so5.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so5);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 06.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup06()
        {
            // Same pattern as group 05 but with CC on the top row and MLO on the bottom row.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 6U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 1, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .25f, .5f), 1, "L", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Prior - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, .5f), 2, "R", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet2.SortingOperationsSequence.Add(so2);

            // ID Number 4, Label: Prior - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, .5f), 2, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet3.SortingOperationsSequence.Add(so3);

            // ID Number 5, Label: Current - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, 0.5f, .25f, .5f), 1, "R", "MLO");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 6, Label: Current - MLO/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.25f, .5f, 0.25f, 0.5f), 1, "L", "MLO");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 7, Label: Prior - MLO/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.5f, .5f, .25f, .5f), 2, "R", "MLO");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so4 = new SortingOperation();
            so4.SortByCategory = SortByCategory.ByAcqTime;
            so4.SortDirection = SortingDirection.Decreasing;
            so4.SelectorAttribute = new SelectorAttribute();
            so4.SelectorAttribute.Attribute = 0x00080020;
            so4.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet6.SortingOperationsSequence.Add(so4);

            // ID Number 8, Label: Prior - MLO/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, 0.25f, 0.5f), 2, "L", "MLO");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so5 = new SortingOperation();
            so5.SortByCategory = SortByCategory.ByAcqTime;
            so5.SortDirection = SortingDirection.Decreasing;
            so5.SelectorAttribute = new SelectorAttribute();
            so5.SelectorAttribute.Attribute = 0x00080020;
            so5.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so5);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 07.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup07()
        {
            // Each row is arranged outward from the middle: prior R, current R, current L, prior
            // L, with MLO on top and CC below. The four priors are sorted.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 7U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 2, "R", "MLO");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(.25f, 0, .25f, .5f), 1, "R", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.5f, 0, .25f, .5f), 1, "L", "MLO");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(.75f, 0, .25f, .5f), 2, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet3.SortingOperationsSequence.Add(so2);

            // ID Number 5, Label: Prior - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .25f, .5f), 2, "R", "CC");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so3);

            // ID Number 6, Label: Current - CC/R
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(.25f, .5f, 0.25f, 0.5f), 1, "R", "CC");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 7, Label: Current - CC/L
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(.50f, .5f, .25f, .5f), 1, "L", "CC");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 8, Label: Prior - CC/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, .25f, .5f), 2, "L", "CC");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so4 = new SortingOperation();
            so4.SortByCategory = SortByCategory.ByAcqTime;
            so4.SortDirection = SortingDirection.Decreasing;
            so4.SelectorAttribute = new SelectorAttribute();
            so4.SelectorAttribute.Attribute = 0x00080020;
            so4.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so4);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 08.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup08()
        {
            // CC on top and MLO below, each row prior R, current R, current L, prior L. Priors are
            // sorted and the group is disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 8U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .25f, .5f), 2, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(.25f, 0, .25f, .5f), 1, "R", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .25f, .5f), 1, "L", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 4, Label: Prior - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(.75f, 0, .25f, .5f), 2, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet3.SortingOperationsSequence.Add(so2);

            // ID Number 5, Label: Prior - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .25f, .5f), 2, "R", "MLO");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet4.SortingOperationsSequence.Add(so3);

            // ID Number 6, Label: Current - MLO/R
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(.25f, .5f, 0.25f, 0.5f), 1, "R", "MLO");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 7, Label: Current - MLO/L
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(.50f, .5f, .25f, .5f), 1, "L", "MLO");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 8, Label: Prior - MLO/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.75f, .5f, .25f, .5f), 2, "L", "MLO");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so4 = new SortingOperation();
            so4.SortByCategory = SortByCategory.ByAcqTime;
            so4.SortDirection = SortingDirection.Decreasing;
            so4.SelectorAttribute = new SelectorAttribute();
            so4.SelectorAttribute.Attribute = 0x00080020;
            so4.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so4);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 09.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup09()
        {
            // A single row of eight columns, each .125 wide and full height, with x stepping by
            // .125 from 0 to .875. The order is prior R/L MLO, current R/L MLO, current R/L CC,
            // prior R/L CC, so the priors sit at both ends and each prior is sorted.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 9U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - MLO/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .125f, 1f), 2, "R", "MLO");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Prior - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.125f, 0, .125f, 1f), 2, "L", "MLO");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet1.SortingOperationsSequence.Add(so2);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .125f, 1f), 1, "R", "MLO");
            // Current sets occupy columns three to six (x .25 to .625) and get no sort.
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.375f, 0, .125f, 1f), 1, "L", "MLO");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 5, Label: Current - CC/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .125f, 1f), 1, "R", "CC");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 6, Label: Current - CC/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.625f, 0, .125f, 1f), 1, "L", "CC");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 7, Label: Prior - CC/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .125f, 1f), 2, "R", "CC");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet6.SortingOperationsSequence.Add(so3);

            // ID Number 8, Label: Prior - CC/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.875f, 0, .125f, 1f), 2, "L", "CC");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so4 = new SortingOperation();
            so4.SortByCategory = SortByCategory.ByAcqTime;
            so4.SortDirection = SortingDirection.Decreasing;
            so4.SelectorAttribute = new SelectorAttribute();
            so4.SelectorAttribute.Attribute = 0x00080020;
            so4.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so4);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the overview presentation group 10.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateOverviewPresentationGroup10()
        {
            // CC-first counterpart of group 09: prior R/L CC, current R/L CC, current R/L MLO,
            // prior R/L MLO in eight .125 columns, priors sorted, disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 10U,
                Enabled = false
            };

            // ID Number 1, Label: Prior - CC/R
            DisplaySetDefinition displaySet = CreateDisplaySetDefinition(new RectangleF(0f, 0f, .125f, 1f), 2, "R", "CC");
            displaySet.Number = 1;
            displaySet.Label = String.Format("{0} - CC/R", Strings.PriorStudy);

            SortingOperation so = new SortingOperation();
            so.SortByCategory = SortByCategory.ByAcqTime;
            so.SortDirection = SortingDirection.Decreasing;
            so.SelectorAttribute = new SelectorAttribute();
            so.SelectorAttribute.Attribute = 0x00080020;
            so.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet.SortingOperationsSequence.Add(so);

            // ID Number 2, Label: Prior - CC/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0.125f, 0, .125f, 1f), 2, "L", "CC");
            displaySet1.Number = 2;
            displaySet1.Label = String.Format("{0} - CC/L", Strings.PriorStudy);

            SortingOperation so2 = new SortingOperation();
            so2.SortByCategory = SortByCategory.ByAcqTime;
            so2.SortDirection = SortingDirection.Decreasing;
            so2.SelectorAttribute = new SelectorAttribute();
            so2.SelectorAttribute.Attribute = 0x00080020;
            so2.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet1.SortingOperationsSequence.Add(so2);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.25f, 0, .125f, 1f), 1, "R", "CC");
            displaySet2.Number = 3;
            displaySet2.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.375f, 0, .125f, 1f), 1, "L", "CC");
            displaySet3.Number = 4;
            displaySet3.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 5, Label: Current - MLO/R
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .125f, 1f), 1, "R", "MLO");
            displaySet4.Number = 5;
            displaySet4.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 6, Label: Current - MLO/L
            DisplaySetDefinition displaySet5 = CreateDisplaySetDefinition(new RectangleF(0.625f, 0, .125f, 1f), 1, "L", "MLO");
            displaySet5.Number = 6;
            displaySet5.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 7, Label: Prior - MLO/R
            DisplaySetDefinition displaySet6 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .125f, 1f), 2, "R", "MLO");
            displaySet6.Number = 7;
            displaySet6.Label = String.Format("{0} - MLO/R", Strings.PriorStudy);

            SortingOperation so3 = new SortingOperation();
            so3.SortByCategory = SortByCategory.ByAcqTime;
            so3.SortDirection = SortingDirection.Decreasing;
            so3.SelectorAttribute = new SelectorAttribute();
            so3.SelectorAttribute.Attribute = 0x00080020;
            so3.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet6.SortingOperationsSequence.Add(so3);


            // ID Number 8, Label: Prior - MLO/L
            DisplaySetDefinition displaySet7 = CreateDisplaySetDefinition(new RectangleF(0.875f, 0, .125f, 1f), 2, "L", "MLO");
            displaySet7.Number = 8;
            displaySet7.Label = String.Format("{0} - MLO/L", Strings.PriorStudy);

            SortingOperation so4 = new SortingOperation();
            so4.SortByCategory = SortByCategory.ByAcqTime;
            so4.SortDirection = SortingDirection.Decreasing;
            so4.SelectorAttribute = new SelectorAttribute();
            so4.SelectorAttribute.Attribute = 0x00080020;
            so4.SelectorAttribute.AttributeVR = VR.AllValueRepresentations;
            displaySet7.SortingOperationsSequence.Add(so4);

            presentationGroup.DisplaySetsSequence.Add(displaySet);
            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);
            presentationGroup.DisplaySetsSequence.Add(displaySet5);
            presentationGroup.DisplaySetsSequence.Add(displaySet6);
            presentationGroup.DisplaySetsSequence.Add(displaySet7);

            return presentationGroup;
        }
        #endregion

        #region Hanging MG Report Protocol Methods

        /// <summary>
        /// Generates the mg report hanging protocol.
        /// </summary>
        private HangingProtocol GenerateReportHangingProtocol()
        {
            // Uses the CAD-markers name and description resources with zero priors, so only image
            // set 1 exists. Four current-only groups are added and only group 01 is enabled.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyCADMarkersHangingProtocolName, Strings.MammographyCADMarkersHangingProtocolDescription, 0);

            hp.PresentationGroupsSequence.Add(CreateReportPresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateReportPresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateReportPresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateReportPresentationGroup04());

            return hp;
        }

        /// <summary>
        /// Creates the MG report presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateReportPresentationGroup01()
        {
            // Four full-height columns .25 wide: R MLO, L MLO, R CC, L CC from the current study.
            // Enabled is set to true explicitly.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U,
                Enabled = true
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .25f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.25f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, 1f), 1, "R", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, 1f), 1, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the MG report presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateReportPresentationGroup02()
        {
            // CC-first four-column row: R CC, L CC, R MLO, L MLO. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .25f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.25f, 0, .25f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, 1f), 1, "R", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, 1f), 1, "L", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the MG report presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateReportPresentationGroup03()
        {
            // A 2×2 grid of .5 by .5 boxes with MLO R and L on the top row and CC R and L on the
            // bottom row. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, .5f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.5f, 0, .5f, .5f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - CC/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .5f, .5f), 1, "R", "CC");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(.5f, .5f, .5f, .5f), 1, "L", "CC");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the MG report presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateReportPresentationGroup04()
        {
            // A 2×2 grid with CC on the top row and MLO on the bottom row, current study only,
            // disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, .5f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.5f, 0, .5f, .5f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            // ID Number 3, Label: Current - MLO/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0, .5f, .5f, .5f), 1, "R", "MLO");
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 4, Label: Current - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(.5f, .5f, .5f, .5f), 1, "L", "MLO");
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        #endregion

        #region Hanging Protocol System Methods

        /// <summary>
        /// Generates the system hanging protocol.
        /// </summary>
        private HangingProtocol GenerateSystemHangingProtocol()
        {
            // Named from the mask resources with zero priors. Groups 01 and 03 are enabled; 02
            // repeats 01's MLO pair and 04 repeats 03's CC pair, both disabled.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyMaskHangingProtocolName, Strings.MammographyMaskHangingProtocolDescription, 0);

            hp.PresentationGroupsSequence.Add(CreateSystemPresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateSystemPresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateSystemPresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateSystemPresentationGroup04());

            return hp;
        }

        /// <summary>
        /// Creates the system presentation group 01.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateSystemPresentationGroup01()
        {
            // Current R MLO left half, L MLO right half, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U,
                Enabled = true
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .5f, 1f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the system presentation group 02.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateSystemPresentationGroup02()
        {
            // Same display sets and positions as group 01, created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = false
            };

            // ID Number 1, Label: Current - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "MLO");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - MLO/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .5f, 1f), 1, "L", "MLO");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - MLO/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the system presentation group 03.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateSystemPresentationGroup03()
        {
            // Current R CC left half, L CC right half, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = true
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Creates the system presentation group 04.
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateSystemPresentationGroup04()
        {
            // Same display sets and positions as group 03, created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Current - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "CC");
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - CC/R", Strings.CurrentStudy);

            // ID Number 2, Label: Current - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC");
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - CC/L", Strings.CurrentStudy);

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }
        #endregion

        #region Hanging Protocol Tomosynthesis Methods

        /// <summary>
        /// Generates the Tomosynthesis hanging protocol.
        /// </summary>
        private HangingProtocol GenerateTomosynthesisHangingProtocol()
        {

            // Zero priors, so only image set 1 exists. Every display set in this protocol passes
            // applyToSingleFileOnly false and then has all its filters replaced, so only
            // tomosynthesis images of the chosen side and view pass.
            HangingProtocol hp = CreateBasicHangingProtocolDefinition(Strings.MammographyTomosynthesisHangingProtocolName, Strings.MammographyTomosynthesisHangingProtocolDescription, 0);

            hp.PresentationGroupsSequence.Add(CreateTomosynthesisPresentationGroup01());

            hp.PresentationGroupsSequence.Add(CreateTomosynthesisPresentationGroup02());

            hp.PresentationGroupsSequence.Add(CreateTomosynthesisPresentationGroup03());

            hp.PresentationGroupsSequence.Add(CreateTomosynthesisPresentationGroup04());

            // Groups 05 and 06 are the four-column layouts; only 01 and 02 are created enabled.
            hp.PresentationGroupsSequence.Add(CreateTomosynthesisPresentationGroup05()); // 4-Up MLO & CC

            hp.PresentationGroupsSequence.Add(CreateTomosynthesisPresentationGroup06()); // 4-Up MLO & CC

            return hp;
        }

        /// <summary>
        /// Create 2-up presentation groups with MLO on top - Tomosynthesis only
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateTomosynthesisPresentationGroup01()
        {
            // Tomosynthesis MLO pair: R MLO on the left half and L MLO on the right half, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 1U,
                Enabled = true
            };

            // ID Number 1, Label: Tomo - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "MLO", false);
            // The helper was still given side and view, so the horizontal justification and
            // patient orientation it derives from them remain after the filter list is cleared
            // below.
            displaySet1.Number = 1;
            // The label inserts the tomosynthesis protocol name between the current-study text and
            // the view, for example "Current - Tomosynthesis MLO/R" for those resource values.
            displaySet1.Label = String.Format("{0} - {1} MLO/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            // Clear removes all three filters the helper added: the processing-class exclusion and
            // the laterality and view-position filters on plain attributes.
            displaySet1.FilterOperationsSequence.Clear();
            // The replacement filters come in a fixed order: the tomosynthesis class only, then
            // laterality read through nested sequences, then the view code and its coding scheme.
            displaySet1.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            // The literal "R" matches the side given to CreateDisplaySetDefinition above, so the
            // filter and the derived orientation agree.
            displaySet1.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            // CreateViewPositionFilterOperations returns two filters, and both are appended in the
            // order returned.
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet1.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 2, Label: Tomo - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .5f, 1f), 1, "L", "MLO", false);
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - {1} MLO/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet2.FilterOperationsSequence.Clear();
            displaySet2.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet2.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet2.FilterOperationsSequence.Add(viewPosFilterOperation);
            }


            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Create 2-up presentation groups with CC on top - Tomosynthesis only
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateTomosynthesisPresentationGroup02()
        {
            // Tomosynthesis CC pair: R CC left half and L CC right half, built and refiltered the
            // same way as group 01, enabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 2U,
                Enabled = true
            };

            // ID Number 1, Label: Tomo - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "CC", false);
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - {1} CC/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet1.FilterOperationsSequence.Clear();
            displaySet1.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet1.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet1.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 2, Label: Tomo - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.50f, 0, .5f, 1f), 1, "L", "CC", false);
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - {1} CC/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet2.FilterOperationsSequence.Clear();
            displaySet2.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet2.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet2.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Create 2-up presentation groups based on Laterality - MLO on Top - Tomosynthesis only
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateTomosynthesisPresentationGroup03()
        {
            // Left breast only: L MLO left half and L CC right half, each refiltered to
            // tomosynthesis. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 3U,
                Enabled = false
            };

            // ID Number 1, Label: Tomo - MLO/L
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "L", "MLO", false);
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - {1} MLO/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet1.FilterOperationsSequence.Clear();
            displaySet1.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet1.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet1.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 2, Label: Tomo - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.50f, 0, .5f, 1f), 1, "L", "CC", false);
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - {1} CC/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet2.FilterOperationsSequence.Clear();
            displaySet2.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet2.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet2.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Create 2-up presentation groups based on Laterality - CC on Top - Tomosynthesis only
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateTomosynthesisPresentationGroup04()
        {
            // Right breast only: R MLO left half and R CC right half, each refiltered to
            // tomosynthesis. It is created disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 4U,
                Enabled = false
            };

            // ID Number 1, Label: Tomo - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .5f, 1f), 1, "R", "MLO", false);
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - {1} MLO/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet1.FilterOperationsSequence.Clear();
            displaySet1.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet1.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet1.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 2, Label: Tomo - CC/R
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(0.50f, 0, .5f, 1f), 1, "R", "CC", false);
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - {1} CC/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet2.FilterOperationsSequence.Clear();
            displaySet2.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet2.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet2.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);

            return presentationGroup;
        }

        /// <summary>
        /// Create 4 up presentation groups based on Laterality - MLO on Top - Tomosynthesis only
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateTomosynthesisPresentationGroup05()
        {
            // Four columns .25 wide: R MLO, L MLO, R CC, L CC. Each set carries the tomosynthesis,
            // laterality and two view-code filters in place of the helper's. It is created
            // disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 5U,
                Enabled = false
            };

            // ID Number 1, Label: Tomo - MLO/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .25f, 1f), 1, "R", "MLO", false);
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - {1} MLO/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet1.FilterOperationsSequence.Clear();
            displaySet1.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet1.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet1.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 2, Label: Tomo - MLO/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.25f, 0, .25f, 1f), 1, "L", "MLO", false);
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - {1} MLO/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet2.FilterOperationsSequence.Clear();
            displaySet2.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet2.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet2.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 3, Label: Tomo - CC/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, 1f), 1, "R", "CC", false);
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - {1} CC/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet3.FilterOperationsSequence.Clear();
            displaySet3.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet3.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet3.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 4, Label: Tomo - CC/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, 1f), 1, "L", "CC", false);
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - {1} CC/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet4.FilterOperationsSequence.Clear();
            displaySet4.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet4.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet4.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }

        /// <summary>
        /// Create 4 up presentation groups based on Laterality - CC on Top - Tomosynthesis only
        /// </summary>
        private DisplaySetPresentationGroupDefinition CreateTomosynthesisPresentationGroup06()
        {
            // Four columns with CC first: R CC, L CC, R MLO, L MLO. Each set is refiltered the
            // same way and the group is disabled.
            DisplaySetPresentationGroupDefinition presentationGroup = new DisplaySetPresentationGroupDefinition()
            {
                Number = 6U,
                Enabled = false
            };

            // ID Number 1, Label: Tomo - CC/R
            DisplaySetDefinition displaySet1 = CreateDisplaySetDefinition(new RectangleF(0, 0, .25f, 1f), 1, "R", "CC", false);
            displaySet1.Number = 1;
            displaySet1.Label = String.Format("{0} - {1} CC/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet1.FilterOperationsSequence.Clear();
            displaySet1.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet1.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet1.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 2, Label: Tomo - CC/L
            DisplaySetDefinition displaySet2 = CreateDisplaySetDefinition(new RectangleF(.25f, 0, .25f, 1f), 1, "L", "CC", false);
            displaySet2.Number = 2;
            displaySet2.Label = String.Format("{0} - {1} CC/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet2.FilterOperationsSequence.Clear();
            displaySet2.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet2.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("CC"))
            {
                displaySet2.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 3, Label: Tomo - MLO/R
            DisplaySetDefinition displaySet3 = CreateDisplaySetDefinition(new RectangleF(0.5f, 0, .25f, 1f), 1, "R", "MLO", false);
            displaySet3.Number = 3;
            displaySet3.Label = String.Format("{0} - {1} MLO/R", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet3.FilterOperationsSequence.Clear();
            displaySet3.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet3.FilterOperationsSequence.Add(CreateLateralityFilterOperation("R"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet3.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            // ID Number 4, Label: Tomo - MLO/L
            DisplaySetDefinition displaySet4 = CreateDisplaySetDefinition(new RectangleF(0.75f, 0, .25f, 1f), 1, "L", "MLO", false);
            displaySet4.Number = 4;
            displaySet4.Label = String.Format("{0} - {1} MLO/L", Strings.CurrentStudy, Strings.MammographyTomosynthesisHangingProtocolName);

            displaySet4.FilterOperationsSequence.Clear();
            displaySet4.FilterOperationsSequence.Add(CreateTomosynthesisFilterOperation());
            displaySet4.FilterOperationsSequence.Add(CreateLateralityFilterOperation("L"));
            foreach (FilterOperation viewPosFilterOperation in CreateViewPositionFilterOperations("MLO"))
            {
                displaySet4.FilterOperationsSequence.Add(viewPosFilterOperation);
            }

            presentationGroup.DisplaySetsSequence.Add(displaySet1);
            presentationGroup.DisplaySetsSequence.Add(displaySet2);
            presentationGroup.DisplaySetsSequence.Add(displaySet3);
            presentationGroup.DisplaySetsSequence.Add(displaySet4);

            return presentationGroup;
        }
        /// <summary>
        /// Builds a MemberOf filter on attribute 0x00080016 whose single value is the tomosynthesis
        /// storage class, so only images of that class pass. Current group 07 uses the same
        /// attribute and value with NotMemberOf to do the opposite.
        /// </summary>
        private FilterOperation CreateTomosynthesisFilterOperation()
        {
            // Filter for Breast Tomosynthesis Image Storage
            SelectorAttribute sa = new SelectorAttribute() { Attribute = 0x00080016, AttributeVR = VR.UI };
            // One value is added, so the filter matches exactly that storage class.
            sa.AddUIValue(WellKnownASNs.BreastTomosynthesisImageStorage);
            // A new FilterOperation is returned on every call, so each display set owns its own
            // instance.
            FilterOperation fo = new FilterOperation() { Operator = FilterByOperator.MemberOf, SelectorAttribute = sa };

            return fo;
        }

        /// <summary>
        /// Builds a MemberOf filter on attribute 0x00209072 for the given side. The side is trimmed
        /// and upper-cased first, so " l " becomes "L". A null argument throws
        /// NullReferenceException at Trim.
        /// </summary>
        private FilterOperation CreateLateralityFilterOperation(string laterality)
        {
            // Filter for laterality 
            SelectorAttribute sa2 = new SelectorAttribute() { Attribute = 0x00209072, AttributeVR = VR.CS };
            // CreateDisplaySetDefinition adds laterality unchanged, but this method normalizes it
            // before matching.
            sa2.AddCSValue(laterality.Trim().ToUpper());
            // SelectorSequencePointer and SelectorSequencePointerItems are parallel lists. Pointer
            // 0x52009229 pairs with item 1 and pointer 0x00209071 pairs with item 1, in that
            // order.
            sa2.SelectorSequencePointer.Add(0x52009229);
            sa2.SelectorSequencePointer.Add(0x00209071);
            // One item number is added per pointer above, so both lists hold two entries.
            sa2.SelectorSequencePointerItems.Add(1);
            sa2.SelectorSequencePointerItems.Add(1);
            // MemberOf keeps images whose value is in the list, here the single side value.
            FilterOperation fo2 = new FilterOperation() { Operator = FilterByOperator.MemberOf, SelectorAttribute = sa2 };
            return fo2;
        }

        /// <summary>
        /// Returns two filters: the view code first and its coding scheme second. The view string
        /// is compared after ToUpper, so "mlo" works too. A null argument throws at ToUpper, and
        /// any value other than CC or MLO leaves the first selector with no code value added.
        /// </summary>
        private IEnumerable<FilterOperation> CreateViewPositionFilterOperations(string viewPosition)
        {
            SelectorAttribute sa1 = null;
            FilterOperation fo1 = null;
            // The list is built locally and returned whole; callers iterate it and append each
            // filter.
            List<FilterOperation> filterOps = new List<FilterOperation>();

            // The first selector matches attribute 0x00080100 as a code string.
            sa1 = new SelectorAttribute() { Attribute = 0x00080100, AttributeVR = VR.CS };
            // Only the two view names handled here add a code value; the literals are passed
            // through unchanged.
            if ("CC".Equals(viewPosition.ToUpper()))
            {
                sa1.AddCSValue("R-10242");
            }
            else if ("MLO".Equals(viewPosition.ToUpper()))
            {
                sa1.AddCSValue("R-10226"); // "Medio-Lateral Oblique"
            }
            // The view code is looked for in item 1 of sequence 0x00540220, and the scheme filter
            // below points into the same item.
            sa1.SelectorSequencePointer.Add(0x00540220);
            sa1.SelectorSequencePointerItems.Add(1);
            // The first filter is appended before sa1 and fo1 are reassigned, so the list keeps
            // it.
            fo1 = new FilterOperation() { Operator = FilterByOperator.MemberOf, SelectorAttribute = sa1 };
            filterOps.Add(fo1);

            // Filter for the coding scheme of the view code
            sa1 = new SelectorAttribute() { Attribute = 0x00080102, AttributeVR = VR.CS };
            // Two designators are added, and MemberOf passes an image whose value matches either
            // one.
            sa1.AddCSValue("SNM3");
            sa1.AddCSValue("SRT");
            // Same pointer and item as the code filter, so both filters read the same sequence
            // item.
            sa1.SelectorSequencePointer.Add(0x00540220);
            sa1.SelectorSequencePointerItems.Add(1);
            fo1 = new FilterOperation() { Operator = FilterByOperator.MemberOf, SelectorAttribute = sa1 };
            filterOps.Add(fo1);

            // Always two filters, code value first, coding scheme second.
            return filterOps;
        }

        #endregion

        #region IHangingProtocolGeneratorService Methods

        /// <summary>
        /// Generates the specified hp name.
        /// </summary>
        public HangingProtocolDefinition Generate(string hpName)
        {
            // hp stays null only on the throwing path, so the RenumberPresentationGroups call
            // below always has an object.
            HangingProtocol hp = null;
            // C# == on strings compares ordinally, so the name must match the resource value
            // exactly, including case and spaces.
            if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyOverviewHangingProtocolName)
            {
                hp = GenerateOverviewHangingProtocol();
            }
            else if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyCurrentHangingProtocolName)
            {
                hp = GenerateCurrentHangingProtocol();
            }
            else if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyCompareHangingProtocolName)
            {
                hp = GenerateCompareHangingProtocol();
            }
            else if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyMaskHangingProtocolName)
            {
                hp = GenerateSystemHangingProtocol();
            }
            else if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName)
            {
                hp = GenerateAllPixelsHangingProtocol();
            }
            else if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyCADMarkersHangingProtocolName)
            {
                hp = GenerateReportHangingProtocol();
            }
            else if (hpName == Meltavex.Applications.PacsViewer.Strings.MammographyTomosynthesisHangingProtocolName)
            {
                hp = GenerateTomosynthesisHangingProtocol();
            }
            else
            {
                // Any unmatched name ends here with ArgumentException, and no protocol is built.
                throw new ArgumentException(String.Format("Invalid value for hpName: {0}", hpName));
            }

            // This runs for every protocol built here, after all groups and, for the overview, the
            // alternates are in place.
            hp.RenumberPresentationGroups();

            return hp;
        }

        /// <summary>
        /// Adds the alternate presentation groups to hanging protocol.
        /// </summary>
        public void AddAlternatePresentationGroupsToHangingProtocol(HangingProtocolDefinition hp)
        {
            // Dispatches on hp.Name. Only the overview name adds groups; every other name, known
            // or not, returns with hp unchanged.
            if (hp.Name == Strings.MammographyOverviewHangingProtocolName)
            {
                // The helper clears the alternate sequence first, so calling this on a protocol
                // that already has alternates does not double them.
                AddAlternatePresentationGroupsToOverviewHangingProtocol(hp);
            }
            else if (hp.Name == Strings.MammographyCurrentHangingProtocolName)
            {

            }
            else if (hp.Name == Strings.MammographyCompareHangingProtocolName)
            {

            }
            else if (hp.Name == Strings.MammographyMaskHangingProtocolName)
            {
                // No alternate presentation groups for this Hanging Protocol
            }
            else if (hp.Name == Strings.MammographyFullSizeHangingProtocolName)
            {
                // No alternate presentation groups for this Hanging Protocol
            }
            else if (hp.Name == Strings.MammographyCADMarkersHangingProtocolName)
            {
                // No alternate presentation groups for this Hanging Protocol
            }
            else if (hp.Name == Strings.MammographyTomosynthesisHangingProtocolName)
            {
                // No alternate presentation groups for this Hanging Protocol
            }
        }

        /// <summary>
        /// Generates the presentation group.
        /// </summary>
        public DisplaySetPresentationGroupDefinition GeneratePresentationGroup(string modality = "")
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Generates the Basic Hannging Protocol Definition.
        /// </summary>
        private HangingProtocol CreateBasicHangingProtocolDefinition(string name, string description, uint numberOfPriors)
        {
            // Builds the skeleton every protocol shares: name, description, prior count, one MG
            // study type and one image set definition with time-based sets numbered 1, 2, then 3
            // onward.
            HangingProtocol hp = new HangingProtocol()
            {
                Name = name,
                Description = description,
                NumberOfPriorsReferenced = numberOfPriors
            };

            // "MG" is the only study type added, so every protocol from this class targets that
            // modality alone.
            StudyTypeDefinition studyType = new StudyTypeDefinition()
            {
                Modality = "MG"
            };

            hp.DefinitionSequence.Add(studyType);

            TimeBasedImageSetDefinition timeBasedDef = null;

            // The time-based sets are collected here first and copied into one ImageSetDefinition
            // at the end.
            IList<TimeBasedImageSetDefinition> timeBasedDefList = new List<TimeBasedImageSetDefinition>();

            // Image set 1 is always present and is the current study, chosen by RelativeTime (0,
            // 0).
            timeBasedDef = new TimeBasedImageSetDefinition()
            {
                ImageSetNumber = 1,
                ImageSetLabel = Strings.CurrentStudy,
                SelectorCategory = ImageSetSelectorCategory.RelativeTime,
                RelativeTime = new ObjectPair<int, int>(0, 0)
            };

            timeBasedDefList.Add(timeBasedDef);

            // Set 2 is added only when priors are requested. Its AbstractPrior range runs from 1
            // to numberOfPriors, so three priors give (1, 3) and a label such as "Prior 1 thru 3".
            if (numberOfPriors > 0)
            {
                // add image set that has Prior 1 thru ?
                timeBasedDef = new TimeBasedImageSetDefinition()
                {
                    ImageSetNumber = 2,
                    ImageSetLabel = String.Format("{0} 1 thru {1}", Strings.PriorStudy, numberOfPriors),
                    SelectorCategory = ImageSetSelectorCategory.AbstractPrior,
                    AbstractPriorValue = new ObjectPair<int, int>(1, ((int)numberOfPriors))
                };
                timeBasedDefList.Add(timeBasedDef);
            }

            // Add Prior1, Prior2, Prior3 etc.
            // Start at image set number 3!
            for (int i = 0; i < numberOfPriors; i++)
            {
                // One set per prior is added at number 3 + i. For three priors this gives sets 3,
                // 4 and 5 with AbstractPriorValue (1,1), (2,2) and (3,3) and labels ending "#01",
                // "#02" and "#03". With zero priors the loop does not run and set 1 alone remains.
                uint priorValue = (uint)(i + 1);

                // Because set 2 covers all priors together, the single-prior sets start at 3.
                // Group factories that want one prior alone must name 3, 4 or 5.
                timeBasedDef = new TimeBasedImageSetDefinition()
                {
                    ImageSetNumber = (uint)(3 + i),
                    ImageSetLabel = String.Format("{0} #0{1}", Strings.PriorStudy, priorValue),
                    SelectorCategory = ImageSetSelectorCategory.AbstractPrior,
                    AbstractPriorValue = new ObjectPair<int, int>((int)priorValue, (int)priorValue)
                };

                timeBasedDefList.Add(timeBasedDef);
            }

            // Populate with all the definitions that have been built
            ImageSetDefinition imageSetDef = new ImageSetDefinition();
            // All sets go into a single ImageSetDefinition in the order 1, 2, 3 and up, and that
            // one definition is added to the protocol.
            foreach (TimeBasedImageSetDefinition retVal in timeBasedDefList)
            {
                imageSetDef.TimeBasedImageSetsSequence.Add(retVal);
            }

            // Add to hanging protocol definition
            hp.ImageSetsSequence.Add(imageSetDef);

            return hp;
        }

        /// <summary>
        /// Creates the presentation group display set.
        /// </summary>
        private DisplaySetDefinition CreateDisplaySetDefinition(RectangleF spatialPosition, uint imageSetNumber = 1, string laterality = "", string viewPosition = "", bool applyToSingleFileOnly = true)
        {
            // Every display set gets exactly one image box, numbered 1 and tiled 1×1 at
            // spatialPosition. The position is a RectangleF of x, y, width and height, in
            // fractions where each group's boxes together cover 0 to 1.
            ImageBoxDefinition imageBoxDefinition = new ImageBoxDefinition()
            {
                Number = 1,
                LayoutType = ImageBoxLayoutType.Tiled,
                TileDimensions = new System.Drawing.Size(1, 1),
                SpatialPosition = spatialPosition
            };

            // Both justifications start centered; horizontal is replaced below whenever a
            // laterality is given. ApplyOperationsToSingleFileOnly takes the caller's flag, which
            // is true by default and false only from the tomosynthesis factories.
            DisplaySetDefinition displaySetDef = new DisplaySetDefinition()
            {
                AllowNonFilteredContent = false,
                ImageSetNumber = imageSetNumber,
                ShowGraphicAnnotations = true,
                ShowPatientDemographics = true,
                DisplaySetHorizontaJustification = DisplaySetJustification.Center,
                DisplaySetVerticalJustification = DisplaySetJustification.Center,
                ApplyOperationsToSingleFileOnly = applyToSingleFileOnly
            };

            // Adding the box here is why the AllPixels loops find exactly one box per display set.
            displaySetDef.ImageBoxesSequence.Add(imageBoxDefinition);

            // Anterior marks "not set" for both directions. The orientation is written only when
            // both have moved off it.
            AnatomicDirection patOrientHoriz = AnatomicDirection.Anterior;
            AnatomicDirection patOrientVert = AnatomicDirection.Anterior;

            // Filter for Digital Mammography Image Storage (For Processing)
            FilterOperation filterOp = new FilterOperation();
            // Every display set starts with this NotMemberOf filter, so images of the processing
            // storage class on attribute 0x00080016 never appear unless a caller clears the list,
            // as the tomosynthesis factories do.
            filterOp.Operator = FilterByOperator.NotMemberOf;
            filterOp.SelectorAttribute.Attribute = 0x00080016;
            filterOp.SelectorAttribute.AttributeVR = VR.UI;
            // WellKnownASNs supplies the single excluded class value.
            filterOp.SelectorAttribute.AddUIValue(WellKnownASNs.DigitalMammographyXRayImageStorageProcessing);

            // The exclusion filter is always first in the list, ahead of the optional laterality
            // and view filters.
            displaySetDef.FilterOperationsSequence.Add(filterOp);

            // only add these if laterality and view position is set
            if (!String.IsNullOrWhiteSpace(laterality))
            {
                // Filter for laterality
                filterOp = new FilterOperation();
                // Laterality filter on attribute 0x00200062, added only for a non-blank side.
                filterOp.Operator = FilterByOperator.MemberOf;
                filterOp.SelectorAttribute.Attribute = 0x00200062;
                filterOp.SelectorAttribute.AttributeVR = VR.CS;
                // The side is added unchanged here, without the trimming and upper-casing that
                // CreateLateralityFilterOperation applies.
                filterOp.SelectorAttribute.AddCSValue(laterality);

                displaySetDef.FilterOperationsSequence.Add(filterOp);

                // Add Display Set Horizontal Justification to set
                if (laterality == "R")
                {
                    // Only the exact string "R" maps to Right direction and right justification.
                    patOrientHoriz = AnatomicDirection.Right;

                    displaySetDef.DisplaySetHorizontaJustification = DisplaySetJustification.Right;
                }
                else
                {
                    // Any other non-blank side, not only "L", maps to Left direction and left
                    // justification.
                    patOrientHoriz = AnatomicDirection.Left;

                    displaySetDef.DisplaySetHorizontaJustification = DisplaySetJustification.Left;
                }
            }

            // only add these if laterality and view position is set
            if (!String.IsNullOrWhiteSpace(viewPosition))
            {
                // Filter for View Position by Value
                filterOp = new FilterOperation();
                // View filter on attribute 0x00185101, added only for a non-blank view.
                filterOp.Operator = FilterByOperator.MemberOf;
                filterOp.SelectorAttribute.Attribute = 0x00185101;
                filterOp.SelectorAttribute.AttributeVR = VR.CS;
                // The view string is added as given, for example "MLO" or "CC".
                filterOp.SelectorAttribute.AddCSValue(viewPosition);

                displaySetDef.FilterOperationsSequence.Add(filterOp);

                // Set the vertical patient orientation
                if (viewPosition == "CC")
                {
                    // CC orientation depends on the side chosen above: Right gives Foot and
                    // anything else gives Head. A blank side leaves the horizontal at Anterior,
                    // which gives Head as well.
                    patOrientVert = patOrientHoriz == AnatomicDirection.Right ? AnatomicDirection.Foot : AnatomicDirection.Head;
                }
                else
                {
                    // Any non-blank view other than exactly "CC", such as "MLO", gets Posterior.
                    patOrientVert = AnatomicDirection.Posterior;
                }
            }

            // Worked cases: ("R", "CC") gives Right and Foot; ("L", "MLO") gives Left and
            // Posterior. ("R", "") and ("", "") keep at least one direction at Anterior and set no
            // orientation, which is why Current group 07 assigns one itself.
            if (patOrientHoriz != AnatomicDirection.Anterior && patOrientVert != AnatomicDirection.Anterior)
            {
                displaySetDef.DisplaySetPatientOrientation = new DisplaySetPatientOrientation(patOrientHoriz, patOrientVert);
            }

            // The returned set still needs Number and Label from the caller, and the caller may
            // append sorts or replace the filters.
            return displaySetDef;
        }
        #endregion
    }
}
