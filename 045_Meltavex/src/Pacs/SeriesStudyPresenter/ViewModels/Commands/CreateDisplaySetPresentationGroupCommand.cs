using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.SeriesStudyPresenter.WinForms;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
  /// <summary>
  /// A command which supports the creation of a new display set presentation
  /// group.
  /// </summary>
  internal sealed class CreateDisplaySetPresentationGroupCommand : Command
  {
    /// <summary>
    /// Holds the service provider in which services can be resolved.
    /// </summary>
    private IUnityContainer _serviceProvider;

    /// <summary>
    /// Holds a reference to the hanging protocol to which the display
    /// presentation group will be added.
    /// </summary>
    private HangingProtocolViewModel _hangingProtocol;

    /// <summary>
    /// Holds the callback to execute after the creation of the display set
    /// presentation group.
    /// </summary>
    private Action<DisplaySetPresentationGroupPair> _callback;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="CreateDisplaySetPresentationGroupCommand"/> class.
    /// </summary>
    /// <param name="serviceProvider">
    /// The service provider in which services can be resolved.
    /// </param>
    /// <param name="hangingProtocol">
    /// The hanging protocol to which the display presentation group will be
    /// added.
    /// </param>
    /// <param name="callback">
    /// A callback to execute after the display set presentation group is
    /// successfully created.
    /// </param>
    public CreateDisplaySetPresentationGroupCommand(
      IUnityContainer serviceProvider,
      HangingProtocolViewModel hangingProtocol,
      Action<DisplaySetPresentationGroupPair> callback)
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
      _callback = callback;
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
        return (App.Instance.IsAuthorized<Security.Permission>(Security.Permission.EditHardCopiesAndHanging)) || (App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.EditHangingProtocols));
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="state">
    /// The command state.
    /// </param>
    protected override void OnExecute(object state)
    {
      var hangingProtocolGenerator = _serviceProvider.Resolve<IHangingProtocolGeneratorService>();
      var presentationGroupManager = _serviceProvider.Resolve<IHangingProtocolManagerService>();
      // The modality is taken from the first definition that names one; if none does, null is
      // passed to the generator.
      var modality =
        (from o in _hangingProtocol.Model.DefinitionSequence
         select o.Modality).FirstOrDefault(o => !String.IsNullOrWhiteSpace(o));

      var displaySetPresentationGroup = 
        hangingProtocolGenerator.GeneratePresentationGroup(modality);
      // The pair is built before the dialog opens, but it is only added to the protocol when the
      // user confirms.
      var displaySetPresentationGroupPair = new DisplaySetPresentationGroupPair
        {
          Number = (uint)(_hangingProtocol.Model.LayoutsSequence.Count + 1),

          SingleStudyLayout = _hangingProtocol.InMultiLightboxMode ?
            displaySetPresentationGroup.Clone() : displaySetPresentationGroup,

          MultiStudyLayout = _hangingProtocol.InMultiLightboxMode ?
            displaySetPresentationGroup : null
        };

      var dicomFiles = state as IEnumerable<DicomFileDocument>;

      // No owner form is passed to the dialog here, unlike in the edit command.
      var form = new EditDisplaySetPresentationGroupForm(presentationGroupManager, null)
      {
        DataContext = new PresentationGroupViewModel(displaySetPresentationGroup),
        ReferenceFiles = dicomFiles,
        Text = Strings.EditDisplaySetPresentationGroupCommandName
      };

      if (form.ShowDialog() == DialogResult.OK)
      {
        // Cancelling the dialog discards the generated layout and leaves the protocol unchanged.
        _hangingProtocol.Model.LayoutsSequence.Add(
          displaySetPresentationGroupPair);

        if (_callback != null)
        {
          _callback.Invoke(displaySetPresentationGroupPair);
        }
      }
    }
  }
}
