/*
 * Holds azimuth, inclination and radius ranges for a panorama mode and sends each one to the
 * setter as a converted pair. The DoPanorama flag is stored here but is not passed by ApplyParams.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class PanoramaParams : IPanoramaParams, IParamApply, ICloneable<IPanoramaParams>
	{
		// Fields
		private bool doPanorama;

		// Properties
		public bool DoPanorama
		{
			get
			{
				return doPanorama;
			}
			set
			{
				doPanorama = value;
			}
		}

		public Vector2 AzmithBounds { get; set; }

		public Vector2 InclinationBounds { get; set; }

		public Vector2 RadiusBounds { get; set; }

		/// <summary>
		/// The defaults are azimuth from -π to π, inclination from 0 to π, and radius from 0 to
		/// 100.
		/// </summary>
		public PanoramaParams()
		{
			AzmithBounds = new Vector2((float)(-Math.PI), (float)Math.PI);
			InclinationBounds = new Vector2(0.0f, (float)Math.PI);
			RadiusBounds = new Vector2(0.0f, 100.0f);
		}

		public IPanoramaParams Clone(bool deep)
		{
			return (IPanoramaParams)MemberwiseClone();
		}

		public void ApplyParams(IParamSetter s)
		{
			// Each range is paired with a target range: (1, -1) for both angles and (0, 1) for the
			// radius.
			s.SetValue("AzmithTx", Vector2.SlopeInterceptToConvertBounds(AzmithBounds, new Vector2(1.0f, -1.0f)));
			s.SetValue("InclinationTx", Vector2.SlopeInterceptToConvertBounds(InclinationBounds, new Vector2(1.0f, -1.0f)));
			s.SetValue("RadiusTx", Vector2.SlopeInterceptToConvertBounds(RadiusBounds, new Vector2(0.0f, 1.0f)));
		}
	}
}
