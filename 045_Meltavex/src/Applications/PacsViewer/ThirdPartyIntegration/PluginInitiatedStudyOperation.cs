/*
 * Pairs a plugin with the kind of study operation it started; two public fields, no behavior.
 */
using System.Windows;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.Plugins.Interfaces;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
	public class PluginInitiatedStudyOperation
	{
		public IMeltavexPlugin Plugin;
		public PluginStudyOperationType OperationType;
	}
}
