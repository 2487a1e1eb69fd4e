/*
 * Gives plugins control over the viewer's lifetime and screen lock. Exit queues the study
 * browser's exit command on the UI thread. Secure and Unlock pair up to hide every window behind a
 * modal AutomationSecureDialog and later bring them back.
 */
using System;
using System.Collections;
using Meltavex.Instrumentation;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Epic;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Callbacks
{
    [Serializable]
    public class PacsViewerPluginCallback : PluginRefObject, IPacsViewerPluginCallback
    {
        #region Variables

        /// <summary>
        /// Non-null only between Secure and Unlock, which is how the class knows the viewer is
        /// locked.
        /// </summary>
        private AutomationSecureDialog _automationSecureDlg;

        #endregion
        #region Callbacks

        public void Exit()
        {
            App.Instance.UIDispatcher.BeginInvoke(new Action(CommandProcessor.StudyBrowser_Exit));
        }

        public void GetPacsViewerSettings(IDictionary viewerSettings)
        {
        }

        public void Secure(string nameOfAppWhoLocked)
        {
            // A second Secure while locked is ignored, so the dialog keeps the first caller's
            // name.
            if (_automationSecureDlg == null)
            {
                _automationSecureDlg = new AutomationSecureDialog(nameOfAppWhoLocked);
                
                // Queued without waiting; ShowDialog keeps this dispatcher callback running until
                // the dialog is closed.
                App.Instance.UIDispatcher.BeginInvoke(new Action(() =>
                                                                     {
                                                                         App.Instance.HideAllWindows();
                                                                         _automationSecureDlg.ShowDialog();
                                                                     }));
            }
        }

        public void Unlock()
        {
            if (_automationSecureDlg != null)
            {
                _automationSecureDlg.Close();
                
                App.Instance.UIDispatcher.BeginInvoke(new Action(() => App.Instance.ShowAllWindows()));

                // Cleared so the next Secure builds a fresh dialog.
                _automationSecureDlg = null;
            }
        }
        #endregion
    }
}
