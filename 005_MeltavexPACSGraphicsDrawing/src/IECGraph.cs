/*
 * Describes an ECG graph's display state: layout, background color, zoom, current seconds and
 * millivolt scales, calibration pulse, and rhythm, comparison and superimposed flags. It also
 * converts values to zoom, toggles replay, with an overload taking an explicit on/off value, and
 * adds calipers.
 */
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IECGraph
	{
		layoutECG ECGlayout { get; set; }
		Color GraphBackgroundColor { get; set; }
		float Zoom { get; set; }
		float FullZoom { get; }
		float CurrentSeconds { get; set; }
		float CurrentmVolt { get; set; }
		float CalibrationPulse { get; set; }
		bool DisplayRhythm { get; set; }
		bool IsComparison { get; set; }
		bool Superimposed { get; set; }

		float SecondsToZoom( float sec );
		float MiliVoltsToZoom( float volt );
		float GetmVoltsForDisplay();
		float GetSecondsForDisplay();
		bool IsStripView( layoutECG ECGlayout );
		bool HasBeatInfo();
		void ToggleReplay();
		void ToggleReplay( bool doReplay );
		void AddMiliSecondsCaliper();
		void AddMicroVoltCaliper();
	}
}
