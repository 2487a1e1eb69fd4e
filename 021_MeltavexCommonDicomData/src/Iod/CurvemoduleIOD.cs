namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	///     <b>Curve IOD Module</b>
	///     <para>
	///     Used for Curve Data (0x5000,xxxx)
	///     </para>
	/// </summary>
	public sealed class CurvemoduleIOD : IODLegacy
	{
		/// <summary> Default constructor (required for serialization) </summary>
		public CurvemoduleIOD() {}

		/// <summary> C'tor assuming existing formatted data (used when wrapping datasets) </summary>
		public CurvemoduleIOD( ElementList el ) : base( el ) {}
	}
}
