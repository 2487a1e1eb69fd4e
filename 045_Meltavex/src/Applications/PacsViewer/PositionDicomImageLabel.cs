/*
 * Shows the patient image position as three magnitudes with one decimal, each followed by a side
 * word picked from its sign.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using System;
using Meltavex.Applications.PacsViewer.DicomViewer;
using System.Collections.Generic;

namespace Meltavex.Applications.PacsViewer
{
    public class PositionDicomImageLabel : DicomImageLabel
    {
        public PositionDicomImageLabel(string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(DicomDataset.Tag.IMAGE_POSITION_PATIENT, DicomLabelLevel.SERIES, label, newLine, labelProperties)
        {
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
            List<float> position = null;
            imageView.DicomImage.GetFloatList((ImageDicomFileDocumentViewModel.Tag)DicomDataset.Tag.IMAGE_POSITION_PATIENT, ref position);
            
            // Fewer than three values, or none, leaves the label empty.
            if (position == null || position.Count < 3)
            {
                text = "";
                return;
            }
            
            // Positive x, y, z give Lt, Post, Sup and negative give Rt, Ant, Inf; zero gives no
            // word. For example, [-12.34, 5, 0] gives 12.3 Rt, 5.0 Post, 0.0.
            text = String.Format(Strings.DicomImageLabel0001,
                    Math.Abs((float)position[0]).ToString("F1"),
                    ((float)position[0]) > 0 ? "Lt" : ((float)position[0]) < 0 ? "Rt" : "",
                    Math.Abs((float)position[1]).ToString("F1"),
                    ((float)position[1]) > 0 ? "Post" : ((float)position[1]) < 0 ? "Ant" : "",
                    Math.Abs((float)position[2]).ToString("F1"),
                    ((float)position[2]) > 0 ? "Sup" : ((float)position[2]) < 0 ? "Inf" : "");
        }
    }
}
