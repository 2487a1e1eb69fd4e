using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.WinForms;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
  /// <summary>
  /// A command which supports editing a display set presentation group to a
  /// hanging protocol.
  /// </summary>
  internal sealed class EditDisplaySetPresentationGroupCommand : Command
  {
    /// <summary>
    /// Holds the service provider in which services can be resolved.
    /// </summary>
    private IUnityContainer _serviceProvider;

    /// <summary>
    /// Holds a reference to the hanging protocol which contains the display
    /// set presentation group to edit.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="EditDisplaySetPresentationGroupCommand"/> class.
    /// </summary>
    /// <param name="serviceProvider">
    /// The service provider in which services can be resolved.
    /// </param>
    /// <param name="hangingProtocol">
    /// The hanging protocol to which the display set presentation group should
    /// be added.
    /// </param>
    public EditDisplaySetPresentationGroupCommand(
      IUnityContainer serviceProvider,
      HangingProtocolViewModel hangingProtocol)
    {
      if (serviceProvider == null)
      {
        throw new ArgumentNullException("serviceProvider");
      }

      if (hangingProtocol == null)
      {
        throw new ArgumentNullException("hangingProtocol");
      }

      _serviceProvider = serviceProvider;
      _hangingProtocol = hangingProtocol;
      // The command listens for selection changes so that its enabled state follows the selected
      // group.
      _hangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
    }

    /// <summary>
    /// Releases resources used by the command.
    /// </summary>
    /// <param name="disposing">
    /// If true, release both managed and unmanaged resources; otherwise,
    /// release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_hangingProtocol != null)
        {
          _hangingProtocol.PropertyChanged -= OnHangingProtocolPropertyChanged;
          _hangingProtocol = null;
        }
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Called in response to a property changed event on a hanging protocol.
    /// </summary>
    /// <param name="sender">
    /// The hanging protocol raising the event.
    /// </param>
    /// <param name="e">
    /// A <see cref="PropertyChangedEventArgs"/> object that contains
    /// information about the event.
    /// </param>
    private void OnHangingProtocolPropertyChanged(
      object sender,
      PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "SelectedPresentationGroup":
        {
          RaiseCanExecuteChanged();
          break;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the command can execute.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    /// <returns>
    /// True if the command can execute; otherwise, false.
    /// </returns>
    protected override bool OnCanExecute(object state)
    {
        if (_hangingProtocol != null)
        {
            // Protocols named DOC or ECG cannot be changed by this command.
            if (_hangingProtocol.Name == "DOC" || _hangingProtocol.Name == "ECG")
            {
                return false;
            }
        }
        return (App.Instance.IsAuthorized<Security.Permission>(Security.Permission.EditHardCopiesAndHanging) || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.EditHangingProtocols)) && _hangingProtocol.SelectedPresentationGroup != null;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      var presentationGroupManager = _serviceProvider.Resolve<IHangingProtocolManagerService>();
      var dicomFiles = state as IEnumerable<DicomFileDocument>;
      // The dialog is bound directly to the selected group, so its edits apply to that group as
      // they are made.
      var form = new EditDisplaySetPresentationGroupForm(presentationGroupManager, Form.ActiveForm)
      {
        DataContext = _hangingProtocol.SelectedPresentationGroup,
        ReferenceFiles = dicomFiles,
        Text = Strings.EditDisplaySetPresentationGroupCommandName
      };

      if (form.ShowDialog() == DialogResult.OK)
      {
        // A confirmed edit clears the flag, and PresentationGroupPairViewModel then writes this
        // layout back into the model.
        _hangingProtocol.SelectedPresentationGroup.IsAutoGenerated = false;
      }
    }
  }
}
