/*
 * Keeps an editable list of modality-to-study-presenter mappings in step with a dictionary that
 * maps each modality string to a presenter factory Guid. At construction, each dictionary entry
 * becomes a StudyPresenterMappingViewModel whose factory is found by UID among the available
 * presenter view models. The add, edit and remove commands are built on first access. Each
 * receives the dictionary and a private callback that updates the observable list; add and edit
 * also receive the available presenters. Dispose releases every mapping and command and drops the
 * shared references.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.StudyPresenter.ViewModels
{
  internal sealed class MapStudyPresentersViewModel : ViewModel<SerializableDictionary<String, Guid>>
  {
    /// <summary>
    /// Created lazily by InternalStudyPresenterMappings, so it may still be null when Dispose and
    /// DeinitializeModel run, and both allow for that.
    /// </summary>
    private IObservableList< StudyPresenterMappingViewModel > _studyPresenterMappings;
    private IObservableEnumerable< PlugInFactoryViewModel<Meltavex.Pacs.ViewerCore.IStudyPresenterFactory> > _availableStudyPresenters;
    private CommandViewModel _addStudyPresenterMappingCmd;
    private CommandViewModel _editStudyPresenterMappingCmd;
    private CommandViewModel _removeStudyPresenterMappingCmd;


    public MapStudyPresentersViewModel( SerializableDictionary<String, Guid> model, IObservableEnumerable< PlugInFactoryViewModel<Meltavex.Pacs.ViewerCore.IStudyPresenterFactory> > availableStudyPresenters )
      : base( model )
    {
      // Must be assigned before InitializeModel, because every lookup in AddStudyPresenterMapping
      // searches this sequence.
      _availableStudyPresenters = availableStudyPresenters;

      InitializeModel();
    }


    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        DeinitializeModel();

        if( _addStudyPresenterMappingCmd != null )
        {
          _addStudyPresenterMappingCmd.Dispose();
          _addStudyPresenterMappingCmd = null;
        }

        if( _editStudyPresenterMappingCmd != null )
        {
          _editStudyPresenterMappingCmd.Dispose();
          _editStudyPresenterMappingCmd = null;
        }

        if( _removeStudyPresenterMappingCmd != null )
        {
          _removeStudyPresenterMappingCmd.Dispose();
          _removeStudyPresenterMappingCmd = null;
        }

        // Nulling the fields makes a second Dispose skip the command branches; a getter read
        // afterwards would build a fresh object.
        _studyPresenterMappings = null;
        _availableStudyPresenters = null;
      }

      base.Dispose( disposing );
    }


    public IObservableEnumerable< StudyPresenterMappingViewModel > StudyPresenterMappings
    {
      get
      {
        return InternalStudyPresenterMappings;
      }
    }


    public CommandViewModel AddStudyPresenterMappingCommand
    {
      get
      {
        // Built once on first read; later reads return the same instance until Dispose resets the
        // field.
        if( _addStudyPresenterMappingCmd == null )
        {
          _addStudyPresenterMappingCmd = new CommandViewModel( new Pacs.StudyPresenter.Commands.AddStudyPresenterMappingCommand( _availableStudyPresenters, Model, AddStudyPresenterMapping ) );
          _addStudyPresenterMappingCmd.Name = Meltavex.Applications.PacsViewer.Strings.AddStudyPresenterMapCommandName;
          _addStudyPresenterMappingCmd.Description = Meltavex.Applications.PacsViewer.Strings.AddStudyPresenterMapCommandDescription;
        }

        return _addStudyPresenterMappingCmd;
      }
    }


    public CommandViewModel EditStudyPresenterMappingCommand
    {
      get
      {
        if( _editStudyPresenterMappingCmd == null )
        {
          // Unlike add, the edit command also receives the current mapping list, so it can work on
          // an existing mapping.
          _editStudyPresenterMappingCmd = new CommandViewModel( new Pacs.StudyPresenter.Commands.EditStudyPresenterMappingCommand( _availableStudyPresenters, Model, StudyPresenterMappings, EditStudyPresenterMapping ) );
          _editStudyPresenterMappingCmd.Name = Meltavex.Applications.PacsViewer.Strings.EditStudyPresenterMapCommandName;
          _editStudyPresenterMappingCmd.Description = Meltavex.Applications.PacsViewer.Strings.EditStudyPresenterMapCommandDescription;
        }

        return _editStudyPresenterMappingCmd;
      }
    }


    public CommandViewModel RemoveStudyPresenterMappingCommand
    {
      get
      {
        if( _removeStudyPresenterMappingCmd == null )
        {
          // Needs only the dictionary, the mapping list and the callback, with no available
          // presenters.
          _removeStudyPresenterMappingCmd = new CommandViewModel( new Pacs.StudyPresenter.Commands.RemoveStudyPresenterMappingCommand( Model, StudyPresenterMappings, RemoveStudyPresenterMapping ) );
          _removeStudyPresenterMappingCmd.Name = Meltavex.Applications.PacsViewer.Strings.RemoveStudyPresenterMapCommandName;
          _removeStudyPresenterMappingCmd.Description = Meltavex.Applications.PacsViewer.Strings.RemoveStudyPresenterMapCommandDescription;
        }

        return _removeStudyPresenterMappingCmd;
      }
    }


    private IObservableList< StudyPresenterMappingViewModel > InternalStudyPresenterMappings
    {
      get
      {
        // Creating the list on first use lets AddStudyPresenterMapping fill it straight from the
        // constructor through InitializeModel.
        if( _studyPresenterMappings == null )
        {
          _studyPresenterMappings = new ThreadSafeObservableCollection< StudyPresenterMappingViewModel >();
        }

        return _studyPresenterMappings;
      }
    }


    private void InitializeModel()
    {
      // The dictionary's key order sets the initial order of the mappings; an empty dictionary
      // leaves the list empty and not yet created.
      foreach( var modality in Model.Keys )
      {
        AddStudyPresenterMapping( modality, Model[ modality ] );
      }
    }


    private void DeinitializeModel()
    {
      // Reads the field rather than the property, so disposal never creates a list just to clear
      // it.
      if( _studyPresenterMappings != null )
      {
        foreach( var studyPresenterMapping in _studyPresenterMappings )
        {
          studyPresenterMapping.Dispose();
        }
        _studyPresenterMappings.Clear();
      }
    }


    private void AddStudyPresenterMapping( String modality, Guid studyPresenterID )
    {
      // SingleOrDefault yields null when no available factory has this UID, and the mapping then
      // holds a null factory; duplicate UIDs make it throw InvalidOperationException. For example,
      // entry "CT" with Guid G pairs with the single presenter whose UID is G.
      var pluginFactoryViewModel = _availableStudyPresenters.SingleOrDefault( o => o.UID == studyPresenterID );

      var mapping = new StudyPresenterMappingViewModel( modality, pluginFactoryViewModel );

      InternalStudyPresenterMappings.Add( mapping );
    }


    private void RemoveStudyPresenterMapping( StudyPresenterMappingViewModel mapping )
    {
      // Removing before disposal means observers of the list see the item gone before it is
      // disposed.
      InternalStudyPresenterMappings.Remove( mapping );
      mapping.Dispose();
    }


    private void EditStudyPresenterMapping( StudyPresenterMappingViewModel mapping )
    {
      // An edit is a remove followed by an add. The new mapping is rebuilt from the old mapping's
      // Modality and its factory UID, read after the old mapping was disposed, so
      // StudyPresenterFactory must be non-null.
      RemoveStudyPresenterMapping( mapping );
      AddStudyPresenterMapping( mapping.Modality, mapping.StudyPresenterFactory.UID );
    }
  }
}
