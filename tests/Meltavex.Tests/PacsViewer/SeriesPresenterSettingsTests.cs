using System;
using System.Collections.Generic;
using System.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using Xunit;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The series presenter's Settings write through to the classic presenter preferences and
    /// announce a change only when the value really changes.
    /// </summary>
    public class SeriesPresenterSettingsTests
    {
        // Settings is internal to the library; it is made as the presenter factory makes it.
        private static object CreateSettings(ClassicPresenterPreferences preferences)
        {
            Type type = typeof(ClassicPresenterPreferences).Assembly.GetType("Meltavex.Pacs.SeriesStudyPresenter.Settings", true);
            return Activator.CreateInstance(type, new object[] { preferences });
        }

        [Fact]
        public void SettingAutoSaveWritesThroughAndNotifiesOnlyOnChange()
        {
            var preferences = new ClassicPresenterPreferences();
            object settings = CreateSettings(preferences);
            var changed = new List<string>();
            ((INotifyPropertyChanged)settings).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var property = settings.GetType().GetProperty("AutoSaveSeriesDescriptionWhenSavingHangingProtocol");

            property.SetValue(settings, false);
            Assert.Empty(changed);

            property.SetValue(settings, true);
            Assert.True(preferences.AutoSaveSeriesDescriptionWhenSavingHangingProtocol);
            Assert.Equal(new[] { "AutoSaveSeriesDescriptionWhenSavingHangingProtocol" }, changed);
        }
    }
}
