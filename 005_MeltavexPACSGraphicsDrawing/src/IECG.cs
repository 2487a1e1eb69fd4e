/*
 * Describes an ECG record: general, annotation and waveform data, notes and the current user's
 * name, with Load and methods saving notes, reviewer and measurements.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IECG
	{
		List<string> Notes { get; }
		ECGGeneralInfo GeneralInfo { get; }
		ECGAnnotationInfo AnnotationInfo { get; }
		List<ECGWaveformData> WaveformDatas { get; }
		string CurrentUserFirstName { get; }
		string CurrentUserLastName { get; }
		bool Load();
		void SaveNotes( IEnumerable<string> notes );
		void SaveReviewer( string firstName, string lastName );
		List<MeasurementData> SaveMeasurements( List<MeasurementData> measurements );
	}
}
