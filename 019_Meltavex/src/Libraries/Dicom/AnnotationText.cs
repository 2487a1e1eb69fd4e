/*
 * A text note tied to one anchor point. It is valid only when the base anchor is valid and the
 * text is non-empty, and saving stores just that text at the anchor, with no path.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
// ReSharper disable InconsistentNaming

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationText")]
    public class AnnotationText : AnnotationAnchor, IAnnotationText
    {
        #region Private Fields
        private string mText;
        #endregion

        #region Public Properties
        [XmlElement("text")]
        public string Text
        {
            set{ mText = value;}
            get{ return mText;}
        }

        [XmlElement("textValid")]
        public bool TextValid
        {
            // The setter ignores its value and the getter always derives the flag from the text,
            // so a deserialized value has no effect.
            set{}
            get { return !string.IsNullOrEmpty(mText);}
        }

        #endregion
        
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                annotationStore.StoreText(new SimpleText() { Text = Text, AnchorPoint = Anchor, LinkAnchorPointAndText = false });
            }
        }

        #region Overrides

        public override bool IsValid()
        {
            return base.IsValid() && TextValid;
        }

        public override string GetText()
        {
            return Text;
        }

        /// <summary>
        /// Empty override, so this hook draws nothing for the anchor point.
        /// </summary>
        protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point)
        {
        }
		
		protected override Annotation CreateClone()
		{
            // The clone receives the text directly through its field.
            return new AnnotationText() { mText = mText };
        }

        #endregion

    }
}
