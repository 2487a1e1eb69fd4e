/*
 * Carries hanging protocol layout item view models and renders them as a one-line log string.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.HangingProtocolMessages
{
    public class HPLayoutItemsMessage
    {
        public List<HPLayoutItemViewModel> HPLayoutItemViewModels;

        public override string ToString()
        {
            // With two items numbered 1 and 3, the text is "Hp Layout Items Message Count = 2
            // HPSeriesStudyNumber = 1 HPSeriesStudyNumber = 3 ", ending in a trailing space.
            var builder = new StringBuilder();
            builder.Append("Hp Layout Items Message ");

            if (HPLayoutItemViewModels != null)
            {
                builder.Append(string.Format("Count = {0} ", HPLayoutItemViewModels.Count));
                foreach (var item in HPLayoutItemViewModels)
                {
                    builder.Append(string.Format("HPSeriesStudyNumber = {0} ", item.HpSeriesStudyNumber));
                }
            }
            else
            {
                // A null list is reported in the text instead of throwing; an empty list prints
                // Count = 0.
                builder.Append("Warning:  Collection is NULL");
            }

            return builder.ToString();
        }
    }
}
