using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
  /// <summary>
  /// Wraps one test for display: merges patient activations with reference statistics, sorts them,
  /// and draws selected regions as highlights on the scene.
  /// </summary>
  internal class fMriTestViewModel : IDisposable, INotifyPropertyChanged
  {
    private Boolean _isSelected;

    private fMriTest _model;

    private Image3DGrid _i3dGrid;

    private SceneModel _scene;

    private IList<string> _highlights;

    private IList<ActivationViewModel> _activations;

    public fMriTestViewModel(fMriTest model, SceneModel scene, Image3DGrid i3dGrid)
    {
      if (model == null)
      {
        throw new ArgumentNullException("model");
      }

      _model = model;
      _scene = scene;
      _i3dGrid = i3dGrid;

      InitializeModel();
    }

    public void Dispose()
    {
      // Highlights exist only after a selection, so a test never selected skips the scene redraw
      // on dispose.
      if (_highlights != null)
      {
        RemoveHighlights();
        _scene.ChangeSignal.Fire(null, false);
      }
    }

    public Boolean IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        if (value != _isSelected)
        {
          _isSelected = value;
          OnPropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Expose the name of the test.
    /// </summary>
    public String Name
    {
      get
      {
        return _model.Name;
      }
    }

    /// <summary>
    /// Expose the description of the test.
    /// </summary>
    public String Description
    {
      get
      {
        return _model.Description;
      }
    }

    /// <summary>
    /// Expose the sorted activations.
    /// </summary>
    public IEnumerable<ActivationViewModel> Activations
    {
      get
      {
        // Map the functional group details if they exist.
        foreach (ActivationViewModel act in InternalActivations)
        {
          // Matching is by structure name; an activation with no listed region keeps its group
          // fields unchanged.
          var region = _model.Regions.FirstOrDefault(o => o.Item2 == act.Structure.Name);
          if (region != null)
          {
            var group = _model.FunctionalGroups.FirstOrDefault(o => o.Group == region.Item1);
            if (group != null)
            {
              act.Group = group.Group;
              act.GroupPriority = (int)group.Priority;
              act.GroupName = group.Name;
            }
          }
        }

        // OrderBy is stable, so rows within one priority keep the descending activation order set
        // in InitializeModel.
        return InternalActivations.OrderBy(x => x.GroupPriority);
      }
    }

    private IList<string> InternalHighlights
    {
      get
      {
        if (_highlights == null)
        {
          _highlights = new List<string>();
        }

        return _highlights;
      }
    }

    private IList<ActivationViewModel> InternalActivations
    {
      get
      {
        if (_activations == null)
        {
          _activations = new List<ActivationViewModel>();
        }

        return _activations;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private void OnActivationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "IsSelected":
          UpdateHighlights();
          break;
      }
    }

    private void InitializeModel()
    {
      var activations = _model.Activations;
      var statistics = _model.ActivationStatistics;

      // Create a view model that has both the activation value and its corresponding statistics.
      foreach (var stat in _model.ActivationStatistics)
      {
        // A statistic without a matching activation yields a view model with a null activation
        // value.
        var act = new ActivationViewModel(activations.FirstOrDefault(o => o.Structure.Name == stat.Structure.Name), stat);
        act.PropertyChanged += OnActivationPropertyChanged;
        InternalActivations.Add(act);
      }

      // Add the activation values that didn't have any associated statistics.
      foreach (var act in _model.Activations)
      {
        // Second pass keeps activations lacking a statistic so every structure appears once in the
        // table.
        var tAct = statistics.FirstOrDefault(o => o.Structure.Name == act.Structure.Name);
        if (tAct == null)
        {
          // No statistic is needed because the view model is only used to display the information in the table.
          var vModel = new ActivationViewModel(act, null);
          vModel.PropertyChanged += OnActivationPropertyChanged;
          InternalActivations.Add(vModel);          
        }
      }

      // Sort the structures based upon the patients activation value.
      _activations = InternalActivations.OrderByDescending(o => o.PatientActivation).ToList();      

      OnPropertyChanged("Activations");
    }

    private void UpdateHighlights()
    {
      // Remove all of the outdated highlights.
      RemoveHighlights();

      // Find the selected activations.
      var activations = InternalActivations.Where(o => o.IsSelected == true);

      // Get the third dimension image id.
      var syncId = _scene.ImageLoaders.First().PresentationId;
      foreach (var act in activations)
      {
        // Make a pass to translate points if needed.
        if (act.Structure.TransformedPoints.Count() == 0)
        {
          TranslatePoints(act.Structure);
        }

        // Convert to bitstream.
        var bStream = act.Structure.TransformedPoints.ConvertToBitStream(_i3dGrid.PixelRegion);
        // Closes the bit stream with radius 1 before conversion to a highlight system.
        bStream.Close(1);

        // Convert to bitstreamsystem
        BitStreamSystem bSystem = BitStreamSystem.ConvertFromBitStream(bStream);

        // Use name as unique id
        var id = act.StructureName;

        // Add this to our internal list for cleanup later on.
        InternalHighlights.Add(id);

        // Add as highlight.
        _scene.AddHighlight(syncId, bSystem, act.Color, id);
      }

      // Notify that the image needs to be updated.
      _scene.ChangeSignal.Fire(null, false);
    }

    private void RemoveHighlights()
    {
      var id = _scene.ImageLoaders.First().PresentationId;
      foreach (var highlight in InternalHighlights)
      {
        _scene.ClearHighlight(highlight);
      }

      InternalHighlights.Clear();
    }

    private void TranslatePoints(VoiMap map)
    {
      map.TransformedPoints.ClearBits();

      // Calculate the transform to be used on all of the points. This is currently hard coded, but should be tied to a model.
      Matrix toTalairach = Matrix.MNI2Talairach * Matrix.RotationZ((float)Math.PI);
      Matrix toWorld = _i3dGrid.ToWorldTransform;

      
      Region3i region = _i3dGrid.PixelRegion.Bounds;

      // Slices run in parallel; each thread writes only points of its own z, so writes do not
      // overlap.
      Parallel.For(0, region.Depth, (z) =>
      {
        for (int y = 0; y < region.Height; y++)
        {
          for (int x = 0; x < region.Width; x++)
          {
            Vector3s gridPoint = new Vector3s(x, y, z);
            // Grid point goes to world space, then through the Talairach transform, and is rounded
            // to integer coordinates for the lookup.
            Vector3s structPoint = Vector3s.Round(Vector3.TransformCoordinate(Vector3.TransformCoordinate(gridPoint, toWorld), toTalairach));

            if (map.ContainsPoint(structPoint))
            {
              map.TransformedPoints[gridPoint] = true;
            }
          }

          // Pumps UI messages after each row to keep the window responsive during the scan.
          Application.DoEvents();
        }
      });
    }
  }
}
