namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Handles drawing of lines, triangles, etc.
	/// </summary>
	public interface IEffectSimple {
		/// <summary>
		/// Takes the simple parameter set.
		/// </summary>
		void Draw(ISimpleParams settings);
	}
}
