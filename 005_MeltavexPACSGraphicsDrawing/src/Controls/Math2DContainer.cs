/*
 * Shows one image of a series combined on the GPU with a reference image, index 0 by default: as
 * the image itself, a signed difference, a colour-mapped difference, or a squared-difference
 * statistic. Each texture has its own registration matrix that shifts, turns and scales its
 * texture coordinates. Mouse drags edit these matrices, the window and level of the active
 * technique, and which image is shown, and a double click steps through the techniques. Automatic
 * registration reuses the same render path off screen: DoTest swaps in a trial matrix, renders
 * into a float texture and returns the mean pixel value, and NBinarySearch moves the trial
 * parameters to lower that mean. Long runs go through a background worker behind a modal progress
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls {
  public class Math2DContainer : DrawingControl {
    /// <summary>
    /// Window and level per technique, filled for every Technique value in the constructor, so
    /// Vsettings can index it without a missing-key check.
    /// </summary>
    protected Dictionary<Technique, VolumeSettings> _settingDict;
    /// <summary>
    /// Index of the texture drawn as the second, negated operand; it is 0 unless a worker or DoTest
    /// changes it.
    /// </summary>
    protected int _subtracted;
    protected bool _allowManualRegistration;
    protected List<ITexture2D> _textures;
    /// <summary>
    /// One registration matrix per texture, at the same index as in _textures; OnRenderScene
    /// applies it to texture coordinates.
    /// </summary>
    protected List<Matrix> _transforms;
    /// <summary>
    /// Filled by worker_CreateRegistrationMap with one 32 by 32 grid image per texture.
    /// </summary>
    protected List<Image2DGrid> _textureRegistrationMaps;
    protected List<IVertexList3D> _textureRegistrationLines;
    protected ColorMapTextureCache _textureCache;
    /// <summary>
    /// Returns the stored settings object, so drag code that changes Window or Level through it
    /// edits the entry of the active technique.
    /// </summary>
    protected VolumeSettings Vsettings {
      get {
        return _settingDict[_technique];
      }
    }
    /// <summary>
    /// Lazy iterator: each image is loaded and copied into a new texture only when enumerated, and
    /// the constructor's ToList runs it for every image during construction.
    /// </summary>
    private static IEnumerable<ITexture2D> CreateTextures(IGraphicsProvider graphics, IEnumerable<IImage> images) {
      foreach (var image in images) {
        image.Load();
        var texture = graphics.CreateSingleTexture2D(image.PixelRegion, 1);
        image.GetPixelStream().Fill(texture.LockForWriting());
        texture.UnlockAll();
        yield return texture;
      }
    }
    /// <summary>
    /// Textures made here belong to this control and are disposed with it.
    /// </summary>
    public Math2DContainer(IGraphicsProvider graphicsProvider, IEnumerable<IImage> images)
      : this(graphicsProvider, CreateTextures(graphicsProvider, images), true) {}
    /// <summary>
    /// Index of the image drawn as the first operand; starting at 1 makes the first view compare
    /// image 1 with image 0.
    /// </summary>
    protected int _current = 1;
    protected Technique _technique = Technique.Stdev;
    public Math2DContainer(IGraphicsProvider graphicsProvider, IEnumerable<ITexture2D> textures, bool disposeTextures) {
      _textureCache = new ColorMapTextureCache();
      this.TrackDisposable(_textureCache);
      this.GraphicsProvider = graphicsProvider;
      this.BackColor = Color.Black;
      _textures = textures.ToList();
      if (disposeTextures) {
        // Textures are tied to the control's lifetime only when it owns them; with false the
        // caller keeps that duty.
        foreach(var texture in _textures) TrackDisposable(texture);
      }
      // Must follow the assignment of _textures, since it adds one identity matrix per texture.
      ResetRegistration();
      _settingDict = new Dictionary<Technique, VolumeSettings>();
      foreach(Technique tech in Enum.GetValues(typeof(Technique))) {
        // Each technique starts from the default MPR settings with its own window and level, e.g.
        // Stdev gets window 0.0009 and level 0.
        var vsettings = VolumeSettings.GetDefaultMpr();
        switch (tech) {
          case Technique.Subtract:
            vsettings.Window = 0.01f;
            vsettings.Level = 0.001f;
            break;
          case Technique.SubtractColor:
          case Technique.Second:
            vsettings.Window = 0.01f;
            vsettings.Level = 0.008f;
            break;
          case Technique.Stdev:
            vsettings.Window = 0.0009f;
            vsettings.Level = 0f;
            break;
          default:
            vsettings.Window = 0.003f;
            vsettings.Level = 0f;
            break;
        }
        _settingDict.Add(tech, vsettings);
      }
    }
    public Technique MathTechnique {
      get { return _technique; }
      set {
        _technique = value;
        Refresh();
      }
    }
    public bool AllowManualRegistration {
      get { return _allowManualRegistration; }
      set { _allowManualRegistration = value; }
    }
    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      // Drag handling is attached only once the control has loaded; the filter reports drags to
      // filter_ParentMouseDrag.
      new MouseFilter() { WrapMouse = true, Parent = this }.MouseDrag += filter_ParentMouseDrag;
    }
    protected virtual void filter_ParentMouseDrag(object sender, MouseEventArgs e) {
      var filter = sender as MouseFilter;
      var offset = filter.ComputeOffset(e.Location);
    
      if (e.Button == MouseButtons.Left) {
        // A vertical drag steps the shown image, clamped to 1 through Count-1, so image 0 is never
        // the first operand here.
        if (offset.Y > 0) {
          _current++;
          if (_current >= _textures.Count) {
            _current = _textures.Count - 1;
          }
        }
        if (offset.Y < 0) {
          _current--;
          if (_current <= 1) { 
            _current = 1; 
          }
        }
      }
      if (_allowManualRegistration && e.Button == MouseButtons.Middle) { // [middle] --> manual translation
        // The drag is scaled to a tenth of the control's size in texture units: an X offset of 100
        // on a 500 wide control shifts by -0.02.
        var xoff = (float)(-offset.X ) / (float)this.Width / 10f;
        var yoff = (float)(offset.Y ) / (float)this.Height / 10f;
        _transforms[_current] = _transforms[_current] * Matrix.Translation(new Vector3(xoff, yoff, 0));
      }
      if (e.Button == MouseButtons.Right) {
        // An X offset of 50 widens the window by 0.005; the Y offset moves the level by the same
        // scale.
        Vsettings.Window += (float)offset.X / 10000f;
        if(Vsettings.Window <= 0) {   
          Vsettings.Window = 0.0001f; // Zero window is bad.
        }
        Vsettings.Level += (float)offset.Y / 10000f;
        Refresh();
      }
      if (_allowManualRegistration && e.Button == MouseButtons.XButton1) { // [back] --> manual rotation 
        // Turns about the texture centre (0.5, 0.5) by shifting it to the origin, rotating and
        // shifting back; an X offset of 100 gives an angle of 0.01.
        var angle = (float)offset.X / 10000f;
        _transforms[_current] = _transforms[_current] *
          Matrix.Translation(new Vector3(-0.5f, -0.5f, 0)) *
          Matrix.RotationZ(angle) *
          Matrix.Translation(new Vector3(0.5f, 0.5f, 0));
      }
      // Buttons are compared as an exact flag set, so this runs only with left and right both
      // held, and the left-only branch above does not also step the image.
      if (_allowManualRegistration && e.Button == (MouseButtons.Left | MouseButtons.Right)) { // [left+right] --> manual zoom 
        // An offset of 20 gives a zoom of 1.02 about the centre.
        var zoom = 1 + (float)offset.Y / 1000f;
        _transforms[_current] = _transforms[_current] *
          Matrix.Translation(new Vector3(-0.5f, -0.5f, 0)) *
          Matrix.Scaling(zoom, zoom, 0) *
          Matrix.Translation(new Vector3(0.5f, 0.5f, 0));
      }
      Refresh();
    }
    protected override void OnMouseDoubleClick(MouseEventArgs e) {
      base.OnMouseDoubleClick(e);
      // A right double click steps back and any other steps forward, wrapping at both ends:
      // forward from Stdev (3) gives Second (0), back from Second gives Stdev.
      int max = Enum.GetValues(typeof(Technique)).Length;
      int next = (int)_technique + ((e.Button == MouseButtons.Right) ? -1 : 1);
      if (next >= max) next = 0;
      if (next < 0) next = max - 1;
      _technique = (Technique)next;
      Refresh();
    }
    protected virtual IVertexList3D CreateTrianglesToDraw(IGraphicsProvider device) {
      // Stdev draws a 12 sided polygon of radius 0.38 round the centre, at angles 0, pi/6 up to
      // 11pi/6 (the 1.99 pi bound stops before repeating 0), leaving the corners black; other
      // techniques draw the full unit square as two triangles.
      if (_technique == Technique.Stdev) {
        var tris = device.CreateVertexList3D(DrawingType.TriangleFan);
        var incr = Math.PI / 6;
        var radius = 0.38;
        for (var i = 0.0; i < 1.99 * Math.PI; i += incr) {
          var x = (float)(0.5 + radius * Math.Cos(i));
          var y = (float)(0.5 + radius * Math.Sin(i));
          tris.AddVertex(new Vector3(x, y, 0));
        }
        return tris;
      } 
      var verts = device.CreateVertexList3D(DrawingType.TriangleStrip);
      verts.AddVertices(
        new[] { new Vector3(0, 0, 0), 
        new Vector3(1, 0, 0),
        new Vector3(0, 1, 0),
        new Vector3(1, 1, 0) }
      );
      return verts;
    }
    protected override void OnRenderScene(IRenderer device) {
      // Both operands need a texture, so nothing is drawn with fewer than two images.
      if (_textures == null || _textures.Count < 2) {
        return;
      }
      base.OnRenderScene(device);
      device.Clear(PixelValue.Black);
      int width = device.Viewport.Width;
      int height = device.Viewport.Height;
      using (var verts = CreateTrianglesToDraw(GraphicsProvider)) {
        var etm = EffectTechniqueMath2D.None;
        if (_technique == Technique.Stdev) {
          etm |= EffectTechniqueMath2D.Sum | EffectTechniqueMath2D.Squared;
        }
        if (_technique == Technique.Subtract) {
          etm |= EffectTechniqueMath2D.Sum;
        }
        if(_technique == Technique.SubtractColor) {
          etm |= EffectTechniqueMath2D.Sum | EffectTechniqueMath2D.Colorize;
        }
        var pp = new Math2DParams();
        // Maps the unit square to pixel coordinates centred on the origin, e.g. 0..1 becomes
        // -256..256 on a 512 wide target, which the orthographic projection of the same size fills
        // exactly.
        pp.Renderer.WorldTransform = Matrix.Translation(-0.5f, -0.5f, 0.0f) * Matrix.Scaling(width, height, 1);
        pp.Renderer.ViewTransform = Matrix.LookAtRH(new Vector3(0, 0, 100), new Vector3(0, 0, 0), Vector3.UnitY);
        pp.Renderer.ProjectionTransform = Matrix.OrthoRH(width, height, 0.1f, 1000.0f);

        pp.Image.Texture = _textures[_current];
        // Both operands get this slope and intercept with opposite signs below, so when summed
        // they give slope times (first minus second), plus 0.5 for Subtract.
        var slope = Vsettings.GetSlope(null);
        var offset = Vsettings.GetIntercept(null);
        pp.Image.Slope = slope;
        // Only pure Subtract (Sum alone) adds 0.5. This places a zero difference at mid-grey so
        // that negative and positive differences both stay visible.
        pp.Image.Intercept = offset + (etm == EffectTechniqueMath2D.Sum ? 0.5f : 0.0f); 
        
        // The shown image's registration matrix followed by a vertical flip of texture
        // coordinates.
        var im1lift = _transforms[_current] * Matrix.InvertY(0.0f, 1.0f);
        pp.Image.TextureTransform = im1lift;
        pp.Image2.Texture = _textures[_subtracted];
        // Take the second texture and subtract it from the first texture
        pp.Image2.Slope = slope * -1.0f;
        pp.Image2.Intercept = offset * -1.0f;
        // When both operands are the same image, the second uses no registration, so a trial
        // matrix is compared with the unregistered image.
        var im2lift = ((_subtracted == _current ? Matrix.Identity : _transforms[_subtracted]) * Matrix.InvertY(0.0f, 1.0f));
        pp.Image2.TextureTransform = im2lift;
        // Stdev of 4 images = 1/4 ( x1^2 + x2^2 + x3^2 + x4^2 - 2x1x2 - 2x1x3 - 2x1x4 - 2x2x3 - 2x2x4 - 2x3x4 ) ^ 0.5
        // where xn is the "signed" difference between image n of the volume and the first image in the volume.   
        const float factor = -1.0f;
        pp.ColorTransform = Matrix.FromFloats (
          0      , factor, 0, 0,
          -1    , factor, 0     , 0,
          0     , 0     , 0     , 0,
          0     , 0.5f,  0     , 0
        );
        // DoSum and DoSquare choose what the shader combines; Second sets neither, and
        // SubtractColor only adds a colour map.
        if (_technique == Technique.Stdev || _technique == Technique.Subtract) {
          pp.DoSum = true;
        }
        if (_technique == Technique.Stdev) {
          pp.DoSquare = true;
        }
        if (_technique == Technique.SubtractColor) {
          pp.ColorMap = _textureCache.GetTexture(GraphicsProvider, ColorMap.GetNamedColorMap(Strings.Flow2d));
        }
        pp.Vertices3D = verts;
        device.Draw(pp);
      }
    }
    /// <summary>
    /// Registers every texture against image 0. The technique is forced to Stdev so each DoTest
    /// score is the mean of the squared-difference image, the best trial becomes the texture's
    /// matrix, and the old technique is restored at the end.
    /// </summary>
    protected void worker_RegisterImages(object sender, DoWorkEventArgs e) {
      var oldTech = _technique;
      _technique = Technique.Stdev;
      var timer = new AveragingTimer(0.9f);
      timer.Start();
      var worker = sender as BackgroundWorker;
      var optimumRoot = Vector4.Zero;
      for (int i = 0; i < _textures.Count; i++) {
        var path = GraphicsProvider.CreateVertexList3D(DrawingType.LineStrip);
        // Only x and y are searched: angle and scale start with step 0, below their 0.1 threshold.
        // From 4, the x and y steps halve through 2, 1, 0.5, 0.25 and 0.125 before dropping under
        // 0.1, allowing at most 7.875 of movement per axis and costing 31 renders per texture.
        var step = new Vector4(4, 4, 0, 0);
        var threshold = new Vector4(0.1f, 0.1f, 0.1f, 0.1f);
        optimumRoot = Vector4.Zero;
        var opt = NBinarySearch.Run(optimumRoot.AsArray(), step.AsArray(), threshold.AsArray(), test => {
          path.AddVertex(new Vector3(test[0], test[1], 0));
          return DoTest(new Vector4(test[0], test[1], test[2], test[3]), i, 0); 
        });
        _transforms[i] = ComputeTransform(new Vector4(opt[0], opt[1], opt[2], opt[3]), Width, Height);

        if (worker.WorkerReportsProgress) {
          // Reports i*100/Count, so with 4 textures the dialog sees 0, 25, 50 and 75.
          worker.ReportProgress(i * 100 / _textures.Count);
        }
      }
      timer.Stop();
      Trace.WriteLine(string.Format("{0} images in {1:f2} sec.", _textures.Count, timer.Last / 1000.0));
      _technique = oldTech;
    }
    /// <summary>
    /// For each texture, scores every whole-unit shift from -16 to 15 in x and y against
    /// _subtracted and stores the scores as a 16-bit 32 by 32 grid image. Each grid is cached in a
    /// file under the user's local app data folder named by both indices, e.g. 003-000, and an
    /// existing file is read instead of recomputed.
    /// </summary>
    protected void worker_CreateRegistrationMap(object sender, DoWorkEventArgs e) {
      var timer = new AveragingTimer(0.9f);
      timer.Start();
      var worker = sender as BackgroundWorker;
      var optimumRoot = Vector4.Zero;
      int res = 32;
      var regMap = new byte[res * res * 2]; // 32 x 32 grid of uint16_t.
      _textureRegistrationMaps = new List<Image2DGrid>();
      _textureRegistrationLines = new List<IVertexList3D>();
      // compute one map per primary image.
      _current = 0;
      while (_current < _textures.Count) {
        var filename = string.Format(@"{0}\{1:000}-{2:000}", Application.LocalUserAppDataPath, _current, _subtracted);
        if (File.Exists(filename)) {
          using (FileStream fs = File.Open(filename, FileMode.Open)) {
            fs.Read(regMap, 0, regMap.Length);
          }
        } else {
          for (int y = 0; y < res; y++) {
            for (int x = 0; x < res; x++) {
              // Cell (0,0) tests a shift of (-16,-16) and cell (16,16) tests no shift.
              optimumRoot.X = x - res / 2;
              optimumRoot.Y = y - res / 2;
              var stdev = DoTest(optimumRoot, _current, _subtracted);
              // Maps 0..1 onto 0..65535; a mean of 0.25 becomes 16383 after truncation.
              var lshort = (ushort)(65535 * stdev);
              regMap[2 * (res * y + x)] = (byte)(lshort & 0xFF); // Little Endian: least significant byte at lower address.
              regMap[2 * (res * y + x) + 1] = (byte)(lshort >> 8); // Most significant byte at higher address.
            }
          }
          // Only a freshly computed map resets this texture's registration to identity; a cached
          // map leaves the matrix unchanged.
          _transforms[_current] = Matrix.Identity;
          using (FileStream fs = File.Open(filename, FileMode.Create)) {
            fs.Write(regMap, 0, regMap.Length);
          }
        }
        var gridPixels = new PixelStream(new MemoryStream(regMap), res, res, PixelType.UnsignedShort);
        var gridImage = new PixelDistributer();
        gridImage.PixelRegion = gridPixels.PixelRegion;
        _textureRegistrationMaps.Add(new Image2DGrid(gridImage, Guid.NewGuid().ToString()));
        gridImage.SendPixelSourceReady(gridPixels);
        gridImage.SendPixelsDone();                
        if (worker.WorkerReportsProgress) {
          // Divides by Count-1 so the last image reports 100, e.g. 0, 25, 50, 75, 100 for five
          // images.
          worker.ReportProgress(_current * 100 / (_textures.Count - 1));
        }
        _current++;
      }
      // Back to the default pairing of image 1 shown against image 0.
      _current = 1;
      _subtracted = 0;
      timer.Stop();
      // res*res counts grid cells per map, 1024 here.
      Trace.WriteLine(string.Format("{0} images in {1:f2} sec.", res * res, timer.Last / 1000.0));
    }
    /// <summary>
    /// v[0] and v[1] are shifts divided by width and height, v[2] an angle in degrees and v[3] a
    /// percentage scale change, all applied about the centre. For v = (8, 0, 0, 10) on a 400 wide
    /// control, tx is 0.02, the angle 0 and the scale 1.1.
    /// </summary>
    protected static Matrix ComputeTransform(Vector4 v, int width, int height) {
      var tx = v[0] / width;
      var ty = v[1] / height;
      var angle = (float)(v[2] * Math.PI / 180);
      var scale = 1 + v[3] / 100;
      return
        Matrix.Translation(-0.5f, -0.5f, 0) *
        Matrix.Translation(tx, ty, 0) *
        Matrix.RotationZ(angle) *
        Matrix.Scaling(scale, scale, 0) *
        Matrix.Translation(0.5f, 0.5f, 0);
    }
    /// <summary>
    /// Scores one trial by pointing _current, _subtracted and the image's matrix at it, rendering
    /// the normal scene into a 512 by 512 float texture, and returning the mean of a histogram of
    /// that texture. The three values are restored before returning; NBinarySearch treats a lower
    /// mean as a better match.
    /// </summary>
    protected float DoTest(Vector4 v, int image, int subtracted) {
      using (var tex = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(512, 512, PixelType.Float), 0)) {
        var current = _current;
        _current = image;
        var subtractedOld = _subtracted;
        _subtracted = subtracted;
        var oldTransform = _transforms[image];
        _transforms[image] = ComputeTransform(v, Width, Height);
        var renderer = GraphicsProvider.GetRenderer(tex);
        renderer.SetRenderTarget(tex);
        renderer.BeginScene();
        // Because this goes through OnRenderScene, the active technique and its window settings
        // decide what is measured.
        OnRenderScene(renderer);
        renderer.EndScene();
        var ps = tex.LockForReading(2);
        var hg = new Histogram(PixelType.Float, Guid.Empty.ToString());
        ps.Fill(hg);
        tex.UnlockAll();
        renderer.RestoreRenderTarget();
        _transforms[image] = oldTransform; 
        _current = current;
        _subtracted = subtractedOld;
        var stats = hg.Stats;
        return stats.Average;
      }
    }
    /// <summary>
    /// Replaces every matrix with identity, one per current texture, discarding manual and
    /// automatic registration.
    /// </summary>
    public void ResetRegistration() {
      _transforms = new List<Matrix>();
      foreach (var tex in _textures) {
        _transforms.Add(Matrix.Identity);
      }
    }
    public void RunAutoRegistration() {
      // The control refreshes once the worker has finished and the dialog has closed.
      RunAsyncProcess("Auto Registration", worker_RegisterImages, (sender, e) => Refresh(), null);
    }
    /// <summary>
    /// Starts the worker, then blocks in a modal dialog until completion closes it; progress shows
    /// a message only when the worker passes user state.
    /// </summary>
    protected static void RunAsyncProcess(string title, DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted, Object runArgument) {
      var progressControl = new ProgressControl();
      var dlg = new Form();
      dlg.Controls.Add(progressControl);
      dlg.Text = title;
      dlg.AutoSize = true;
      dlg.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      var worker = new BackgroundWorker();
      worker.WorkerReportsProgress = true;
      worker.WorkerSupportsCancellation = true;
      worker.DoWork += doWork;
      worker.ProgressChanged += (sender, e) => {
        if (e.UserState == null) {
          progressControl.UpdateValue(e.ProgressPercentage);
          return;
        }
        progressControl.UpdateValue(e.ProgressPercentage, e.UserState.ToString());
      };
      progressControl.Cancelled += (a, b) => {
        if (worker.IsBusy) {
          worker.CancelAsync();
        }
      };
      // Handlers run in the order added: the dialog closes first, then the caller's completion
      // handler runs.
      worker.RunWorkerCompleted += (sender, e) => dlg.Close();
      worker.RunWorkerCompleted += workCompleted;
      worker.RunWorkerAsync(runArgument);
      dlg.ShowDialog();
    }
    /// <summary>
    /// Double clicking steps through these by their integer order, Second 0 up to Stdev 3.
    /// </summary>
    public enum Technique {
      Second, Subtract, SubtractColor, Stdev
    }
  }
  class NBinarySearch {
    /// <summary>
    /// Coordinate descent with shrinking steps. Each pass scores the current point, then for each
    /// dimension whose step is still at least its threshold tries one step below and above, moves
    /// to the lower side if it beats the current score, and halves that step. Moves found for
    /// separate dimensions in one pass are applied together, the search ends after a pass with no
    /// active step, and the caller's step array is halved in place.
    /// </summary>
    public static float[] Run(float[] start, float[] step, float[] threshold, Func<float[], double> doTest) {
      if (start.Length != step.Length || start.Length != threshold.Length) {
        throw new ArgumentException("Input arrays must have the same length");
      }
      if (doTest == null) {
        throw new Exception("Argument cannot be null: doTest");
      }
      var len = start.Length;
      var closestValue = (float[])start.Clone();
      var keepGoing = true;
      while (keepGoing) {
        keepGoing = false;
        double critVal = doTest(closestValue);
        var newClosestValue = (float[])closestValue.Clone();
        for (int i = 0; i < len; i++) {
          if (step[i] >= threshold[i]) {
            keepGoing = true;
            var trial = (float[])closestValue.Clone();
            trial[i] = closestValue[i] - step[i];
            var negativeVal = doTest(trial);
            trial[i] = closestValue[i] + step[i];
            var positiveVal = doTest(trial);
            // Ties go to the minus side, and a side must be strictly lower than the current score
            // to be taken.
            if (negativeVal <= positiveVal && negativeVal < critVal) {
              newClosestValue[i] -= step[i];
            } else if (positiveVal < negativeVal && positiveVal < critVal) {
              newClosestValue[i] += step[i];
            }
            step[i] /= 2;
          }
        }
        closestValue = newClosestValue;
      }
      return closestValue;
    }
  }
}
