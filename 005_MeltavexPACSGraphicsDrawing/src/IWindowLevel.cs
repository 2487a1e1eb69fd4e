/*
 * Manages display window and level as current values and presets, with inversion, per-modality
 * setting, automatic selection and an applyToAll option.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IWindowLevel
	{
		bool UsePresetWindowLevel { get; set; }
		int WindowPreset { get; set; }
		int LevelPreset { get; set; }
		int Window { get; set; }
		int Level { get; set; }

		void InvertWindowLevel();
		void SetWindowAndLevel( int window, int level, bool applyToAll );
		void SetWindowAndLevelByModality( string modality, int window, int level );
		void ApplyAutoWindowLevel();
	}
}
