using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Libraries.WindowsControls.Win32;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.HangingProtocol
{
	/// <summary>
	/// Base of the image box controls (tiled, movie, cine, MIP/MPR, ECG, ...) that a hanging protocol
	/// lays out on a display surface. Its DataContext is the image box of the hanging protocol; the
	/// display set assigned to that image box is what the control shows.
	/// </summary>
	internal abstract class ImageBoxControl : FormControl, ISpatiallyPositionable, INotifyPropertyChanging, INotifyPropertyChanged
	{
		#region Static Properties

		/// <summary>
		/// The service the image boxes take their display surfaces from; set once by the viewer.
		/// </summary>
		public static IImageBoxDisplaySurfaceFactoryService DisplaySurfaceFactoryService { get; set; }

		#endregion

		#region Events

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The wheel turned over the box: the slot of the direction and modifier keys, and the ticks.
		/// </summary>
		public event MouseWheelProperties.MouseWheelHandler MouseWheelScrolled;

		#endregion

		#region Public Properties

		/// <summary>
		/// How the box shows its display set.
		/// </summary>
		public abstract SeriesViewMode ViewMode { get; }

		/// <summary>
		/// The image box of the hanging protocol this control shows. Setting it detaches the old
		/// one (and its display set) before the new one is attached.
		/// </summary>
		public ImageBoxDefinitionViewModel DataContext
		{
			get { return _dataContext; }
			set
			{
				if (value == _dataContext)
					return;

				OnPropertyChanging("DataContext");

				if (_dataContext != null)
					DeinitializeDataContext(_dataContext);

				_dataContext = value;

				if (_dataContext != null)
					InitializeDataContext(_dataContext);

				OnPropertyChanged("DataContext");
			}
		}

		/// <summary>
		/// The display set assigned to the image box, or null.
		/// </summary>
		public DisplaySetDocumentViewModel DisplaySetDocument
		{
			get { return _dataContext != null ? _dataContext.Document : null; }
		}

		/// <summary>
		/// The display sets handed to the box to choose from (e.g. one per slice location); the one
		/// shown is the DataContext's Document.
		/// </summary>
		public DisplaySetDocumentViewModel[] DisplaySetDocuments
		{
			get { return _displaySetDocuments.ToArray(); }
		}

		/// <summary>
		/// The light box the control is shown in, or null while it is not placed in one.
		/// </summary>
		public LightBox ParentLightBox
		{
			get
			{
				for (Control parent = Parent; parent != null; parent = parent.Parent)
				{
					LightBox lightBox = parent as LightBox;
					if (lightBox != null)
						return lightBox;
				}
				return null;
			}
		}

		/// <summary>
		/// The manager of the studies open in the viewer.
		/// </summary>
		public IOpenStudiesManager OpenStudiesManager { get; set; }

		/// <summary>
		/// The smallest height the layout manager lets the box be sized to.
		/// </summary>
		public uint MinimumHeight { get; set; }

		/// <summary>
		/// The smallest width the layout manager lets the box be sized to.
		/// </summary>
		public uint MinimumWidth { get; set; }

		/// <summary>
		/// The place of the box as fractions of the display surface, kept by the DataContext.
		/// </summary>
		public RectangleF SpatialPosition
		{
			get { return _dataContext.SpatialPosition; }
			set { _dataContext.SpatialPosition = value; }
		}

		/// <summary>
		/// The scale the docking compensation applies to the place, kept by the DataContext.
		/// </summary>
		public RectangleF SpatialScale
		{
			get { return _dataContext.SpatialScale; }
			set { _dataContext.SpatialScale = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Carries out a command on the box.
		/// </summary>
		public abstract void PerformOperation(ref ImageBoxCommand command);

		public void AddDisplaySetDocument(DisplaySetDocumentViewModel displaySet)
		{
			if (!_displaySetDocuments.Contains(displaySet))
				_displaySetDocuments.Add(displaySet);
		}

		/// <summary>
		/// Drops the display sets handed to the box; with closeViews the one shown is dropped too.
		/// </summary>
		public virtual void RemoveAllDisplaySetDocuments(bool closeViews)
		{
			_displaySetDocuments.Clear();
			if (closeViews && _dataContext != null)
				_dataContext.Document = null;
		}

		/// <summary>
		/// Called on the active box when its study is about to close.
		/// </summary>
		public virtual void OnStudyClosing()
		{
		}

		/// <summary>
		/// Called with the wheel delta when the wheel turns over the box while it has no focus:
		/// the box handles it as its own wheel message.
		/// </summary>
		public virtual void ProcessMouseWheel(int delta)
		{
			this.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
		}

		/// <summary>
		/// Activates the box as a mouse click would, through WM_MOUSEACTIVATE.
		/// </summary>
		public void SendWmMouseActivateMessage()
		{
			Win32API.SendMessage(Handle, WindowMessage.MouseActivate, IntPtr.Zero, IntPtr.Zero);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Attaches the box to a new DataContext and to the display set assigned to it.
		/// </summary>
		protected virtual void InitializeDataContext(ImageBoxDefinitionViewModel dataContext)
		{
			dataContext.PropertyChanging += OnDataContextPropertyChanging;
			dataContext.PropertyChanged += OnDataContextPropertyChanged;

			AttachDisplaySet(dataContext.Document);
			OnDisplaySetChanged(dataContext.Document);
		}

		/// <summary>
		/// Detaches the box from its DataContext and from the display set assigned to it.
		/// </summary>
		protected virtual void DeinitializeDataContext(ImageBoxDefinitionViewModel dataContext)
		{
			dataContext.PropertyChanging -= OnDataContextPropertyChanging;
			dataContext.PropertyChanged -= OnDataContextPropertyChanged;

			OnDisplaySetChanging(dataContext.Document);
			DetachDisplaySet(dataContext.Document);
		}

		/// <summary>
		/// Called before the display set of the box is replaced; currentView may be null.
		/// </summary>
		protected virtual void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
		{
		}

		/// <summary>
		/// Called after the display set of the box was replaced; newView may be null.
		/// </summary>
		protected virtual void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
		{
		}

		/// <summary>
		/// Called when the view settings of the display set change.
		/// </summary>
		protected virtual void OnDisplaySetViewSettingsChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Called when the load state of a document the box subscribed to changes.
		/// </summary>
		protected virtual void OnDisplaySetStatusChanged(DicomDocument document, DocumentState status)
		{
		}

		/// <summary>
		/// Reports the state changes of a document through <see cref="OnDisplaySetStatusChanged"/>.
		/// Subscribing twice to the same document reports each change once.
		/// </summary>
		protected void SubscribeToDocumentEvents(DisplaySetDocumentViewModel document)
		{
			if (document == null)
				return;

			document.PropertyChanged -= OnDocumentPropertyChanged;
			document.PropertyChanged += OnDocumentPropertyChanged;
		}

		/// <summary>
		/// Stops reporting the state changes of a document.
		/// </summary>
		protected void UnSubscribeFromDocumentEvents(DisplaySetDocumentViewModel document)
		{
			if (document == null)
				return;

			document.PropertyChanged -= OnDocumentPropertyChanged;
		}

		/// <summary>
		/// Shows a message over the whole box.
		/// </summary>
		protected void OpenDisplaySetMessagePanel(string message)
		{
			OpenDisplaySetMessagePanel(message, Rectangle.Empty);
		}

		/// <summary>
		/// Shows a message over the given part of the box; an empty rectangle means the whole box.
		/// </summary>
		protected void OpenDisplaySetMessagePanel(string message, Rectangle bounds)
		{
			if (_messagePanel == null)
			{
				_messagePanel = new Label();
				_messagePanel.BackColor = Color.Black;
				_messagePanel.ForeColor = Color.White;
				_messagePanel.TextAlign = ContentAlignment.MiddleCenter;
				Controls.Add(_messagePanel);
			}

			_messagePanel.Text = message;
			ResizeDisplaySetMessagePanel(bounds);
			_messagePanel.Visible = true;
			_messagePanel.BringToFront();
		}

		/// <summary>
		/// Moves the message, if one is shown, to the given part of the box; an empty rectangle
		/// means the whole box.
		/// </summary>
		protected void ResizeDisplaySetMessagePanel(Rectangle bounds)
		{
			if (_messagePanel == null)
				return;

			if (bounds.IsEmpty)
			{
				_messagePanel.Dock = DockStyle.Fill;
			}
			else
			{
				_messagePanel.Dock = DockStyle.None;
				_messagePanel.Bounds = bounds;
			}
		}

		/// <summary>
		/// Removes the message, if one is shown.
		/// </summary>
		protected void CloseDisplaySetMessagePanel()
		{
			if (_messagePanel == null)
				return;

			Controls.Remove(_messagePanel);
			_messagePanel.Dispose();
			_messagePanel = null;
		}

		/// <summary>
		/// A box activated as by a mouse click (WM_MOUSEACTIVATE) becomes the selected box of its
		/// presentation group, which deselects the others.
		/// </summary>
		protected override void OnMouseActivate()
		{
			base.OnMouseActivate();
			if (_dataContext != null)
				_dataContext.IsSelected = true;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			MouseWheelProperties.MouseWheelHandler handler = MouseWheelScrolled;
			if (handler == null || e.Delta == 0)
				return;

			// Down/up pairs: control adds 2, shift 4, alt 8 to the plain DOWN (0) or UP (1).
			Keys modifiers = ModifierKeys;
			int slot = (e.Delta > 0) ? 1 : 0;
			if ((modifiers & Keys.Control) != 0)
				slot += 2;
			if ((modifiers & Keys.Shift) != 0)
				slot += 4;
			if ((modifiers & Keys.Alt) != 0)
				slot += 8;

			handler(this, (MouseWheelProperties.MouseWheelSlot)slot, e.Delta / SystemInformation.MouseWheelScrollDelta);
		}

		protected virtual void OnPropertyChanging(string propertyName)
		{
			PropertyChangingEventHandler handler = PropertyChanging;
			if (handler != null)
				handler(this, new PropertyChangingEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Private Methods

		private void AttachDisplaySet(DisplaySetDocumentViewModel document)
		{
			if (document == null)
				return;

			document.ViewSettingsChanged += OnDisplaySetViewSettingsChanged;
			SubscribeToDocumentEvents(document);
		}

		private void DetachDisplaySet(DisplaySetDocumentViewModel document)
		{
			if (document == null)
				return;

			document.ViewSettingsChanged -= OnDisplaySetViewSettingsChanged;
			UnSubscribeFromDocumentEvents(document);
		}

		private void OnDataContextPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (e.PropertyName == "Document")
			{
				OnDisplaySetChanging(_dataContext.Document);
				DetachDisplaySet(_dataContext.Document);
			}
		}

		private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Document")
			{
				AttachDisplaySet(_dataContext.Document);
				OnDisplaySetChanged(_dataContext.Document);
			}
		}

		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "State")
			{
				DicomDocument document = sender as DicomDocument;
				if (document != null)
					OnDisplaySetStatusChanged(document, document.State);
			}
		}

		#endregion

		#region Member Variables

		private ImageBoxDefinitionViewModel _dataContext;
		private readonly List<DisplaySetDocumentViewModel> _displaySetDocuments = new List<DisplaySetDocumentViewModel>();

		/// <summary>
		/// The message shown over the box, or null.
		/// </summary>
		private Label _messagePanel;

		#endregion
	}
}
