/*
 * Fills a ListViewEx with the critical findings defined in the findings service, one row per
 * finding name. AddItems clears the list and asks GetCriticalFindingsUsage for a dictionary that
 * maps each name to a count, with every count set to zero. It wraps each entry in a
 * CriticalFindingListItem, whose second column shows the count. Finally it installs the nested
 * Comparer as the list's sorter.
 */
using Meltavex.Applications.PacsViewer;
using Meltavex.Instrumentation;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.AppCore
{
	internal class CriticalFindings
	{
		/// <summary>
		/// A list row whose text is the finding name and whose added subitem holds the count; Value
		/// returns that count as a string.
		/// </summary>
		public class CriticalFindingListItem : ListViewItem
		{
			private int _value = -1;
			private int _userID = -1;
			private bool _canModify = true;

			public CriticalFindingListItem(int value, string finding)
			{
				this._value = value;
				this.Text = finding;

				this.SubItems.Add(new ListViewItem.ListViewSubItem(this, value.ToString()));
			}

			public string Value
			{
				get
				{
					return _value.ToString();
				}
			}

			public bool CanModify
			{
				get
				{
					return _canModify;
				}
				set
				{
					_canModify = value;
				}
			}

			public int UserID
			{
				get
				{
					return this._userID;
				}
				set
				{
					this._userID = value;
				}
			}

			public class Comparer : ListViewItemComparer
			{
				public Comparer(int initialColumn, bool initialAscending)
					: base(initialColumn, initialAscending)
				{
				}

				protected override int CompareColumn(ListViewItem x, ListViewItem y, int column, bool ascending)
				{
					// Column 1 compares the two Value strings with String.Compare and negates the
					// result when descending; every other column falls through to the base
					// comparer.
					if (column == 1)
					{
						CriticalFindingListItem criticalFindingListItemX = x as CriticalFindingListItem;
						CriticalFindingListItem criticalFindingListItemY = y as CriticalFindingListItem;
						return (ascending ? +1 : -1) * ((String.Compare((criticalFindingListItemX).Value, (criticalFindingListItemY).Value)));
					}

					return base.CompareColumn(x, y, column, ascending);
				}
			}
		}

		private static Dictionary<string, int> GetCriticalFindingsUsage(DataSource dataSource)
		{
			Dictionary<string, int> criticalFindingsUsageDictionary = new Dictionary<string, int>();

			try
			{
				IFindingsData findingsService = dataSource.GetMeltavexServiceInterface<IFindingsData>();
				List<CriticalFinding> criticalFindings = findingsService.ReadDefinedCriticalFindings();
				foreach (CriticalFinding criticalFinding in criticalFindings)
				{
					// Dictionary.Add throws on a repeated name, and the catch below then returns
					// the names added so far without the rest.
					criticalFindingsUsageDictionary.Add(criticalFinding.Name, 0);
				}
			}
			catch (Exception ex)
			{
				// A failure is logged with the exception message, and an empty or partial
				// dictionary is returned instead of an exception.
				Logging.Default.Notify(Strings.CriticalFindings001, ex.Message);
			}

			return criticalFindingsUsageDictionary;
		}

		internal static void AddItems(ListViewEx listView, DataSource dataSource)
		{
			// Clearing first makes repeated calls replace the rows rather than append to them.
			listView.Items.Clear();
			// Determine the use of each Critical Finding.
			Dictionary<string, int> criticalFindingsUsage = CriticalFindings.GetCriticalFindingsUsage(dataSource);

			// Add all Critical Findings and their usages to the ListViewItems.
			foreach (string criticalFinding in criticalFindingsUsage.Keys)
			{
				CriticalFindingListItem listItem = new CriticalFindingListItem(
					criticalFindingsUsage[criticalFinding],
					criticalFinding);

				listView.Items.Add(listItem);
			}

			// The sorter starts on column 0 with ascending set to false.
			listView.ListViewItemSorter = new CriticalFindingListItem.Comparer(0, false);
		}
	}
}
