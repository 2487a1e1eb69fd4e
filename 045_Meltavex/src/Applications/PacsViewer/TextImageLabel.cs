/*
 * Holds a settable string as the text of an image label drawn at MEDIUM size.
 */
using System;

using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer
{
    public class TextImageLabel : ImageLabel
    {
        private string text;

        /// <summary>
        /// A null labelProperties makes the base constructor look up the preferences for labelType.
        /// </summary>
        public TextImageLabel(String text, bool newLine, ImageLabel.LabelType labelType, LabelPreferences.DicomLabelProperties labelProperties = null)
            : base(labelType, ImageLabel.LabelFontSize.MEDIUM, newLine, labelProperties)
        {
            this.text = text;
        }

        public override string Text
        {
            set
            {
                this.text = value;
            }
            get
            {
                return this.text;
            }
        }
    }
}
