/*
 * Lets the user edit a colour lookup table live on a drawing container's active layer. Setting
 * DrawingContainer clones the layer's existing map, or builds a 256-entry default, into _colormap,
 * keeps a second clone in _savedColormap, and puts _colormap into the layer's volume settings so
 * plot edits show at once. A plot control, rebuilt as RGBA or HSVA by setUpLutEditor, raises
 * update on each edit; PlotChanged then regenerates the map and two preview gradients and fires
 * scene change signals. Cancel puts the saved clone back, while OK and import register a menu
 * command that can reapply the map later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
    public partial class LutEditor : System.Windows.Forms.Form
    {
        /// <summary>
        /// _colormap is the working map, shared by the layer's volume settings and the colorMap
        /// preview panel; _savedColormap is what cancel restores; _currentColor and _valueRange
        /// feed the small and tall preview panels.
        /// </summary>
        ColorMapGradient _colormap;
        ColorMapGradient _savedColormap;
        ColorMapGradient _currentColor;
        ColorMapGradient _valueRange;

        IGraphicsProvider _graphicsProvider;
        public IGraphicsProvider GraphicsProvider
        {
            get { return _graphicsProvider; }
            // Only direct children of lutEditor_tableLayoutPanel are visited, so the gradient
            // panels nested inside the checkerboard panels are not reached by this loop; assigning
            // the current provider again does nothing.
            set
            {
                if (_graphicsProvider != value)
                {
                    _graphicsProvider = value;
                    foreach (Control control in this.lutEditor_tableLayoutPanel.Controls)
                    {
                        if (control is DrawingControl)
                            (control as DrawingControl).GraphicsProvider = _graphicsProvider;
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty name here makes the OK button register a menu command under that name.
        /// </summary>
        public string NameOfMap
        {
            set { this.name_textBox.Text = value; }
            get { return this.name_textBox.Text; }
        }

        VolumeSettings _volumeSettings;
        bool _isFusion;
        IDrawingContainer _container;
        public IDrawingContainer DrawingContainer
        {
            // Acts only when the container changes; the value is dereferenced at once, so it must
            // not be null.
            set
            {
                if (_container != value)
                {
                    _container = value;
                    _volumeSettings = _container.GetVolumeSettings(_container.ActiveLayer);
                    // The fusion flag selects which map slot is read, which is why the
                    // constructors set _isFusion before assigning DrawingContainer.
                    if (!_isFusion && _volumeSettings.ColorMap != null)
                    {
                        _colormap = (ColorMapGradient)_volumeSettings.ColorMap.Clone(true);
                    }
                    else if (_isFusion && _volumeSettings.FusionColorMap != null)
                    { 
                        _colormap = (ColorMapGradient)(_volumeSettings.FusionColorMap).Clone(true);
                    }
                    else
                    {
                        _colormap = new ColorMapGradient();
                        _volumeSettings.ColorMap = _colormap;
                        _colormap.Values = lutPlot.GenerateDefaultLut(256);
                    }
                    // Taken before any edit, so cancel can restore the map exactly as it was when
                    // the editor opened.
                    _savedColormap = (ColorMapGradient)_colormap.Clone(true);
                    // The working copy replaces the layer's map object, so later changes to
                    // _colormap.Values appear in the view without any further assignment.
                    if (!_isFusion)
                    {
                        _volumeSettings.ColorMap = _colormap;
                    }
                    else
                    {
                        //If this is Fusion Series:
                        _volumeSettings.FusionColorMap = _colormap;
                    }
                }
            }
            get { return _container; }
        }

        List<DragablePoint> _points = new List<DragablePoint>();

        public enum EditorType
        {
            RGBAEditor, HSVAEditor
        }
        private EditorType editorType;

        /// <summary>
        /// Order matters: editorType must be set before setUpLutEditor picks the plot class, and
        /// DrawingContainer must be set before ImportLUT reads _colormap. _isFusion keeps its
        /// default of false here. Export and import are shown only when Licensing.IsBeta is true.
        /// </summary>
        public LutEditor(IDrawingContainer container, EditorType et)
        {
            editorType = et;
            InitializeComponent();
            setUpLutEditor();
            DrawingContainer = container;
            lutPlot.ImportLUT(_colormap.Values);
            _currentColor = new ColorMapGradient();
            _currentColor.Values = lutPlot.GenerateValue(256);
            _valueRange = new ColorMapGradient();
            _valueRange.Values = lutPlot.GenerateValueRange(256);
            colorMap_gradient3DPanel.VolumeSettings.ColorMap = _colormap;
            colorMap_gradient3DPanel.VolumeSettings.Window = 1.0f;
            colorMap_gradient3DPanel.ShowWindow = true;
            fullGradient_gradient3DPanel.VolumeSettings.ColorMap = _valueRange;
            fullGradient_gradient3DPanel.VolumeSettings.Window = 1.0f;
            fullGradient_gradient3DPanel.ShowWindow = true;
            currentColor_gradient3DPanel.VolumeSettings.ColorMap = _currentColor;
            currentColor_gradient3DPanel.VolumeSettings.Window = 1.0f;
            export_button.Visible = Meltavex.PACS.Graphics.Drawing.Licensing.IsBeta;
            import_button.Visible = Meltavex.PACS.Graphics.Drawing.Licensing.IsBeta;
        }

        /// <summary>
        /// Same as the two-argument constructor except that the fusion flag is set first; in fusion
        /// mode the current-colour preview receives its map through FusionColorMap instead of
        /// ColorMap.
        /// </summary>
        public LutEditor(IDrawingContainer container, EditorType et, bool isFusion)
        {
            _isFusion = isFusion;
            editorType = et;
            InitializeComponent();
            setUpLutEditor();
            DrawingContainer = container;
            lutPlot.ImportLUT(_colormap.Values);
            _currentColor = new ColorMapGradient();
            _currentColor.Values = lutPlot.GenerateValue(256);
            _valueRange = new ColorMapGradient();
            _valueRange.Values = lutPlot.GenerateValueRange(256);
            if (!_isFusion)
            {
                colorMap_gradient3DPanel.VolumeSettings.ColorMap = _colormap;
                colorMap_gradient3DPanel.VolumeSettings.Window = 1.0f;
                colorMap_gradient3DPanel.ShowWindow = true;
                fullGradient_gradient3DPanel.VolumeSettings.ColorMap = _valueRange;
                fullGradient_gradient3DPanel.VolumeSettings.Window = 1.0f;
                fullGradient_gradient3DPanel.ShowWindow = true;
                currentColor_gradient3DPanel.VolumeSettings.ColorMap = _currentColor;
                currentColor_gradient3DPanel.VolumeSettings.Window = 1.0f;
            }
            else
            {
                colorMap_gradient3DPanel.VolumeSettings.ColorMap = _colormap;
                colorMap_gradient3DPanel.VolumeSettings.Window = 1.0f;
                colorMap_gradient3DPanel.ShowWindow = true;
                fullGradient_gradient3DPanel.VolumeSettings.ColorMap = _valueRange;
                fullGradient_gradient3DPanel.VolumeSettings.Window = 1.0f;
                fullGradient_gradient3DPanel.ShowWindow = true;
                currentColor_gradient3DPanel.VolumeSettings.FusionColorMap = _currentColor;
                currentColor_gradient3DPanel.VolumeSettings.Window = 1.0f;
            }
        }
        /// <summary>
        /// Replaces the designer's RGBA plot: the old control is removed and disposed, and a plot
        /// of the requested type is placed in column 1, row 0 with its update event wired to
        /// PlotChanged. It must run after InitializeComponent, which creates the table.
        /// </summary>
        public void setUpLutEditor()
        {
            this.lutEditor_tableLayoutPanel.Controls.Remove(this.lutPlot);
            this.lutPlot.Dispose();
            if (editorType == EditorType.HSVAEditor)
            {
                this.lutPlot = new LutHSVAPlot();
                this.lutPlot.Name = "lutHSVAPlot";
            }
            else
            {
                this.lutPlot = new LutRGBAPlot();
                this.lutPlot.Name = "lutRGBAPlot";
            }
            this.lutPlot.BackColor = System.Drawing.Color.Gray;
            this.lutPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lutPlot.DoSurfaceCaching = false;
            this.lutPlot.GraphicsProvider = null;
            this.lutPlot.HiQualitySurface = false;
            this.lutPlot.Location = new System.Drawing.Point(44, 3);
            this.lutPlot.Size = new System.Drawing.Size(551, 452);
            this.lutPlot.SurfaceChanged = true;
            this.lutPlot.TabIndex = 1;
            this.lutPlot.update += PlotChanged;
            this.lutEditor_tableLayoutPanel.Controls.Add(this.lutPlot, 1, 0);
        }

        /// <summary>
        /// Builds the command name from a path or plain name, for example "C:\maps\LUT4_Bone.lut4"
        /// gives "LUT4_Bone.lut4" after the backslash split, then ["LUT4_Bone","lut4"] after the
        /// dot split, then "Bone". A name with no dot, such as "Bone" from the name box, is used
        /// unchanged.
        /// </summary>
        void createColorMapCommand(string name)
        {
            string[] strRename = name.Split(new string[] { "\\" }, System.StringSplitOptions.RemoveEmptyEntries);
            strRename = strRename[strRename.Length - 1].Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            if (strRename.Length > 1)
            {
                name = strRename[strRename.Length - 2].Replace("LUT4_", "");
            }
            // Add command to Scene Properties > Debugging | LUTEditors menu
            DrawingContainerCommand newCommand = new DrawingContainerCommand("LUTEditor_" + name, new string[] { Meltavex.PACS.Graphics.Drawing.Strings.MenuItemDebugging, Meltavex.PACS.Graphics.Drawing.Strings.LUTEditors, name });
            newCommand.Quality = CodeQuality.Beta;

            // The command shows as checked only while the layer's ColorMap is this editor's
            // _colormap; the layer is chosen by this editor's container's ActiveLayer.
            newCommand.GetAppearance = drawingContainer =>
            {
                VolumeSettings volumeSettings = drawingContainer.GetVolumeSettings(this._container.ActiveLayer);
                            if (volumeSettings == null)
                                return CommandAppearance.None;
                if (this._colormap != volumeSettings.ColorMap)
                                return CommandAppearance.None;
                            return CommandAppearance.Checked;
                        };

            // Applies this editor's map to the container passed to the command, then fires the
            // volume and scene change signals so the view redraws.
            newCommand.Execute = drawingContainer =>
            {
                VolumeSettings volumeSettings = drawingContainer.GetVolumeSettings(this._container.ActiveLayer);
                if (volumeSettings == null)
                    return;
                drawingContainer.SurfaceChanged = true;
                if (!_isFusion)
                {
                    volumeSettings.ColorMap = this._colormap;
                }
                else
                {
                    //If this is Fusion Series:
                    volumeSettings.FusionColorMap = this._colormap;
                }
                volumeSettings.ChangeSignal.Fire((IDrawingContainer)drawingContainer, false);
                drawingContainer.Scene.ChangeSignal.Fire((IDrawingContainer)drawingContainer, false);

            };
            StaticCommandManager.Commands.Add(newCommand);
        }

        /// <summary>
        /// HSVA plots first run their channel combine and split checks, so the map is generated
        /// from the adjusted channels.
        /// </summary>
        public void PlotChanged(object sender, EventArgs e)
        {
            if (lutPlot is LutHSVAPlot)
            {
                lutPlot.CheckChannelsForCombine();
                lutPlot.CheckChannelsForSplit();
            }
            UpdateGraph();
        }

        /// <summary>
        /// All three maps are regenerated with 256 entries; refreshing each parent checkerboard
        /// panel makes the nested gradient panel redraw.
        /// </summary>
        public void UpdateGraph()
        {

            _colormap.Values = lutPlot.GenerateLut(256);
            _valueRange.Values = lutPlot.GenerateValueRange(256);
            _currentColor.Values = lutPlot.GenerateValue(256);
            colorMap_gradient3DPanel.Parent.Refresh();
            currentColor_gradient3DPanel.Parent.Refresh();
            fullGradient_gradient3DPanel.Parent.Refresh();
            FireChangeSignals();
        }

        /// <summary>
        /// With the GroupVolume fixed view and Update checked, the signal targets the image draw
        /// stage with true; otherwise the plain scene signal is fired with false, so unchecking
        /// Update changes which signal group views receive.
        /// </summary>
        public void FireChangeSignals()
        {
            if ((DrawingContainer.FixedView & FixedView.GroupVolume) != 0 && update_checkBox.Checked)
            {
                DrawingContainer.Scene.ChangeSignal.Fire(DrawingContainer, true, DrawStage.Stage2_Image, DrawType.Image, null);
            }
            else
            {
                _container.Scene.ChangeSignal.Fire(_container, false);
            }
        }

        /// <summary>
        /// An empty name gives a timestamped default file name; if the dialog is cancelled nothing
        /// is written, otherwise 256 entries are exported.
        /// </summary>
        private void export_button_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Title = "Save Colormap as LUT4";
            saveFileDialog1.FileName = name_textBox.Text == "" ? "Colormap_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") : name_textBox.Text;
            saveFileDialog1.Filter = "LUT files (*.LUT4;*.LUT)|*.LUT4;*.LUT|All files (*.*)|*.*";
            saveFileDialog1.DefaultExt = "LUT4";
            if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                return;
            this.lutPlot.ExportLUT(256, saveFileDialog1.FileName);
        }

        /// <summary>
        /// A cancelled dialog leaves FileName empty and returns. The loader is picked by extension,
        /// case-insensitively; any other extension keeps the empty new ColorMapGradient. The name
        /// box gets the bare file name, which also becomes the command name, so "LUT4_Bone.LUT4"
        /// registers "Bone".
        /// </summary>
        public void import_button_Click(object sender, EventArgs e)
        {
            OpenFileDialog saveFileDialog1 = new OpenFileDialog();
            saveFileDialog1.Filter = "LUT files (*.LUT;*.LUT4)|*.LUT;*.LUT4|All files (*.*)|*.*";
            saveFileDialog1.Title = "Import Colormap from LUT or LUT4";
            saveFileDialog1.ShowDialog();
            var file = saveFileDialog1.FileName;
            if (file == "")
                return;
            _colormap = new ColorMapGradient();
            if (file.EndsWith(".LUT4", StringComparison.OrdinalIgnoreCase))
            {
                _colormap = ColorMapGradient.FromStreamLUT4(file, new StreamReader(file).BaseStream);
            }
            else if (file.EndsWith(".LUT", StringComparison.OrdinalIgnoreCase))
            {
                _colormap = ColorMapGradient.FromStream(file, new StreamReader(file).BaseStream);
            }
            this.name_textBox.Text = file = Path.GetFileName(file);
            lutPlot.ImportLUT(_colormap.Values);
            _volumeSettings.ColorMap = _colormap;
            colorMap_gradient3DPanel.VolumeSettings.ColorMap = _colormap;
            colorMap_gradient3DPanel.Parent.Refresh();
            createColorMapCommand(file);
            this.lutEditor_tableLayoutPanel.Controls.Add(lutPlot);
            FireChangeSignals();
        }

        /// <summary>
        /// Puts the saved clone back into the slot the editor took over, fires change signals so
        /// the view redraws, and closes; the designer gives this button DialogResult.Cancel.
        /// </summary>
        private void cancel_button_Click(object sender, EventArgs e)
        {
            if (!_isFusion)
            {
                _volumeSettings.ColorMap = _savedColormap;
            }
            else
            {
                _volumeSettings.FusionColorMap = _savedColormap;
            }
            _container.Scene.ChangeSignal.Fire(_container, true);
            FireChangeSignals();
            this.Close();
        }

        /// <summary>
        /// The edited map stays in the layer's settings; a command is registered only when a name
        /// was entered.
        /// </summary>
        private void ok_button_Click(object sender, EventArgs e)
        {
            if (this.name_textBox.Text != "")
                createColorMapCommand(this.name_textBox.Text);
            this.Close();
        }

        /// <summary>
        /// Rerunning UpdateGraph applies the new signal mode from FireChangeSignals at once.
        /// </summary>
        private void update_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGraph();
        }

    }
}
