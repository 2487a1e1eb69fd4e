using System.Windows;
using Meltavex.Applications.PacsViewer.Properties;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Libraries.Drawing;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Pacs.Plugins.Interfaces.StudyStatusChanged;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
	/// <summary>
	/// Pairs a plugin with the kind of study operation it started.
	/// </summary>
	public class PluginInitiatedStudyOperation
	{
		public IMeltavexPlugin Plugin;
		public PluginStudyOperationType OperationType;
	}
}
