/*
 * Shows each region of a batch as a child RegionModel and lets the user label them through a
 * context menu, then saves the labels. Color holds the label state: green means labelled as _name,
 * red means "not" (and hidden), and yellow means unlabelled. Regions start green if already Good
 * and yellow otherwise. The menu offers single and bulk labelling, an XML detail view, a reset,
 * and save or cancel; save becomes available only once no region is yellow. Every change fires the
 * top model's ChangeSignal so the view redraws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Size = System.Drawing.Size;
namespace Meltavex.PACS.Graphics.Drawing
{
	public class TrainingModel : DummyModel
	{
		class Settings : SettingsBase
		{
			public double momentum;
			public double learningRate = .10;		//How fast do we learn new positions
			public double sigmoidAlphaValue = 2;	//How do weights change as values approach extreme values
			public int neuronsInFirstLayer = 20;	//Number of first level neurons in the first (deepest) layer;
			public int iterations = 2000;			//How many tries should we take to find the optimum distribution of weights
		}

		Settings _settings = new Settings();

		RegionBatch _batch;

		List<RegionModel> _regions;

		string _name;

		/// <summary>
		/// batch.Regions must not be null; each region gets an identity transform and a menu
		/// handler.
		/// </summary>
		public TrainingModel(RegionBatch batch, string name) 
		{
			_name = name;
			_batch = batch;
			_regions = new List<RegionModel>();
			foreach (var reg in batch.Regions)
			{
				var r = new RegionModel(reg);
				_regions.Add(r);
				Children.Add(r);
				r.ToParentTransform = Matrix.Identity;
				r.Color = reg.Good ? PixelValue.Green : PixelValue.Yellow;
				r.MenuOpening += regionmodel_MenuOpening;
			}
		}

		private void regionmodel_MenuOpening(object sender, MenuArgs e) 
		{
			// The menu is rebuilt from the current colors on every opening, so check marks and
			// enabled states stay current.
			e.ToolStripItems.Clear();
			var r = (RegionModel)sender;
			ToolStripMenuItem c;
			e.ToolStripItems.Add(c = new ToolStripMenuItem(_name));
			c.Checked = r.Color == PixelValue.Green;
			c.Click += (a, b) =>
				{
					r.Color = PixelValue.Green;
					TopModel.ChangeSignal.Fire(null);
				};
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.Not + _name));
			c.Checked = r.Color == PixelValue.Red;
			c.Click += (a, b) =>
				{
					r.Color = PixelValue.Red;
					r.Hidden = true;
					TopModel.ChangeSignal.Fire(null);
				};
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.Details));
			c.Click += (a, b) =>
				{
					var sb = new StringBuilder();
					TextBox tb;
					using (var sw = new StringWriter(sb))
					{
						// Serializes the region to XML, including its computed summaries, and
						// shows it in a topmost read-only text box; the selection is cleared after
						// Show.
						var serializer = new XmlSerializer(typeof(GrownRegion));
						serializer.Serialize(sw, r.Region);
					}
					var f = new Form()
					{
						Size = new Size(600, 600),
						Controls = { (tb = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, Text = sb.ToString(), ReadOnly = true }) },
						TopMost = true
					};
					f.Show();
					tb.DeselectAll();
				};
			e.ToolStripItems.Add(new ToolStripSeparator());
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.MenuItemReset));
			// Reset is enabled unless every region is already yellow.
			c.Enabled = !_regions.TrueForAll((r2) => r2.Color == PixelValue.Yellow);
			c.Click += (a, b) =>
				{
					_regions.ForEach((r2) =>
					{
						r2.Color = PixelValue.Yellow;
						r2.Hidden = false;
					});
					TopModel.ChangeSignal.Fire(null);
				};
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.SetRestTo + _name));
			// Bulk labelling is enabled only while some region is still yellow.
			c.Enabled = _regions.Any(r2 => r2.Color == PixelValue.Yellow);
			c.Click += (a, b) =>
				{
					_regions.ForEach(r2 =>
					{
						if (r2.Color == PixelValue.Yellow)
						{
							r2.Color = PixelValue.Green;
						}
					});
					TopModel.ChangeSignal.Fire(null);
				};
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.SetRestToNot + _name));
			c.Enabled = _regions.Any(r2 => r2.Color == PixelValue.Yellow);
			c.Click += (a, b) =>
				{
					_regions.ForEach(r2 =>
					{
						if (r2.Color == PixelValue.Yellow)
						{
							r2.Color = PixelValue.Red;
							r2.Hidden = true;
						}
					});
					TopModel.ChangeSignal.Fire(null);
				};
			e.ToolStripItems.Add(new ToolStripSeparator());
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.SaveLearning));
			// Saving needs every region labelled green or red.
			c.Enabled = _regions.TrueForAll(r2 => r2.Color != PixelValue.Yellow);
			c.Click += SaveLearning;
			e.ToolStripItems.Add(c = new ToolStripMenuItem(Strings.CancelLearning));
			c.Click += Close;
		}

		private void SaveLearning(object sender, EventArgs e)
		{

			// Writes the labels back into the batch. Earlier batches of the same series in the
			// named history are removed, going backwards so RemoveAt skips no entry, and then this
			// batch is appended and saved.
			_regions.ForEach(r =>
			{
				r.Region.Good = r.Color == PixelValue.Green;
			});
			var history = RegionHistory.Load(_name);
			for (int i = history.Batches.Count - 1; i >= 0; i--)
			{
				if (history.Batches[i].SeriesUID == _batch.SeriesUID)
				{
					history.Batches.RemoveAt(i);
				}
			}
			history.Batches.Add(_batch);
			history.Save();
			Close(sender, e);
		}

		private void Close(object sender, EventArgs e)
		{
			// The parent is captured before RemoveFromParent so its ChangeSignal can still be
			// fired afterwards.
			var p = this.Parent;
			RemoveFromParent();
			p.ChangeSignal.Fire();
		}

		public override string Name
		{
			get { return _name + Strings.RegionData; }
		}
	}
}
