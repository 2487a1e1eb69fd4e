/*
 * Carries mammography layout item view models and renders them as a one-line log string, in the
 * same form as the general layout item message.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.HangingProtocols
{
    public class HPMammoItemsMessage
    {
        public List<HpMammoLayoutItemViewModel> HpMammoLayoutItemViewModels;

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Hp Layout Items Message ");

            if (HpMammoLayoutItemViewModels != null)
            {
                builder.Append(string.Format("Count = {0} ", HpMammoLayoutItemViewModels.Count));
                foreach (var item in HpMammoLayoutItemViewModels)
                {
                    // The number printed under the HPSeriesStudyNumber label is each item's panel
                    // image layout image number. Every link in that chain must be non-null, or
                    // this throws.
                    builder.Append(string.Format("HPSeriesStudyNumber = {0} ", item.MammoPanelImage.HpPanelImage.HpLayoutImageNumber));
                }
            }
            else
            {
                // A null list is reported in the text; an empty list prints Count = 0.
                builder.Append("Warning: Collection is NULL");
            }

            return builder.ToString();
        }
    }
}
