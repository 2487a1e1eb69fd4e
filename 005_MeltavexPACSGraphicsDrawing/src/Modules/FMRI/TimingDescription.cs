using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
	/// <summary>
	/// The timing of an fMRI run: which task each scan belongs to, from the blocks of Lists.TestList.
	/// </summary>
	public class TimingDescription
	{
		/// <summary>
		/// File name of the saved description in TimingDescDialog.DefaultPath.
		/// </summary>
		public static string DefaultName = "TimingDescription.xml";

		public TimingDescription()
		{
		}

		public TimingDescription(TaskLists lists)
		{
			Lists = lists;
		}

		public TaskLists Lists { get; set; }

		/// <summary>
		/// Loads the saved description; without one, the task list offers one task of each type.
		/// </summary>
		public void InitDefaultTD()
		{
			Lists = (TaskLists)TimingDescDialog.FromResource(typeof(TaskLists), DefaultName);
			if (Lists.TaskList.Count == 0)
			{
				foreach (TaskType type in Enum.GetValues(typeof(TaskType)))
				{
					Lists.TaskList.Add(new TaskfMRI(type.ToString(), 1, type));
				}
			}
		}

		/// <summary>
		/// The number of scans the run covers.
		/// </summary>
		public int UpdateTotal()
		{
			return Lists == null ? 0 : Lists.TestList.Sum(t => t.Duration);
		}

		/// <summary>
		/// The block of every scan, in order.
		/// </summary>
		private IEnumerable<TaskfMRI> Scans()
		{
			foreach (TaskfMRI block in Lists.TestList)
			{
				for (int i = 0; i < block.Duration; i++)
				{
					yield return block;
				}
			}
		}

		/// <summary>
		/// One row per scan and one column per distinct task description (in the order of first
		/// use): 1 where the scan belongs to that task.
		/// </summary>
		public byte[,] CalculateByteArray()
		{
			var scans = Scans().ToList();
			var names = scans.Select(s => s.Description).Distinct().ToList();
			var result = new byte[scans.Count, names.Count];
			for (int i = 0; i < scans.Count; i++)
			{
				result[i, names.IndexOf(scans[i].Description)] = 1;
			}
			return result;
		}

		/// <summary>
		/// The scan indices whose task is not of the type left out.
		/// </summary>
		public int[] GetFilteredIndices(TaskType leftOut)
		{
			return Scans().Select((block, index) => new { block, index })
				.Where(s => s.block.Type != leftOut)
				.Select(s => s.index)
				.ToArray();
		}

		/// <summary>
		/// The values of the scans that are not IGNORE.
		/// </summary>
		public static double[] FilterTimingDescData(double[] original, TimingDescription td)
		{
			return td.GetFilteredIndices(TaskType.IGNORE).Where(i => i < original.Length).Select(i => original[i]).ToArray();
		}
	}
}
