/*
 * Abstract base for a print request. It carries the requesting user, the target image queue, and
 * layout options that default to a 1×1 grid with labels, overlays and a new page per series. Print
 * prepares the queue and then runs the subclass's DoPrint; Dispose releases the queue.
 * ImagePrintQueue must be set before either call, since both dereference it.
 */
using System;

using Meltavex.PACS.Data;
using Meltavex.Dicom;

namespace Meltavex.Applications.PacsViewer
{
	public abstract class PrintJob : IDisposable
	{
		#region Data Members

		private string user;
		private ImagePrintQueue		imagePrintQueue;

		private ZoomType			_zoomType;		

		private uint				numRows				= 1;
		private uint				numColumns			= 1;
		private bool				printLabels			= true;
		private bool				printOverlays		= true;
		private bool				newPageForEachSeries = true;

		protected LabelFontManager	labelFontManager	= new LabelFontManager();

		protected PrintJob( string user )
		{
			// Subclasses inherit the font manager with font creation already turned off.
			labelFontManager.AllowCreateFont = false;

			this.user = user;
		}

		#endregion
		public string User
		{
			get	{ return user; }
		}

		#region Properties

		public ImagePrintQueue ImagePrintQueue
		{
			get { return imagePrintQueue; }
			set { imagePrintQueue = value; }
		}

		public uint NumRows 
		{
			get	{ return numRows; }
			set	{ numRows = value; }
		}

		public uint NumColumns
		{
			get	{ return numColumns; }
			set	{ numColumns = value; }
		}

		public bool PrintLabels
		{
			get	{ return printLabels; }
			set	{ printLabels = value; } 
		}

		public bool PrintOverlays
		{
			get	{ return printOverlays; }
			set	{ printOverlays = value; }
		}

		public bool NewPageForEachSeries
		{
			get
			{
				return newPageForEachSeries;
			}
			set
			{
				newPageForEachSeries = value;
			}
		}

		public ZoomType ZoomType
		{
			get
			{
				return _zoomType;
			}
			set
			{
				_zoomType = value;
			}
		}

		#endregion

		#region Methods
		public void Print()
		{
			imagePrintQueue.InitializeQueue();
			DoPrint();
		}

		protected abstract void DoPrint();

        public virtual void Dispose()
        {
			imagePrintQueue.Dispose();
        }

		#endregion
	}
}
