/*
 * Holds a named, optionally colored group of orbital menu items whose list is created on first
 * access and whose items are disposed with the category.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
	public class OrbitalMenuCategory : Model
	{
		protected List<OrbitalMenuItem> _childNodes;

		protected override void Dispose(bool disposing)
		{
			if (_childNodes != null)
			{
				foreach (OrbitalMenuItem childNode in _childNodes)
					childNode.Dispose();

				_childNodes.Clear();
				_childNodes = null;
			}

			base.Dispose(disposing);
		}

		public string CategoryName { get; set; }

		public Color? Color { get; set; }

		public List<OrbitalMenuItem> ChildNodes
		{
			get
			{
				if (_childNodes == null)
					_childNodes = new List<OrbitalMenuItem>();

				return _childNodes;
			}
			set
			{
				// A null value is ignored; otherwise the items are copied into the held list,
				// replacing its contents, so later changes to the passed list don't reach the
				// category.
				if (value != null)
				{
					if (_childNodes == null)
						_childNodes = new List<OrbitalMenuItem>();
					else
						_childNodes.Clear();

					_childNodes.AddRange(value);
				}
			}
		}
	}
}
