/*
 * Serializable holder for a list of fMRI metadata entries, which starts as an empty list rather
 * than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	[Serializable]
	public class FmriMetaCollection : SerializingBase
	{
		public List<FmriMetaInfo> Metas { get; set; }

		public FmriMetaCollection()
		{
			Metas = new List<FmriMetaInfo>();
		}
	}
}
