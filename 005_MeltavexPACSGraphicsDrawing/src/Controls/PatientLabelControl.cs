/*
 * Manages text overlays on a drawing container: four corner labels built in the constructor, plus
 * an optional top-centre warning label. Each label starts hidden with an empty region and becomes
 * a child control of the container. When drawn, it asks the container to refresh view-specific
 * labels. The Update*Info methods turn a sequence of LabelBase items into multi-line text, take
 * colour and font from the first item on the first update, and place the label by that item's
 * alignment. Right-anchored labels get leading padding so their lines end roughly flush right.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class PatientLabelControl : IDrawable
    {
        /// <summary>
        /// Builds the labels at once, so the container must already have a Viewport size and must
        /// be a DrawingContainerBase for the Controls cast.
        /// </summary>
        public PatientLabelControl(IGraphicsProvider graphicsProvider, IDrawingContainer container)
        {
            _container = container;
            _graphicsProvider = graphicsProvider;
            AddAllLabels(_container);
        }

        #region COMPONENT CREATION

        /// <summary>
        /// Start positions set the preferred width or height against the viewport edge; a 512-wide
        /// viewport with a 40-pixel preferred width puts the study label at x = 472. The four
        /// TextAlign values are distinct, which keeps the _labelsInit keys unique, and a second
        /// call on the same instance throws from Dictionary.Add.
        /// </summary>
        public void AddAllLabels(IDrawingContainer container)
        {
            _demographicsLabel = CreateNewLabel2D(_graphicsProvider);
            _demographicsLabel.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            _demographicsLabel.Location = new Point(0, 0);
            _demographicsLabel.TextAlign = ContentAlignment.TopLeft;
            // A zero-size Region clips the control's own window to nothing, so as an ordinary
            // control it paints no area and receives no mouse input.
            _demographicsLabel.Region = new Region(new Rectangle(0, 0, 0, 0));

            _studyLabel = CreateNewLabel2D(_graphicsProvider);
            _studyLabel.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            _studyLabel.Location = new Point(container.Viewport.Width - _studyLabel.PreferredWidth, 0);
            _studyLabel.TextAlign = ContentAlignment.TopRight;
            _studyLabel.RightToLeft = RightToLeft.Yes;
            _studyLabel.Region = new Region(new Rectangle(0, 0, 0, 0));


            _thicknessLabel = CreateNewLabel2D(_graphicsProvider);
            _thicknessLabel.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            _thicknessLabel.Location = new Point(0, container.Viewport.Height - _thicknessLabel.PreferredHeight);
            _thicknessLabel.TextAlign = ContentAlignment.BottomLeft;
            _thicknessLabel.Region = new Region(new Rectangle(0, 0, 0, 0));

            _volumeLabel = CreateNewLabel2D(_graphicsProvider);
            _volumeLabel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            _volumeLabel.Location = new Point(container.Viewport.Width - _volumeLabel.PreferredWidth,
                                              container.Viewport.Height - _volumeLabel.PreferredHeight);
            _volumeLabel.TextAlign = ContentAlignment.BottomRight;
            _volumeLabel.RightToLeft = RightToLeft.Yes;
            _volumeLabel.Region = new Region(new Rectangle(0, 0, 0, 0));

            _allLabels = new List<Label2D>() { _demographicsLabel, _studyLabel,
            _thicknessLabel, _volumeLabel };

            _labelsInit.Add(_demographicsLabel.TextAlign, false);
            _labelsInit.Add(_studyLabel.TextAlign, false);
            _labelsInit.Add(_thicknessLabel.TextAlign, false);
            _labelsInit.Add(_volumeLabel.TextAlign, false);

            (container as DrawingContainerBase).Controls.Add(_demographicsLabel);
            (container as DrawingContainerBase).Controls.Add(_studyLabel);
            (container as DrawingContainerBase).Controls.Add(_thicknessLabel);
            (container as DrawingContainerBase).Controls.Add(_volumeLabel);
        }

        /// <summary>
        /// Must run after AddAllLabels, which creates _allLabels, and only once, since the
        /// TopCenter key can be added to _labelsInit just one time.
        /// </summary>
        public void AddWarningLabels(IDrawingContainer container)
        {
            _warningLabel = CreateNewLabel2D(_graphicsProvider);
            _warningLabel.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            _warningLabel.Location = new Point(0, 0);
            _warningLabel.TextAlign = ContentAlignment.TopCenter;
            _warningLabel.Region = new Region(new Rectangle(0, 0, 0, 0));

            _labelsInit.Add(_warningLabel.TextAlign, false);

            (container as DrawingContainerBase).Controls.Add(_warningLabel);
            _allLabels.Add(_warningLabel);
        }

        /// <summary>
        /// New labels are hidden with empty text and sized to their preferred size plus 5 pixels
        /// each way; UpdateLabelText later resizes them.
        /// </summary>
        private Label2D CreateNewLabel2D(IGraphicsProvider graphicsProvider)
        {
            var label = new Label2D(graphicsProvider);
            label.DrawType = DrawType.Demographic;
            label.Font = new Font(FontFamily.GenericSansSerif, 12);
            label.Text = "";
            label.Size = new Size(label.PreferredSize.Width + 5, label.PreferredHeight + 5);
            label.Visible = false;
            return label;
        }

        /// <summary>
        /// Flips each label on its own, so a label that was never updated and is still hidden
        /// becomes visible, and labels in different states stay different.
        /// </summary>
        public void ToggleLabelVisibility()
        {
            foreach (var label in _allLabels)
            {
                label.Visible = !label.Visible;
            }
        }
        #endregion

        #region UPDATE
        internal void UpdateDemographicsInfo(IDrawingContainer container, IEnumerable<LabelBase> newLabels)
        {
            // The warning label shares the top-left origin, so the demographics block moves down
            // by the warning label's preferred height to avoid overlap.
            if ( _warningLabel != null )
            {
                _demographicsLabel.Location = new Point(0, _warningLabel.PreferredHeight);
            }
            UpdateLabelText(_demographicsLabel, container, newLabels);
        }

        internal void UpdateStudyInfo(IDrawingContainer container, IEnumerable<LabelBase> newLabels)
        {
            UpdateLabelText(_studyLabel, container, newLabels);
        }

        internal void UpdateThicknessInfo(IDrawingContainer container, IEnumerable<LabelBase> newLabels)
        {
            UpdateLabelText(_thicknessLabel, container, newLabels);
        }

        internal void UpdateVolumeInfo(IDrawingContainer container, IEnumerable<LabelBase> newLabels)
        {
            UpdateLabelText(_volumeLabel, container, newLabels);
        }

        internal void UpdateWarningInfo(IDrawingContainer container, IEnumerable<LabelBase> newLabels)
        {
            // Valid only after AddWarningLabels has set _warningLabel.
            UpdateLabelText(_warningLabel, container, newLabels);
        }
        #endregion

        #region RENDERING HELPER FUNCTIONS

        // Update (a given) label's text, based on the labels passed by the view
        private void UpdateLabelText(Label2D label2D, IDrawingContainer container, IEnumerable<LabelBase> newLabels)
        {
            // The stored container is checked, not the one passed in. A non-null sequence must
            // hold at least one item, since labels[0] is read below.
            if (!IsVisibleInContainer())
                return;
            if (newLabels == null)
                return;

            // Generate all strings
            var textList = new List<string>();
            // Items are joined with single spaces until one with NewLine closes the line, and the
            // last item closes any open line. Example: A, then B with NewLine, then C gives "A B"
            // and "C". A final item with NewLine closes its line once, with no empty line after
            // it.
            string curString = "";
            var labels = new List<LabelBase>();
            labels.AddRange(newLabels);
            
            for (int x = 0; x < labels.Count; x++)
            {
                curString += labels[x].GetText(container);
                
                if (labels[x].NewLine)
                {
                    textList.Add(curString);
                    curString = "";
                }
                else if (x == labels.Count - 1)
                {
                    textList.Add(curString);
                }
                else
                {
                    curString += " ";
                }    
            }

            
            // Grab the label's properties from the first drawlabel, if not done already
            if (!_labelsInit[label2D.TextAlign])
            {
                // The key is the label's TextAlign, unique per label. The first update shows the
                // label and fixes its colour and font from the first item; later updates keep
                // them.
                _labelsInit[label2D.TextAlign] = true;
                label2D.Visible = true;
                label2D.ForeColor = labels[0].Color;
                label2D.Font = new Font(labels[0].FontFamily, labels[0].FontSize);
            }

            AppendTextToLabel(label2D, textList);

            // Placement follows the first item's Alignment, not the label's TextAlign. TopLeft and
            // TopCenter are not listed, so they keep their location, such as the demographics
            // offset. Example: a 512x512 viewport with a 100x30 preferred size and BottomRight
            // gives (412, 482).
            switch (labels[0].Alignment)
            {
                case ContentAlignment.TopRight:
                    label2D.Location = new Point(container.Viewport.Width - label2D.PreferredWidth, 0);
                    break;
                case ContentAlignment.BottomLeft:
                    label2D.Location = new Point(0, container.Viewport.Height - label2D.PreferredHeight);
                    break;
                case ContentAlignment.BottomRight:
                    label2D.Location = new Point(container.Viewport.Width - label2D.PreferredWidth,
                                              container.Viewport.Height - label2D.PreferredHeight);
                    break;
            }
            label2D.Size = label2D.PreferredSize;
        }

        private void AppendTextToLabel(Label2D label2D, List<string> stringList)
        {
            float[] labelWidths;
            float maxWidth = 0;
            MeasureLabelWidths(stringList, label2D.Font, out labelWidths, out maxWidth);
            float spaceWidth = Label2D.MeasureDisplayStringWidth(".", label2D.Font, StringFormat.GenericTypographic);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < stringList.Count; i++)
            {
                if ((label2D.Anchor & AnchorStyles.Right) != 0 &&
                     maxWidth > 0 &&
                     maxWidth > labelWidths[i])
                {
                    float whitespaceCount = (maxWidth - labelWidths[i]) / spaceWidth;

                    // Always add a count to compensate for the 
                    // resolution of the image
                    whitespaceCount = (int)(whitespaceCount + 1.0f);

                    whitespaceCount =
                        (whitespaceCount < whitespace.Length)
                            ? whitespaceCount
                            : whitespace.Length;

                    sb.Append(whitespace.Substring(0, (int)whitespaceCount));
                }

                // Every line but the last ends with a line break, so no trailing blank line is
                // added.
                if (i != stringList.Count - 1)
                {
                    sb.AppendLine(stringList[i]);
                }
                else
                {
                    sb.Append(stringList[i]);
                }
            }

            label2D.Text = sb.ToString();
        }

        /// <summary>
        /// Widths come back in line order with the largest as maxWidth; an empty list leaves
        /// maxWidth at 0, which turns off padding.
        /// </summary>
        private void MeasureLabelWidths(List<string> labelStrings,
                                             Font font,
                                             out float[] labelWidths,
                                             out float maxWidth)
        {
            StringFormat sf = new StringFormat();
            labelWidths = new float[labelStrings.Count];
            maxWidth = 0;
            for (int i = 0; i < labelWidths.Length; i++)
            {
                labelWidths[i] = Label2D.MeasureDisplayStringWidth(labelStrings[i], font, sf);
                if (maxWidth < labelWidths[i])
                {
                    maxWidth = labelWidths[i];
                }
            }
        }

        private bool IsVisibleInContainer()
        {
            return !(_container is FusionContainer3D);
        }

        #endregion

        #region IDRAWABLE
        /// <summary>
        /// Draws nothing itself: it hands control to the container's UpdateViewSpecificLabels, and
        /// does nothing when the container is not a DrawingContainerBase.
        /// </summary>
        public void OnDraw(ImageDrawingArgs e)
        {
            // Give the container a chance to give the view a chance to update the labels
            DrawingContainerBase container = e.Container as DrawingContainerBase;
            if (container != null)
            {
                container.UpdateViewSpecificLabels();
            }
        }

        public DrawType DrawType
        {
            get { return DrawType.Demographic; }
        }
        #endregion

        #region MEMBERS

        // Composition
        private IGraphicsProvider _graphicsProvider;
        private IDrawingContainer _container;

        // Labels
        private Label2D _demographicsLabel;
        private Label2D _studyLabel;
        private Label2D _thicknessLabel;
        private Label2D _volumeLabel;
        private Label2D _warningLabel;

        private List<Label2D> _allLabels;

        // Virtual label init bools
        private Dictionary<ContentAlignment, bool> _labelsInit = new Dictionary<ContentAlignment, bool>();


        /// <summary>
        /// Source of the padding spaces; its length of 255 caps the spaces added per line.
        /// </summary>
        private string whitespace = new string(' ', 255);
        #endregion
    }
}
