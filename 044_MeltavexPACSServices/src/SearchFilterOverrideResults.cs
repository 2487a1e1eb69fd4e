/*
 * Plain property bag without data-contract attributes; nothing here checks or fills its values.
 */
using System;

namespace Meltavex.PACS.Services
{
	public class SearchFilterOverrideResults
	{
		public bool AllowStudies { get; set; }
		public string BlockedReason { get; set; }
		public TimeSpan[] AllowedTimes { get; set; }
		public bool IsWeekday { get; set; }
		public string Error { get; set; }
	}
}
