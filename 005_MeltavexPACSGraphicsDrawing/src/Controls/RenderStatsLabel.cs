/*
 * Debug overlay label, kept at the bottom left of a drawing container's viewport, that rewrites
 * its text whenever the container's render or frequency timer stops. The text lists the fill rate
 * when positive and the graphics provider description. In debug licensing it adds the render timer
 * count, the frequency rate and the last render time.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class RenderStatsLabel : Label2D
	{
		private IDrawingContainer _container;

		private double _fillrate;
		public double Fillrate
		{
			get { return _fillrate; }
			set { _fillrate = value; }
		}

		public RenderStatsLabel(
			IGraphicsProvider graphicsProvider,
			IDrawingContainer container)
			: base(graphicsProvider)
		{
			_container = container;

			ForeColor = Color.LightGreen;

			AutoSize = true;

			Font = new Font(FontFamily.GenericSansSerif, 8);

			// Two-line placeholder, set before Location, so PreferredHeight below measures two
			// lines.
			Text = new StringBuilder("NA").AppendLine().ToString() + "NA";

			Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			// Puts the label's top 8 pixels plus its preferred height above the viewport bottom; a
			// 600-high viewport and 26-pixel text give Y = 566.
			Location = new Point(0, _container.Viewport.Height - PreferredHeight - 8);

			// Turn off the region
			Region = new Region(new Rectangle(0, 0, 0, 0));

			_container.RenderTimer.Stopped += new EventHandler(Timer_Stopped);
			_container.FrequencyTimer.Stopped += new EventHandler(Timer_Stopped);

			_drawType = DrawType.Debugging;
		}

		// Updates the label text
		void Timer_Stopped(object sender, EventArgs e)
		{
			StringBuilder sb = new StringBuilder();

			if (Fillrate > 0)
			{
				sb.AppendFormat(Strings.Fillrate, Fillrate);
			}

			sb.Append(_graphicsProvider.Description);

			if (Licensing.IsDebug)
			{
				sb.AppendFormat(Strings.RenderTimerCount, _container.RenderTimer.Count);
				// Divides 1000 by the average, so an average of 40 gives 25.
				sb.AppendFormat(Strings.FrequencyTimer, 1000d / _container.FrequencyTimer.Average);
				sb.AppendFormat(Strings.RenderTimerLast, _container.RenderTimer.Last);
			}

			Text = sb.ToString();
		}
	}
}
