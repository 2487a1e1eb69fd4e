// Stand-in for Devart's LINQ mapping base class (Devart.Data.Linq.Mapping.MappingSource), which
// no registry serves.
namespace Devart.Data.Linq.Mapping
{
	public abstract class MappingSource
	{
	}
}
