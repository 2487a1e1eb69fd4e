using System;
using System.Collections.Generic;
using System.ComponentModel;

using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
  /// <summary>
  /// Top-level view model: one child per test, tracks the selected one and exposes the shared
  /// atlas.
  /// </summary>
  internal class fMriViewModel : IDisposable, INotifyPropertyChanged
  {
    private IfMriTestProvider _model;

    private ActivationAtlas _atlas;

    /// <summary>
    /// Currently this is used to update the structure view data grid and the 3d atlas model.
    /// </summary>
    private SceneModel _scene;

    /// <summary>
    /// Currently this is used to get the total world size (so we know how to scale) and the 3d atlas model.
    /// </summary>
    private Image3DGrid _i3dGrid;

    private fMriTestViewModel _selectedTest;

    private IList<fMriTestViewModel> _tests;

    public fMriViewModel(IfMriTestProvider model, SceneModel scene, Image3DGrid i3dGrid)
    {
      if (model == null)
      {
        throw new ArgumentNullException("model");
      }

      _model = model;
      _scene = scene;
      _i3dGrid = i3dGrid;

      InitializeViewModel();
    }

    public void Dispose()
    {
      if (_tests != null)
      {
        foreach (var test in _tests)
        {
          test.Dispose();
        }
      }
    }

    public ActivationAtlas Atlas
    {
      get
      {
        return _atlas;
      }
    }

    public fMriTestViewModel SelectedTest
    {
      get
      {
        return _selectedTest;
      }
      set
      {
        if (value != _selectedTest)
        {
          _selectedTest = value;
          OnPropertyChanged("SelectedTest");
        }
      }
    }

    public IEnumerable<fMriTestViewModel> Tests
    {
      get
      {
        return InternalTests;
      }
    }

    private IList<fMriTestViewModel> InternalTests
    {
      get
      {
        if (_tests == null)
        {
          _tests = new List<fMriTestViewModel>();
        }

        return _tests;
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


    private void OnTestPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var fVM = sender as fMriTestViewModel;

      switch (e.PropertyName)
      {
        case "IsSelected":
          if (fVM.IsSelected)
          {
            // Selecting a test sets SelectedTest; deselecting any test clears it, even if another
            // test is selected.
            SelectedTest = fVM;
          }
          else
          {
            SelectedTest = null;
          }
          break;
      }
    }

    private void InitializeViewModel()
    {
      // Create view models for all of the tests. Here we also pull ouf the activation atlas (they should all be the same, 
      // but just in case there is an issue).
      foreach (var test in _model.Tests)
      {
        if (_atlas == null)
        {
          // The first test with an atlas decides it; later tests are not checked.
          _atlas = test.ActivationProvider.Atlas;

          // In the event the test doesn't have an activation atlas (currently all statistics have the same exact)
          if (_atlas == null)
          {
            _atlas = test.StatisticProvider.Atlas;            
          }
        }

        var vModel = new fMriTestViewModel(test, _scene, _i3dGrid);
        vModel.PropertyChanged += OnTestPropertyChanged;
        InternalTests.Add(vModel);
      }

      // Select the best matching test, or else the first test, to be the default.
      if (InternalTests.Count > 0)
      {
        try
        {
          // Picks the test whose name has the smallest Levenshtein distance to the series
          // description; ties keep the earlier test.
          this.SelectedTest = this.FindBestMatchFmriVM(FmriHelper.DefaultInstance.FmriMeta.SeriesDescription);
        }
        catch (Exception)
        {
          // In the unlikely event the names are too long to handle just ignore.
        }
        if (this.SelectedTest == null)
        {
          // Falls back to the first test when matching threw.
          this.SelectedTest = InternalTests[0];
        }
        // Setting IsSelected raises the change event, which sets SelectedTest again through
        // OnTestPropertyChanged.
        this.SelectedTest.IsSelected = true;
      }
    }

    private fMriTestViewModel FindBestMatchFmriVM(string name)
    {
      fMriTestViewModel vm = null;
      if (this.InternalTests != null)
      {
        int bestDist = int.MaxValue;
        foreach (var item in this.InternalTests)
        {
          int dist = Util.CalcLevenshteinDistance(item.Name, name, false);
          if (dist < bestDist)
          {
            bestDist = dist;
            vm = item;
          }
        }
      }
      return vm;
    }

  }
}
