/*
 * Adds a name and description to the WPF ICommand interface.
 */
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface INamedCommand : ICommand
	{
		string Name { get; }
		string Description { get; }
	}
}
