/*
 * Extends IAsyncResult with a flag telling whether the command finished in error.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICommandResult : IAsyncResult
	{
		bool CompletedInError { get; }
	}
}
