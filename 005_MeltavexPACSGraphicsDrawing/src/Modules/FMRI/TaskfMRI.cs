using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
	/// <summary>
	/// One block of an fMRI run: what is done (Description, Type) and for how many scans.
	/// </summary>
	[Serializable]
	public class TaskfMRI
	{
		public TaskfMRI()
		{
		}

		public TaskfMRI(string description, int duration, TaskType type)
		{
			Description = description;
			Duration = duration;
			Type = type;
		}

		/// <summary>
		/// A copy, so a block placed in a run can be changed apart from its template.
		/// </summary>
		public TaskfMRI(TaskfMRI other)
			: this(other.Description, other.Duration, other.Type)
		{
		}

		public string Description { get; set; }

		/// <summary>
		/// Length in scans.
		/// </summary>
		public int Duration { get; set; }

		public TaskType Type { get; set; }
	}
}
