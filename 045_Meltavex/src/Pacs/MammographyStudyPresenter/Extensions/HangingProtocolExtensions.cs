/*
 * Renumbers a hanging protocol's presentation groups. Enabled groups, taken in ascending Number
 * order, get 1, 2, 3 and so on, and every disabled group gets 0; for example, enabled groups
 * numbered 4 and 9 become 1 and 2.
 */
using System.Linq;
using Meltavex.Pacs.MammographyStudyPresenter.Models;

namespace Meltavex.Pacs.MammographyStudyPresenter.Extensions
{
	internal static class HangingProtocolExtensions
	{
		#region Public methods

		public static void RenumberPresentationGroups(this Models.HangingProtocol lhs)
		{
			var pgs = from o in lhs.PresentationGroupsSequence where o.Enabled orderby o.Number select o;

			uint num = 1;
			foreach (var o in pgs)
			{
				o.Number = num++;
			}

			foreach (var o in lhs.PresentationGroupsSequence.Except(pgs))
			{
				o.Number = 0;
			}
		}

		#endregion
	}
}
