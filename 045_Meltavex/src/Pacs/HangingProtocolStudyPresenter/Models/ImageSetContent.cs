/*
 * Declares an empty internal sealed class that has no fields, properties or methods.
 */
namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Models
{
	internal sealed class ImageSetContent
	{

	}
}
