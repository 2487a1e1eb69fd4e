using Meltavex.Pacs.Documents;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Shared static flags for the whole application. The instance constructor has no effect on
	/// them.
	/// </summary>
	public class Globals
	{
		private static bool utilizationFeedbackRequired;
		private static bool isStudyFormActive;



		public Globals()
		{

		}

		

		/// <summary>
		/// Gets or sets a value indicating whether [utilization feedback required].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [utilization feedback required]; otherwise, <c>false</c>.
		/// </value>
		public static bool UtilizationFeedbackRequired
		{
			get { return utilizationFeedbackRequired; }
			set { utilizationFeedbackRequired = value; }
		}

		/// <summary>
		/// This is a plain stored value and nothing else. Nothing here sets or clears it
		/// automatically.
		/// </summary>
		public static bool IsStudyFormActive
		{
			get { return isStudyFormActive; }
			set { isStudyFormActive = value; }
		}

	}
}
