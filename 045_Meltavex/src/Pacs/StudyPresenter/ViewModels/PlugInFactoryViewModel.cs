/*
 * Shows one plug-in factory to the UI. UID, Description and Image are read through to the wrapped
 * factory on every get, while Name is copied once in the constructor. IsSelected is view state
 * held only here.
 */
using System;
using System.Drawing;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.StudyPresenter.ViewModels
{
  internal class PlugInFactoryViewModel< T > : ViewModel< T >, ISelectable where T : IPlugInFactory
  {
    private bool _isSelected;

    
    public PlugInFactoryViewModel( T model ) : base( model )
    {
      Name = Model.Name;
    }


    public Guid UID
    {
      get { return Model.UID; }
    }


    public String Description
    {
      get { return Model.Description; }
    }


    public Image Image
    {
      get{ return Model.Image; }
    }


    public bool IsSelected
    {
      get{ return _isSelected; }
      set
      {
        // Raising only on a real change means setting the same value twice fires one notification.
        if( value != _isSelected )
        {
          _isSelected = value;
          OnPropertyChanged( "IsSelected" );
        }
      }
    }

    public override String ToString()
    {
      return Name;
    }
  }
}
