/*
 * Describes a command's fixed properties: key, default path, group, name, description, Bitmap16
 * and Bitmap48 images, quality stage, and required licenses and permissions.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IMeltavexCommandProperties
	{
		string Key { get; }
		IEnumerable<string> DefaultPath { get; }
		string Group { get; }
		string Name { get; }
		string Description { get; }
		Image Bitmap16 { get; }
		Image Bitmap48 { get; }
		CodeQuality Quality { get; }
		IEnumerable<string> RequiredLicenses { get; }
		IEnumerable<string> RequiredPermissions { get; }
	}
}
