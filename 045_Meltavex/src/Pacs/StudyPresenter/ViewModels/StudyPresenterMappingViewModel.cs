/*
 * Pairs one modality string with the plug-in factory view model chosen to present it, as an item
 * of the mapping list; every setter raises PropertyChanged only when the new value differs.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.StudyPresenter.ViewModels
{
  internal sealed class StudyPresenterMappingViewModel : Model, ISelectable
  {
    private bool _isSelected;

    private String _modality = String.Empty;

    private PlugInFactoryViewModel<IStudyPresenterFactory> _pluginFactory;


    /// <summary>
    /// Leaves Modality as an empty string and StudyPresenterFactory as null until they are set.
    /// </summary>
    public StudyPresenterMappingViewModel()
    {
    }


    public StudyPresenterMappingViewModel( String             modality,
                                           PlugInFactoryViewModel<IStudyPresenterFactory> pluginFactory )
    {
      // Values are stored directly without raising PropertyChanged, and a null modality stays null
      // instead of falling back to the empty default.
      _modality = modality;
      _pluginFactory = pluginFactory;
    }


    public bool IsSelected
    {
      set{ if( value != _isSelected ){ _isSelected = value; OnPropertyChanged( "IsSelected" ); } }

      get{ return _isSelected; }
    }


    public String Modality
    {
      set{ if( value != _modality ){ _modality = value; OnPropertyChanged("Modality"); } }

      get{ return _modality; }
    }


    public PlugInFactoryViewModel<IStudyPresenterFactory> StudyPresenterFactory
    {
      set{ if( value != _pluginFactory ){ _pluginFactory = value; OnPropertyChanged("StudyPresenterFactory"); } }

      get{ return _pluginFactory; }
    }
  }
}
