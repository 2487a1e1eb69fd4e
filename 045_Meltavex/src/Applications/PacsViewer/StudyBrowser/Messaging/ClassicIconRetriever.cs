/*
 * Answers the study browser's request for a class icon by writing the bitmap into the request
 * message itself rather than sending a reply. The name is trimmed of any prefix, the size is
 * mapped to small or large, and then the bitmap is looked up.
 */
using System.Diagnostics;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    public static class ClassicIconRetriever
    {
        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RetrieveClassIcon, OnRetrieveClassIcon);
        }

        private static void OnRetrieveClassIcon(object obj)
        {
            var iconInfo = obj as ClassIconMessage;
            if (iconInfo != null)
            {
                //Classic DX_EXPORTERS does not use a combination key in the names of the CR and DX "_" ("CR_SubmitAdvanced" versus the expected "SubmitAdvanced")
                var index = iconInfo.Name.IndexOf("_", System.StringComparison.Ordinal);
                if (index != -1)
                {
                    Debug.WriteLine("Old Mode Detected, no '_' should exist in the icon name " + iconInfo.Name);
                    // Only the text after the first underscore is kept, so "A_B_C" becomes "B_C".
                    iconInfo.Name = iconInfo.Name.Substring(index + 1);
                }

                var iconSize = BitmapSize.Small;
                // Only a size of exactly 16 maps to Small; 24, 32 or 0 all get Large.
                if (iconInfo.Size != 16) iconSize = BitmapSize.Large;

                iconInfo.IconBitmap = Bitmaps.GetBitmap(iconInfo.Name, iconInfo.Disabled, iconSize);
            }
        }
    }
}
