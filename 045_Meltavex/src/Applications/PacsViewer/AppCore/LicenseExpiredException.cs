/*
 * Exception type for an expired license, carrying only a message.
 */
using System;

namespace Meltavex.Applications.PacsViewer.AppCore
{
	class LicenseExpiredException : ApplicationException
	{
		public LicenseExpiredException(string msg)
			: base(msg)
		{
		}
	}
}
