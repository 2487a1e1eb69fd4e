/*
 * Publishes the series study presenter as a plug-in. It identifies itself with a fixed GUID and a
 * localized name and description, and builds presenter adapters over the module's Unity container.
 * Presenter settings are forwarded to the hanging protocol manager service resolved from that
 * container. When settings are assigned, the factory subscribes to their change notifications, so
 * a later replacement of ClassicPresenterSettings also reaches the manager service. Settings
 * editing runs the same edit-settings command that the module places in its menus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Practices.Unity;

using Meltavex.Applications.PacsViewer;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.SeriesStudyPresenter
{
    internal sealed class SeriesStudyPresenterFactory
        : IStudyPresenterFactory
    {
        // Constructor //////////////////////////////////////////////////

        public SeriesStudyPresenterFactory(
            IUnityContainer serviceProvider)
        {
            // There is no null check here, yet every settings assignment, adapter creation and
            // EditSettings call resolves services from this container.
            _serviceProvider = serviceProvider;
        }

        // IPlugInFactory ///////////////////////////////////////////////

        Guid IPlugInFactory.UID
        {
            get
            {
                return Uid;
            }
        }

        string IPlugInFactory.Name
        {
            get
            {
                return Strings.SeriesStudyPresenterName;
            }
        }

        string IPlugInFactory.Description
        {
            get
            {
                return Strings.SeriesStudyPresenterDescription;
            }
        }

        Image IPlugInFactory.Image
        {
            get
            {
                return null;
            }
        }

        StudyPresenterSettings IStudyPresenterFactory.StudyPresenterSettings
        {
            get
            {
                return _settings;
            }

            set
            {
                // The handler is detached from the old object before it is attached to the new
                // one, so reassigning the same instance leaves exactly one handler subscribed.
                if (_settings != null)
                {
                    _settings.PropertyChanged -= OnStudyPresenterSettingsPropertyChanged;
                }

                if ((_settings = value) != null)
                {
                    _settings.PropertyChanged += OnStudyPresenterSettingsPropertyChanged;
                }

                // Pushed on every assignment, including null, so the manager service never keeps
                // classic settings from a settings object that is no longer attached.
                _serviceProvider.Resolve<Interfaces.IHangingProtocolManagerService>().Settings = _settings == null
                    ? null
                    : _settings.ClassicPresenterSettings;
            }
        }

        IStudyPresenterAdapter IPlugInFactory<IStudyPresenterAdapter>.CreateInstance()
        {
            // Each call returns a new adapter, and all adapters share the one container.
            return new SeriesStudyPresenterAdapter(_serviceProvider);
        }

        object IPlugInFactory.CreateInstance()
        {
            // The untyped entry point delegates to the typed one, so both produce the same kind of
            // adapter.
            return ((IPlugInFactory<IStudyPresenterAdapter>)this).CreateInstance();
        }

        void IStudyPresenterFactory.EditSettings()
        {
            var hangingProtocolManagerService = _serviceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();
            var hangingProtocolGeneratorService = _serviceProvider.Resolve<Meltavex.Pacs.HangingProtocol.IHangingProtocolGeneratorService>();
            var command = new Commands.EditSettingsCommand(hangingProtocolManagerService, hangingProtocolGeneratorService);
            // The command is built fresh for each call and runs with no parameter.
            command.Execute(null);
        }

        // Event Handlers ///////////////////////////////////////////////

        private void OnStudyPresenterSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a replacement of ClassicPresenterSettings is forwarded. Changes to other
            // properties of the settings object are ignored here.
            switch (e.PropertyName)
            {
                case "ClassicPresenterSettings":
                    _serviceProvider.Resolve<Interfaces.IHangingProtocolManagerService>().Settings = _settings.ClassicPresenterSettings;
                    break;
            }
        }

        // Data /////////////////////////////////////////////////////////

        private IUnityContainer _serviceProvider;

        private StudyPresenterSettings _settings;

        /// <summary>
        /// Fixed identity returned through IPlugInFactory.UID.
        /// </summary>
        private static readonly Guid Uid = new Guid("{CE741E2E-5E96-431D-8CC6-9C41735B7CA5}");
    }
}
