/*
 * Declares the callback signatures used to report incoming messages and proxy events, most of them
 * taking the MiralioMessage that arrived, plus the MeasurementType enum naming measurement kinds.
 * FocusOnWebclientReceived, ProxyReady and ProxyConnectionUnexpectedlyClosed carry no argument,
 * and ProxyReady is visible only inside this assembly.
 */
namespace DalvoNor
{
	public delegate void ReportDataReceived(MiralioMessage msg);
	public delegate void ClosedStudyReceived(MiralioMessage msg);
	public delegate void ClosingStudyReceived(MiralioMessage msg);
	public delegate void FocusOnWebclientReceived();
	public delegate void NavCommandReceived(MiralioMessage msg);
	public delegate void ClientStatusReceived(MiralioMessage msg);
	public delegate void MeasurementsRequestReceived(MiralioMessage msg);
	public delegate void GetKeyboardShortcutsReceived(MiralioMessage msg);
	public delegate void OpenStudyReceived(MiralioMessage msg);

	internal delegate void ProxyReady();
	public delegate void ProxyConnectionUnexpectedlyClosed();

	/// <summary>
	/// Member names travel as text: RequestMeasurementsMsg writes and parses them by name and
	/// SendMeasurementsMsg embeds them in finding strings, so renaming a member changes what goes
	/// on the wire.
	/// </summary>
	public enum MeasurementType
	{
		mmode_distance,
		mmode_slope,
		mmode_time,
		peak_velocity,
		mean_velocity,
		peak_gradient,
		mean_gradient,
		spectral_time,
		vti,
		start_velocity,
		end_velocity,
		start_gradient,
		end_gradient,
		spectral_slope,
		pressure_half_time,
		decel_time,
		two_d_distance,
		two_d_area,
		two_d_arc_length,
		two_d_volume,
		three_d_volume,
		// Types the viewer's Miralio link requests and reports (048 MiralioInterface).
		EndY_Derived,
		EndY,
		MaxY_Derived,
		MaxY,
		DeltaY,
		Slope,
		DeltaX,
		PointY,
		PointY_Derived,
		Slope_Derived,
		StartY,
		StartY_Derived,
		DeltaY_DeltaX,
		Pulm_Path_Length,
		LVOT_Area,
		LVOT_Diameter,
		LVOT_Vol,
		Integral
	};

}
