/*
 * Builds mammography study presenter adapters from the Unity container passed in at construction,
 * and reports a fixed plug-in identity: a constant UID, localized name and description, and no
 * image. Assigning StudyPresenterSettings moves the PropertyChanged subscription from the old
 * settings object to the new one. Each adapter receives the MammoPresenterSettings of whatever
 * settings are assigned at the moment it is created, or null. EditSettings expects settings to
 * have been assigned first.
 */
using System;
using System.Drawing;
using System.Windows;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer;
using Meltavex.Pacs.MammographyStudyPresenter.Commands;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.MammographyStudyPresenter
{
    internal class MammographyStudyPresenterFactory : IStudyPresenterFactory
    {
        private IUnityContainer _serviceProvider;
        private StudyPresenterSettings _settings = null;
        private static Guid Uid = new Guid("{53EED73C-A892-4EEB-BCF1-A870CE3D15FB}");

        public MammographyStudyPresenterFactory(IUnityContainer serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        #region ImagingPlugInFactory Members

        Guid IPlugInFactory.UID
        {
            get { return Uid; }
        }

        string IPlugInFactory.Name
        {
            get { return Strings.MammographyStudyPresenterName; }
        }

        string IPlugInFactory.Description
        {
            get { return Strings.MammographyStudyPresenterDescription; }
        }

        Image IPlugInFactory.Image
        {
            get { return null; }
        }

        StudyPresenterSettings IStudyPresenterFactory.StudyPresenterSettings
        {
            get { return _settings; }
            set
            {
                // Unsubscribe from the outgoing settings first so a replaced object no longer
                // calls into this factory.
                if (_settings != null)
                {
                    _settings.PropertyChanged -= OnStudyPresenterSettingsPropertyChanged;
                }

                // Assigns and tests in one step; assigning null just clears the field and leaves
                // nothing subscribed.
                if ((_settings = value) != null)
                {
                    _settings.PropertyChanged += OnStudyPresenterSettingsPropertyChanged;
                }
            }
        }

        IStudyPresenterAdapter IPlugInFactory<IStudyPresenterAdapter>.CreateInstance()
        {
            // Settings are read at creation time, so assigning new settings later does not change
            // the Settings already handed to adapters created earlier.
            return new MammographyStudyPresenterAdapter(_serviceProvider) { Settings = _settings == null ? null : _settings.MammoPresenterSettings };
        }

        object IPlugInFactory.CreateInstance()
        {
            // Goes through the generic interface so both CreateInstance entry points return the
            // same kind of adapter.
            return (this as IPlugInFactory<IStudyPresenterAdapter>).CreateInstance();
        }

        void IStudyPresenterFactory.EditSettings()
        {
            // Reads MammoPresenterSettings from the assigned settings object, so a null
            // StudyPresenterSettings throws here.
            var cmd = new EditSettingsCommand(((IStudyPresenterFactory)this).StudyPresenterSettings.MammoPresenterSettings);
            cmd.Execute(null);
        }

        private void OnStudyPresenterSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MammoPresenterSettings":
                    break;
            }
        }
        #endregion
    }

}
