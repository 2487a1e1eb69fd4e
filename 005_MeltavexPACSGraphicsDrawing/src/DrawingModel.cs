/*
 * Maintains a tree of drawable annotation models. Each node keeps a parent link and a child
 * collection, and setting a child's parent subscribes it to the parent's TransformChanged, so a
 * local transform change travels down and clears cached world transforms. World transforms are
 * built lazily by combining ToParentTransform up the parent chain, and each result is cached until
 * invalidated. Mouse input arrives through the On* methods, each of which raises its matching
 * event; a left-button edit drag of a finished, movable model also translates it. A right click
 * builds a context menu whose items can remove the model or change its colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Resources;
using System.Collections.Specialized;

namespace Meltavex.PACS.Graphics.Drawing
{
	public abstract class DrawingModel : DisposableBase, IDrawingModel
	{
        #region Cursors
        /// <summary>
        /// These cursors are loaded once for the type and shared by every instance; subclasses
        /// choose among them through the virtual cursor properties further down.
        /// </summary>
        private static System.Windows.Forms.Cursor DefaultRightDragCursor = Bitmaps.GetCursor("ArrowMouseRDrag.cur");
        private static System.Windows.Forms.Cursor DefaultLeftDragCursor = Bitmaps.GetCursor("ArrowMouseLDrag.cur");
        private static System.Windows.Forms.Cursor DefaultRightClickCursor = Bitmaps.GetCursor("ArrowMouseRClick.cur");
        private static System.Windows.Forms.Cursor DefaultLeftClickCursor = Bitmaps.GetCursor("ArrowMouseLClick.cur");
        private static System.Windows.Forms.Cursor DefaultLeftRightDragCursor = Bitmaps.GetCursor("ArrowMouseLRDrag.cur");
        #endregion

        private IGraphicsProvider _graphicsProvider = null;
        [XmlIgnore]
        public IGraphicsProvider GraphicsProvider
        {
            get
            {
                // The provider is taken from the parent on the first read that finds one and then
                // cached; a null from the parent is not stored, so later reads try again.
                if (_graphicsProvider == null &&
                    Parent != null)
                {
                    IGraphicsProvider prov = Parent.GraphicsProvider;
                    if (prov != null)
                    {
                        _graphicsProvider = prov;
                    }
                }
                return _graphicsProvider;
            }
            set { _graphicsProvider = value; }
        }

		[XmlIgnore]
		public bool IsAnnotationSelected = false;
		protected DrawingModel()
		{
			// Each model gets its own ChangeSignal; DoMove and the menu actions fire it to request
			// redraws.
			_changeSignal = new ChangeSignal(this);
			_toParentTransform = Matrix.Identity;
			// DefaultCursor is virtual, so a subclass override runs here, before the subclass
			// constructor body.
			_cursor = DefaultCursor;
		}

		protected override void DisposeManaged()
		{
			if ((_children != null) && (_children.Count > 0))
			{
				// The children are copied and the collection cleared before each child is
				// disposed, so disposal never iterates a collection that is changing.
				IDrawingModel[] tempArray = _children.ToArray();
				_children.Clear();
				foreach (DrawingModel i in tempArray)
				{
					i.Dispose();
				}
			}
			base.DisposeManaged();
		}

		protected IDrawingModel _parent = null;
		[XmlIgnore]
		public IDrawingModel Parent
		{
			get { return _parent; }
			set {
				// Only a real change swaps the TransformChanged subscription, so assigning the
				// same parent twice never subscribes twice.
				if (!object.ReferenceEquals(_parent, value))
				{
					if (_parent != null)
					{
						_parent.TransformChanged -= _parent_TransformChanged;
					}

					_parent = value;
					// World-dependent caches are dropped because the chain above this node has
					// changed.
					this.InvalidateCachedTransforms();

					if (_parent != null)
					{
						_parent.TransformChanged += _parent_TransformChanged;
					}
					this.OnParentChanged();
				}
			}
		}

		/// <summary>
		/// Forwards the parent's change so this node clears its caches and raises its own event,
		/// which carries the change on to its children.
		/// </summary>
		void _parent_TransformChanged(object sender, EventArgs e)
		{
			OnTransformChanged();
		}
        public event EventHandler ParentChanged;

		protected virtual void OnParentChanged()
		{
			if (ParentChanged != null)
			{
				ParentChanged(this, new EventArgs());
			}
		}

        public event EventHandler AnnotationSelectedByClick;
        public void OnAnnotationSelected()
        {
            if (AnnotationSelectedByClick != null)
            {
                AnnotationSelectedByClick(this, EventArgs.Empty);
            }
        }

        public virtual void SetSelectedModel(){}

		[XmlIgnore]
		public DrawingModel TopModel
		{
			get
			{
				// Walks up to the root and returns null if the root is an IDrawingModel that is
				// not a DrawingModel.
				IDrawingModel node = this;
				while (node.Parent != null)
				{
					node = node.Parent;
				}
				return node as DrawingModel;
			}
		}

		public event EventHandler Removing;
		protected void OnRemoving(EventArgs e)
		{
			if (Removing != null)
			{
				Removing(this, e);
			}
		}
		public void RemoveFromParent()
		{
            // Disposer is raised even when there is no parent; Removing fires before the
            // collection removal, so handlers still see the model attached.
            if (Disposer != null)
            {
                Disposer(this, EventArgs.Empty);
            }
			if (Parent != null)
			{
				OnRemoving(new EventArgs());
				if (Parent.Children != null)
				{
					Parent.Children.Remove(this);
				}
				// Parent must be cleared here because the collection handler only sets parents for
				// added items.
				Parent = null;
			}
		}

        #region Children
        private DrawingModelCollection _children = null;

		public DrawingModelCollection Children
		{
			get {
				if (_children == null)
				{
					// Goes through the setter so the CollectionChanged handler gets attached.
					this.Children = new DrawingModelCollection();
				}
				return _children;
			}
			set {
				if (_children != null)
				{
					_children.CollectionChanged -= _children_CollectionChanged;
				}
				_children = value;
				if (_children != null)
				{
					_children.CollectionChanged += _children_CollectionChanged;
					// Adopting an existing collection reparents every item already in it.
					foreach (IDrawingModel i in _children)
					{
						i.Parent = this;
					}
				}
			}
		}

		void _children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only added items are handled; removed items keep their Parent until RemoveFromParent
			// clears it.
			if (e.NewItems != null)
			{
				foreach (IDrawingModel newItem in e.NewItems)
				{
					if (newItem != null)
					{
						newItem.Parent = this;
					}
				}
			}
		}

		/// <summary>
		/// Lists each node's children as a block before recursing into them; for children A and B,
		/// where A has child A1, the order is A, B, A1.
		/// </summary>
		static void AddDecendants(IDrawingModel parent, List<IDrawingModel> list)
		{
			list.AddRange(parent.Children);
			foreach (IDrawingModel node in parent.Children)
			{
				AddDecendants(node, list);
			}
		}


		/// <summary>
		/// Builds a fresh list on each call and leaves out this node itself.
		/// </summary>
		public IEnumerable<IDrawingModel> GetAllDecendants()
		{
			List<IDrawingModel> list = new List<IDrawingModel>();
			DrawingModel.AddDecendants(this, list);
			return list;
		}

		public List<T> GetAllDecendantsOfType<T>() where T : class
		{
			List<T> lst = new List<T>();
			foreach (IDrawingModel node in this.GetAllDecendants())
			{
				if (node is T)
				{
					lst.Add(node as T);
				}
			}
			return lst;
		}

		/// <summary>
		/// Returns the first match in the order AddDecendants produces, which is not always the
		/// shallowest one.
		/// </summary>
		public T GetFirstDecendantOfType<T>() where T : class
		{
			foreach (IDrawingModel node in this.GetAllDecendants())
			{
				if (node is T)
				{
					return node as T;
				}
			}
			return null;
		}

		/// <summary>
		/// Both Id and type must match; a node with the right Id but another type is skipped and
		/// the search goes on.
		/// </summary>
		public T GetDecendantById<T>(Guid id) where T : class
		{
			foreach (IDrawingModel node in this.GetAllDecendants())
			{
				if ((node.Id == id) && (node is T))
				{
					return node as T;
				}
			}
			return null;
		}


		/// <summary>
		/// Starts at this node, so the model itself is yielded if it is a T; the walk up runs
		/// lazily as the result is enumerated.
		/// </summary>
		public IEnumerable<T> GetAllAncestorsOfType<T>() where T : class
		{
			for (IDrawingModel node = this; node != null; node = node.Parent)
			{
				if (node is T) 
				{
					yield return node as T;
				}
			}
		}

		public T GetFirstAncestorsOfType<T>() where T : class
		{
			for (IDrawingModel node = this; node != null; node = node.Parent)
			{
				if (node is T)
				{
					return node as T;
				}
			}
			return null;
		}

		/// <summary>
		/// By default, children are returned in insertion order; subclasses can reorder them for a
		/// given container.
		/// </summary>
		public virtual IEnumerable<IDrawingModel> GetSortedChildren(IDrawingContainer container)
		{
			return this.Children;
		}
		#endregion children

		#region transformations

		public event EventHandler TransformChanged;

		/// <summary>
		/// Only the derived caches are cleared; _toParentTransform is the source value they are
		/// computed from.
		/// </summary>
		private void InvalidateCachedTransforms()
		{
			this._fromParentTransform.Invalidate();
			this._toWorldTransform.Invalidate();
			this._fromWorldTransform.Invalidate();
			this._scaleUniformComponent.Invalidate();
		}

		/// <summary>
		/// Caches are cleared before the event is raised, so handlers, including children, read
		/// fresh values.
		/// </summary>
		private void OnTransformChanged()
		{
			InvalidateCachedTransforms();
			if (TransformChanged != null)
			{
				TransformChanged(this, new EventArgs());
			}
		}

		private Matrix _toParentTransform = Matrix.Identity;

		public virtual Matrix ToParentTransform
		{
			get { return _toParentTransform; }
			set
			{
				// Every assignment notifies, even when the matrix is unchanged.
				_toParentTransform = value;
				OnTransformChanged();
			}
		}

		public Matrix FromParentTransform
		{
			get { return _fromParentTransform.Cache(() => Matrix.Invert(_toParentTransform)); }
		}

		public Matrix ToWorldTransform
		{
			// The local matrix multiplies the parent's world matrix, so points go through this
			// node's transform first; each ancestor caches its own result.
			get { return _toWorldTransform.Cache(() => Parent == null ? _toParentTransform : _toParentTransform * Parent.ToWorldTransform); }
		}

		public Matrix FromWorldTransform
		{
			// For a root, world equals local, so the cached local inverse is reused instead of
			// inverting again.
			get { return _fromWorldTransform.Cache(() => Parent == null ? FromParentTransform : Matrix.Invert(this.ToWorldTransform)); }
		}

        public float UniformScaleComponent
        {
            get
            {
                return _scaleUniformComponent.Cache(() => FromWorldTransform.UniformScaleComponent);
            }
        }

		private CachedComputation<Matrix> _fromParentTransform;
		private CachedComputation<Matrix> _toWorldTransform;
		private CachedComputation<Matrix> _fromWorldTransform;
        private CachedComputation<float> _scaleUniformComponent;

		#endregion



		#region DrawIntersect
		[XmlIgnore]
		public ChangeSignal ChangeSignal
		{
			get { return _changeSignal; }
		}

		public virtual bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e)
		{
			// Visible models redraw on ordinary changes; for a rapid change, such as a drag step,
			// only the container that fired the signal redraws.
			return (IsVisibleInContainer(container) && (!e.Rapid || (e.DrawingContainer == container)));
		}

		public abstract bool IsVisibleInContainer(IDrawingContainer container);

		public abstract void Draw(ImageDrawingArgs e);

		protected ChangeSignal _changeSignal;

		private Guid _id = Guid.NewGuid();

		[XmlAttribute("id")]
		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}

		private bool _shouldSave = true;

		[XmlIgnore]
		public virtual bool ShouldSave
		{
			// A model that is not finished, which also needs ModelValid, is never saved, whatever
			// the flag says.
			get { return _shouldSave && ModelFinished; }
			set { _shouldSave = value; }
		}

		public virtual AnnotationMouseMode MouseMode
		{
			get
			{
				// An unfinished model is still being created, so mouse drags go to DragCreate;
				// once it is finished, they go to DragEdit.
				return (ModelFinished) ? AnnotationMouseMode.DragEdit : AnnotationMouseMode.DragCreate;
			}
		}

		public virtual bool HasClickMenu
		{
			get { return true; }
		}

		public abstract bool ModelValid
		{
			get;
		}

		protected bool _finished = true;
		[XmlAttribute("Finished")]
		public virtual bool ModelFinished
		{
			// Setting this to true has no effect on the result until ModelValid also holds.
			get { return ModelValid && _finished; }
			set { _finished = value; }
		}

		public abstract string Name
		{
			get;
		}

		public virtual BoundingBox? WorldBoundingBox
		{
			get
			{
				// Merges the children's world boxes; the result is null when no child reports a
				// box.
				BoundingBox? box = null;
				if (Children != null)
				{
					foreach (IDrawingModel i in Children)
					{
						BoundingBox? childBox = i.WorldBoundingBox;
						if (childBox.HasValue)
						{
							if (box.HasValue)
							{
								box = Graphics.BoundingBox.Merge(box.Value, childBox.Value);
							}
							else
							{
								box = childBox;
							}
						}
					}
				}
				return box;
			}
		}

		public virtual Vector3 InternalCenter
		{
			get { return Vector3.Zero; }
		}
		public virtual Vector3 WorldCenter
		{
			// Maps the local InternalCenter, which defaults to the origin, into world space.
			get { return Vector3.TransformCoordinate(this.InternalCenter, this.ToWorldTransform); }
		}

        private PixelValue _color = PixelValue.Green;

		public virtual PixelValue Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		public abstract Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container);

		private bool _movable = true;
		[System.Xml.Serialization.XmlIgnore]
		public virtual bool Moveable
		{
			get { return _movable; }
			set { _movable = value; }
		}

		public virtual bool ShouldContainerDrawChildren
		{
			get { return true; }
		}		
		public abstract bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container);

		private FixedView _visibleViews = FixedView.GroupEuclidean;
		[XmlAttribute]
		public FixedView VisibleViews
		{
			get { return _visibleViews; }
			set { _visibleViews = value; }
		}

		private DrawStage _drawStage = DrawStage.Stage3_PostImage;
		[XmlIgnore]
		public DrawStage DrawStage
		{
			get { return _drawStage; }
			set { _drawStage = value; }
		}

		private DrawType _drawType = DrawType.Annotation;
		[XmlIgnore]
		public DrawType DrawType
		{
			get { return _drawType; }
			set { _drawType = value; }
		}

        public event EventHandler Disposer;
		public event EventHandler<MouseDrawingArgs> DragCreate;
        public event EventHandler<MouseDrawingArgs> DragEdit;
        public event EventHandler<MouseDrawingArgs> ClickCreate;
        public event EventHandler<MouseDrawingArgs> ClickMenu;
        public event EventHandler<MouseDrawingArgs> MouseMove;

        public virtual void OnMouseMove(MouseDrawingArgs args)
		{
			if (MouseMove != null)
			{
				MouseMove(this, args);
			}
		}
		public virtual void OnDragCreate(MouseDrawingArgs args)
		{
			if (DragCreate != null)
			{
				DragCreate(this, args);
			}
		}
        public virtual void OnClickCreate(MouseDrawingArgs args)
        {
            if (ClickCreate != null)
            {
                ClickCreate(this, args);
            }
        }
		public virtual void OnDragEdit(MouseDrawingArgs args)
		{
			// Only a left-button drag moves a finished, movable model, but DragEdit is raised for
			// every button.
			if (ModelFinished && Moveable && args.Button == System.Windows.Forms.MouseButtons.Left)
			{
				DoMove(args);
			}

			if (DragEdit != null)
			{
				DragEdit(this, args);
			}
		}

		protected virtual void DoMove(MouseDrawingArgs e)
		{
			// Takes the world delta between the last and current mouse positions and converts it
			// with both world matrices; the translation is multiplied on the left so it acts in
			// the model's own frame, and the signal is marked rapid.
			var worldDiff = e.WorldCurrent - e.WorldLast;
			worldDiff = Vector3.TransformNormalLengthWithInverse(worldDiff, FromWorldTransform, ToWorldTransform);
			this.ToParentTransform = Matrix.Translation(worldDiff) * this.ToParentTransform;
			this.ChangeSignal.Fire(e.DrawingContainer, true);
		}

        public event EventHandler<MenuArgs> MenuOpening;

		protected virtual void OnMenuOpening(MenuArgs e)
		{
			if (MenuOpening != null)
			{
				MenuOpening(this, e);
			}
		}
        public virtual void OnClickMenu(MouseDrawingArgs e)
        {
            // Only the right button opens the menu, while ClickMenu is raised for any button.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                GenerateContextMenu(e);
            }
			if (ClickMenu != null)
			{
				ClickMenu(this, e);
			}
        }
		protected virtual bool GenerateContextMenu(MouseDrawingArgs e)
		{
            // MenuOpening subscribers can change the items after AddToolStripItems fills them; the
            // menu is shown only if it is not empty, and the return value says whether it was.
            var menu = new DisposingContextMenuStrip();
            AddToolStripItems(menu.Items, e.DrawingContainer);
			OnMenuOpening(new MenuArgs(menu.Items, e.DrawingContainer));
			if (menu.Items.Count > 0)
			{
				menu.ShowMenu(System.Windows.Forms.Cursor.Position);
				return true;
			}
			return false;
		}

        public virtual void AddToolStripItems(System.Windows.Forms.ToolStripItemCollection menu, IDrawingContainer container)
        {
            // A root model with no parent adds no items.
            if (Parent != null)
            {
                var toolStrip = new System.Windows.Forms.ToolStripMenuItem(Strings.MenuItemRemove + " " + Name);
                toolStrip.Click += ((a, b) =>
                {
                    // The model is detached and the redraw signalled before Dispose, which also
                    // disposes its children.
                    RemoveFromParent();
                    ChangeSignal.Fire(container, false);
                    Dispose();
                });
                menu.Add(toolStrip);

                toolStrip = new System.Windows.Forms.ToolStripMenuItem(Strings.MenuItemChangeColor);
                toolStrip.Click += ((a, b) =>
                    {
                        System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
                        cd.AllowFullOpen = false;
                        // The current colour is passed to the dialog as ARGB, and the choice is
                        // converted back with its alpha; the redraw fires even if the dialog is
                        // cancelled.
                        cd.Color = System.Drawing.Color.FromArgb(Color.ToArgb());
						if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
                            Color = PixelValue.FromByte(cd.Color.R, cd.Color.G, cd.Color.B, cd.Color.A);
						}
						ChangeSignal.Fire(container, false);
                    });
                menu.Add(toolStrip);
            }
        }

		protected virtual System.Windows.Forms.Cursor DefaultCursor { get { return System.Windows.Forms.Cursors.Hand; } }

		protected virtual System.Windows.Forms.Cursor RightDragCursor { get { return DefaultRightDragCursor; } }
		protected virtual System.Windows.Forms.Cursor LeftDragCursor { get { return DefaultLeftDragCursor; } }

		protected virtual System.Windows.Forms.Cursor RightClickCursor { get { return DefaultRightClickCursor; } }
		protected virtual System.Windows.Forms.Cursor LeftClickCursor { get { return DefaultLeftClickCursor; } }

		protected virtual System.Windows.Forms.Cursor LeftRightDragCursor { get { return DefaultLeftRightDragCursor; } }

		private System.Windows.Forms.Cursor _cursor;
		[XmlIgnore]
		public System.Windows.Forms.Cursor Cursor
		{
			get { return _cursor; }
			set {
				// The change event fires only when a different cursor is assigned.
				if (_cursor != value)
				{
					_cursor = value;
					OnCursorChanged(new EventArgs());
				}
			}
		}

        public event EventHandler CursorChanged;
		protected virtual void OnCursorChanged(EventArgs e)
		{
			if (CursorChanged != null)
			{
				CursorChanged(this, e);
			}
		}
		#endregion drawintersect

	}
}
