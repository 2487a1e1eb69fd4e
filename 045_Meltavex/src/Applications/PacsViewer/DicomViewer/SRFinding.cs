/*
 * Abstract base for drawable structured-report finding nodes: it holds a coded concept, a list of
 * child findings, and a FindingType derived from the code. Setting CodeSequence copies the four
 * code fields and reclassifies the finding. Subclasses supply MatchingUIDs and Draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IGraphicsRenderer = Meltavex.Pacs.ViewerDicomImaging.IGraphicsRenderer;

    /// <summary>
    /// Base class for SRFinding items.
    /// </summary>
    internal abstract class SRFinding : IDrawableSRElement
    {
        public SRFinding(string codeMeaning)
        {
            // Only the meaning is stored; the code fields stay unset, so FindingType remains
            // Unknown.
            CodeMeaning = codeMeaning;
            FindingType = FindingType.Unknown;
        }

        public SRFinding()
        {
            FindingType = FindingType.Unknown;
        }

        /// <summary>
        /// The list is created once and Findings returns it by reference, so callers add children
        /// to it directly.
        /// </summary>
        private List<SRFinding> _findings = new List<SRFinding>();

        /// <summary>
        /// Write-only: a null value throws ArgumentNullException, and a non-null value replaces all
        /// four code fields and recomputes FindingType.
        /// </summary>
        public Common.DicomData.Iod.CodeSequenceMacroIOD CodeSequence
        {
            set
            {

                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                CodeMeaning = value.CodeMeaning;
                CodeValue = value.CodeValue;
                CodingSchemeDesignator = value.CodingSchemeDesignator;
                CodingSchemeVersion = value.CodingSchemeVersion;

                UpdateFindingType();
            }
        }

        public string CodeMeaning { get; private set; }

        /// <summary>
        /// These code fields are private and used only for classification.
        /// </summary>
        private string CodeValue { get; set; }

        private string CodingSchemeDesignator { get; set; }

        private string CodingSchemeVersion { get; set; }

        public List<SRFinding> Findings
        {
            get { return _findings; }
        }

        public FindingType FindingType { get; private set; }

        /// <summary>
        /// Update the finding type based off the CodeValue, CodingSchemeDesignator, and CodingSchemeVersion
        /// </summary>
        private void UpdateFindingType()
        {
            // Matches exact, case-sensitive strings and the first matching pair wins; only one
            // entry also checks CodingSchemeVersion. When no pair matches, FindingType keeps its
            // previous value: Unknown at first, or whatever an earlier CodeSequence set.
            if (CodeValue == "F-01775" && CodingSchemeDesignator == "SRT") FindingType = FindingType.CalcCluster;
            else if (CodeValue == "F-01776" && CodingSchemeDesignator == "SRT") FindingType = FindingType.IndividualCalc;
            else if (CodeValue == "F-01796" && CodingSchemeDesignator == "SRT") FindingType = FindingType.BreastDensity;
            else if (CodeValue == "F-01795" && CodingSchemeDesignator == "SRT") FindingType = FindingType.ArchitecturalDistortion;
            else if (CodeValue == "F-01797" && CodingSchemeDesignator == "SRT") FindingType = FindingType.TubularDensity;
            else if (CodeValue == "T-C4351" && CodingSchemeDesignator == "SRT") FindingType = FindingType.IntraMammaryLymphNode;
            else if (CodeValue == "F-01798" && CodingSchemeDesignator == "SRT") FindingType = FindingType.TrabecularThickening;
            else if (CodeValue == "F-01710" && CodingSchemeDesignator == "SRT") FindingType = FindingType.BreastComposition;
            else if (CodeValue == "F-01799" && CodingSchemeDesignator == "SRT") FindingType = FindingType.SkinRetraction;
            else if (CodeValue == "F-0179A" && CodingSchemeDesignator == "SRT") FindingType = FindingType.SkinThickening;
            else if (CodeValue == "I.E.6" && CodingSchemeDesignator == "BI" && CodingSchemeVersion == "3.0") FindingType = FindingType.AxillaryAdenopathy;
            else if (CodeValue == "D0-00050" && CodingSchemeDesignator == "SRT") FindingType = FindingType.SkinLesion;
            else if (CodeValue == "M-36300" && CodingSchemeDesignator == "SRT") FindingType = FindingType.Edema;
            else if (CodeValue == "T-C4710" && CodingSchemeDesignator == "SRT") FindingType = FindingType.AxillaryLymphNode;
            else if (CodeValue == "T-04100" && CodingSchemeDesignator == "SRT") FindingType = FindingType.Nipple;
            else if (CodeValue == "F-01791" && CodingSchemeDesignator == "SRT") FindingType = FindingType.BreastMass;
            else if (CodeValue == "F-01792" && CodingSchemeDesignator == "SRT") FindingType = FindingType.FocalAsymetricBreastTissue;
            else if (CodeValue == "F-01793" && CodingSchemeDesignator == "SRT") FindingType = FindingType.AsymmetricBreastTissue;
            else if (CodeValue == "111099" && CodingSchemeDesignator == "DCM") FindingType = FindingType.SelectedRegion;
            else if (CodeValue == "111100" && CodingSchemeDesignator == "DCM") FindingType = FindingType.BreastGeometry;
            else if (CodeValue == "111101" && CodingSchemeDesignator == "DCM") FindingType = FindingType.ImageQuality;
            else if (CodeValue == "111102" && CodingSchemeDesignator == "DCM") FindingType = FindingType.NonLesion;
            else if (CodeValue == "111111" && CodingSchemeDesignator == "DCM") FindingType = FindingType.CoopersLigamentChanges;
            else if (CodeValue == "111112" && CodingSchemeDesignator == "DCM") FindingType = FindingType.MassInSkin;
            else if (CodeValue == "111113" && CodingSchemeDesignator == "DCM") FindingType = FindingType.MassOnSkin;
            else if (CodeValue == "111459" && CodingSchemeDesignator == "DCM") FindingType = FindingType.MassWithCalcs;
        }

        /// <summary>
        /// Subclasses decide which image UIDs the finding applies to and how it is drawn onto a
        /// given image.
        /// </summary>
        public abstract List<string> MatchingUIDs { get; }

        public abstract void Draw(IGraphicsRenderer g, Rectangle destRect, Rectangle imageRect, string uid, FindingPartType partToDisplay, int size);
    }
}
