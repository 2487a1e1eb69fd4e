/*
 * Lets the user edit a ThickLineModel's thickness, drop-shadow, line type and cap settings in a
 * modeless form, and writes them back only when Update is pressed. The constructor copies the
 * model into private fields and text boxes, then fills the three combo boxes and selects the
 * model's current values. Combo-box handlers and the transparency trackbar/text-box pair keep the
 * fields current as the user edits. update_button_Click parses every text box and copies all
 * fields onto the model, so nothing reaches the model before that click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public partial class ThickLineEditorDialog : Form
    {
        /// <summary>
        /// These defaults last only until the constructor's call to inputValues overwrites them
        /// from the model.
        /// </summary>
        private float _lineThickness = 4.0f;
        private float _dropShadowThickness = 4.0f;
        private float _dropShadowHorizOffset = 1.0f;
        private float _dropShadowVertOffset = 1.0f;
        private int _dropShadowTransparency = 255;
        private DrawingType _lineType = DrawingType.LineStrip;
        private ThickLineCaps _endCap;
        private ThickLineCaps _midCap;
        /// <summary>
        /// The model being edited. It is read by setupComboBoxes and written only by
        /// update_button_Click.
        /// </summary>
        ThickLineModel ThickLine;

        public float LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value; }
        }
        public float DropShadowThickness
        {
            get { return _dropShadowThickness; }
            set { _dropShadowThickness = value; }
        }
        public float DropShadowHorizOffset
        {
            get { return _dropShadowHorizOffset; }
            set { _dropShadowHorizOffset = value; }
        }
        public float DropShadowVertOffset
        {
            get { return _dropShadowVertOffset; }
            set { _dropShadowVertOffset = value; }
        }
        public int DropShadowTransparency
        {
            get { return _dropShadowTransparency; }
            set { _dropShadowTransparency = value; }
        }
        public DrawingType LineType
        {
            get { return _lineType; }
            set { _lineType = value; }
        }
        public ThickLineCaps EndCap
        {
            get { return _endCap; }
            set { _endCap = value; }
        }
        public ThickLineCaps MidCap
        {
            get { return _midCap; }
            set { _midCap = value; }
        }

        /// <summary>
        /// The order matters: InitializeComponent must create the controls before inputValues
        /// writes their text, and ThickLine must be assigned before setupComboBoxes reads it.
        /// </summary>
        public ThickLineEditorDialog(ThickLineModel line)
        {
            InitializeComponent();
            inputValues(line);

            ThickLine = line;
            setupComboBoxes();
        }

        /// <summary>
        /// Each handler is attached before its SelectedIndex is set, so the initial selection also
        /// runs it and re-derives _lineType, _endCap and _midCap from the model.
        /// </summary>
        private void setupComboBoxes()
        {
            lineType_comboBox.Items.AddRange(new object[] { "Strip", "List" });
            lineType_comboBox.SelectedIndexChanged += (sender, args) =>
            {
                switch ((sender as ComboBox).SelectedIndex)
                {
                    case 0:
                        _lineType = DrawingType.LineStrip;
                        break;
                    case 1:
                        _lineType = DrawingType.LineStrip;
                        break;
                }
            };

            endCap_comboBox.Items.AddRange(new object[] { "None", "Polygon", "Point" });
            endCap_comboBox.SelectedIndexChanged += (sender, args) =>
            {
                switch ((sender as ComboBox).SelectedIndex)
                {
                    case 0:
                        _endCap = ThickLineCaps.None;       
                        break;
                    case 1:
                        _endCap = ThickLineCaps.Polygon;
                        break;
                    case 2:
                        _endCap = ThickLineCaps.Point;
                        break;
                    default:
                        _endCap = ThickLineCaps.None;
                        break;
                }
            };

            midCap_comboBox.Items.AddRange(new object[] { "None", "Polygon", "Point" });
            midCap_comboBox.SelectedIndexChanged += (sender, args) =>
            {
                switch ((sender as ComboBox).SelectedIndex)
                {
                    case 0:
                        _midCap = ThickLineCaps.None;
                        break;
                    case 1:
                        _midCap = ThickLineCaps.Polygon;
                        break;
                    case 2:
                        _midCap = ThickLineCaps.Point;
                        break;
                    default:
                        _midCap = ThickLineCaps.None;
                        break;
                }
            };

            if (ThickLine.LineType == DrawingType.LineStrip)
            {
                lineType_comboBox.SelectedIndex = 0;
            }
            else
            {
                lineType_comboBox.SelectedIndex = 1;
            }
            // The selected index is the enum's integer value, so the item order must follow
            // ThickLineCaps' numeric values for a selection to round-trip through the handler
            // above.
            endCap_comboBox.SelectedIndex = (int)ThickLine.EndCap;
            midCap_comboBox.SelectedIndex = (int)ThickLine.MidCap;
        }

        /// <summary>
        /// Copies the model into the fields and the five text boxes; the combo boxes are set later,
        /// in setupComboBoxes.
        /// </summary>
        private void inputValues(ThickLineModel line)
        {
            _lineThickness = line.Thickness;
            _dropShadowThickness = line.DropShadowThickness;
            _dropShadowHorizOffset = line.DropShadowHorizOffset;
            _dropShadowVertOffset = line.DropShadowVertOffset;
            _dropShadowTransparency = line.DropShadowTransparency;
            _lineType = line.LineType;
            _endCap = line.EndCap;
            _midCap = line.MidCap;

            thickness_textBox.Text = _lineThickness.ToString();
            dropShadowThickness_textBox.Text = _dropShadowThickness.ToString();
            dropShadowHorizOffset_textBox.Text = _dropShadowHorizOffset.ToString();
            dropShadowVertOffset_textBox.Text = _dropShadowVertOffset.ToString();
            // Setting this text fires transparency_textBox_TextChanged, which moves the trackbar
            // to the model's value clamped to 0–255.
            dropShadowTransparency_textBox.Text = _dropShadowTransparency.ToString();
        }

        /// <summary>
        /// Runs when Update or Enter is pressed, since update_button is the AcceptButton. All five
        /// parses happen before any write to ThickLine, so a FormatException from non-numeric text
        /// leaves the model untouched. The form stays open afterwards.
        /// </summary>
        private void update_button_Click(object sender, EventArgs e)
        {
            _lineThickness = float.Parse(thickness_textBox.Text);
            _dropShadowThickness = float.Parse(dropShadowThickness_textBox.Text);
            _dropShadowHorizOffset = float.Parse(dropShadowHorizOffset_textBox.Text);
            _dropShadowVertOffset = float.Parse(dropShadowVertOffset_textBox.Text);
            _dropShadowTransparency = int.Parse(dropShadowTransparency_textBox.Text);
            ThickLine.Thickness = _lineThickness;
            ThickLine.DropShadowThickness = _dropShadowThickness;
            ThickLine.DropShadowHorizOffset = _dropShadowHorizOffset;
            ThickLine.DropShadowVertOffset = _dropShadowVertOffset;
            ThickLine.DropShadowTransparency = _dropShadowTransparency;
            ThickLine.LineType = _lineType;
            ThickLine.EndCap = _endCap;
            ThickLine.MidCap = _midCap;
        }

        private void cancel_button_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writing the text fires transparency_textBox_TextChanged, which sets the trackbar back to
        /// the same value.
        /// </summary>
        private void transparency_trackBar_Scroll(object sender, EventArgs e)
        {
            _dropShadowTransparency = dropShadowTransparency_trackBar.Value;
            dropShadowTransparency_textBox.Text = _dropShadowTransparency.ToString();
        }

        /// <summary>
        /// Text that doesn't parse is ignored, and the trackbar keeps its position. Otherwise the
        /// value is truncated toward zero and clamped: "200.9" gives 200, "300" gives 255 and "-5"
        /// gives 0. The text box itself still shows what was typed.
        /// </summary>
        private void transparency_textBox_TextChanged(object sender, EventArgs e)
        {
            float parsed;
            if (!float.TryParse(dropShadowTransparency_textBox.Text, out parsed)) return;
            int val = (int)parsed;
            if (val > 255) val = 255;
            if (val < 0) val = 0;
            dropShadowTransparency_trackBar.Value = val;
            _dropShadowTransparency = val;
        }
    }
}
