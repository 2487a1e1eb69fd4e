/*
 * Gives commands what they query at run time: active objects of a type, license, permission and
 * quality checks, and a context-changed notification.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICommandContext
	{
		IEnumerable<T> GetActiveObjects<T>() where T : class;
		bool HasLicense( string name );
		bool HasPermission( string name );
		bool IsQualityOK( CodeQuality quality );
		void OnContextChanged();
		event EventHandler ContextChanged;
	}
}
