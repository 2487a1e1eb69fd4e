// Part of the stand-in for Devart's LinqConnect (Devart.Data.Linq): what DataContext asks of
// each of its tables when changes are submitted.
namespace Devart.Data.Linq
{
	internal interface ITable
	{
		void SubmitChanges();
	}
}
