/*
 * Adapts a dictation plugin, chosen by provider name, to the viewer's IDictationProvider
 * interface. Each call looks the plugin up again through PluginManager and forwards to it. When no
 * loaded plugin matches, it shows an error message box naming the provider instead.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using Meltavex.Libraries.Viewer.Extensions.Dictation;
using Meltavex.Pacs.Plugins.Interfaces;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Wrappers
{
    public class DictationPluginWrapper : IDictationProvider
    {
        private string _dictationPluginName;

        public DictationPluginWrapper(string dictationPluginName)
        {
            _dictationPluginName = dictationPluginName;
        }

        public void Dictate(Hashtable studyParameters)
        {
            // STUDYUID must be present, because a missing key yields null and ToString throws. The
            // value is replaced by its string form before the plugin sees it.
            studyParameters["STUDYUID"] = studyParameters["STUDYUID"].ToString();
            var dictation = GetDictationPlugin();
            if (dictation != null)
            {
                dictation.Dictate(studyParameters);
                return;
            }
            MessageBox.Show(string.Format(Strings.DictationPluginNotLoaded, Strings.DictateTo, _dictationPluginName), Strings.Error);
        }

        public void Initialize()
        {
            var dictation = GetDictationPlugin();
            if (dictation != null)
            {
                dictation.InitializeDictation();
                return;
            }
            MessageBox.Show(string.Format(Strings.Initialize, Strings.DictateTo, _dictationPluginName), Strings.Error);
        }

        public void TearDown()
        {
            var dictation = GetDictationPlugin();
            if (dictation != null)
            {
                dictation.TearDownDictation();
                return;
            }
            MessageBox.Show(string.Format(Strings.Deinitialize, Strings.DictateTo, _dictationPluginName), Strings.Error);
        }

        private IDictationPlugin GetDictationPlugin()
        {
            // Compares the upper-cased ProviderName with the stored name exactly as given, so a
            // match needs _dictationPluginName in upper case; the first match wins.
            return PluginManager.Instance.GetImplementingPlugins<IDictationPlugin>().FirstOrDefault(plugin => plugin.ProviderName.ToUpper() == _dictationPluginName);
        } 
    }
}
