/*
 * Holds the status of each data source, prints them for logs, and compares two snapshots by data
 * source name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Meltavex.Pacs.StudyBrowserView.Models.StatusBar;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.StatusBar
{
    public class DataSourcesStatus
    {
        public DataSourcesStatus()
        {
            // The list starts empty, so ToString and AreEqual can loop over it without a null
            // check.
            Statuses = new List<DataSourceStatus>();
        }

        public List<DataSourceStatus> Statuses { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Data Source Status Info:  ");

            foreach (var status in Statuses)
            {
                builder.Append(string.Format("{0} = {1}, ",
                    status.DataSourceName,
                    status.DataSourceStatusIcon));
            }

            // Strips the last ", ". With no statuses, the two spaces after the colon are removed
            // too, leaving "Data Source Status Info:".
            return builder.ToString().TrimEnd(',', ' ');
        }

        /// <summary>
        /// Compares names only, never icons: the counts must match and every current name must
        /// appear in the other list. For example, [A, B] against [A, C] fails on B, while [A, A]
        /// against [A, B] passes because each A is found.
        /// </summary>
        public bool AreEqual(DataSourcesStatus lastDataSourcesStatus)
        {
            if (lastDataSourcesStatus == null)
            {
                return false;
            }

            if (Statuses.Count != lastDataSourcesStatus.Statuses.Count)
            {
                return false;
            }

            // Loop though the current status, and look for a matching status from 
            //  the last status. If one is not found, then return false.
            foreach (var currentStatus in Statuses)
            {
                if(!lastDataSourcesStatus.Statuses.Any(lastStatus => currentStatus.DataSourceName == lastStatus.DataSourceName))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
