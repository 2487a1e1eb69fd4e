using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
	/// <summary>
	/// The saved form of a timing description: the tasks to choose from (TaskList) and the run
	/// built from them, block after block (TestList).
	/// </summary>
	[Serializable]
	public class TaskLists
	{
		public TaskLists()
		{
			TaskList = new List<TaskfMRI>();
			TestList = new List<TaskfMRI>();
		}

		public List<TaskfMRI> TaskList { get; set; }

		public List<TaskfMRI> TestList { get; set; }
	}
}
