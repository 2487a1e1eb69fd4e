/*
 * A command whose appearance and execution both depend on the supplied context.
 */
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IMeltavexCommand : IMeltavexCommandProperties
	{
		CommandAppearance GetAppearance( ICommandContext context );
		ICommandResult Execute( ICommandContext context );
	}
}
