namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Used where float rounding makes exact equality too strict.
	/// </summary>
	public interface IEquatableAlmost<T> {
		/// <summary>
		/// Insensitive to small changes.
		/// </summary>
		/// <param name="other"></param>
		/// <param name="epsilon"></param>
		/// <returns></returns>
		bool EqualsAlmost(T other, float epsilon);
	}
}
