using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Instrumentation;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.Documents;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer;
using Meltavex.Libraries.WindowsControls;


using Strings = Meltavex.Applications.PacsViewer.Strings;


namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete
{
	#region LegacyHangingProtocol
	/// <summary>
	/// Splits a display area into child controls, one per slot from the slot manager, and saves or
	/// restores the layout as space-separated text. A child that has children of its own holds a
	/// nested protocol of this same type.
	/// </summary>
	public class LegacyHangingProtocol
	{
		#region Constructors
		public LegacyHangingProtocol( IHangingProtocolParentControl parent, ImageSlotManager slotManager )
		{
			if ( slotManager == null )
			{
				throw new ArgumentNullException( Strings.R_LegacyHangingProtocol0001 );
			}

			this._parent = parent;
			this._slotManager = slotManager;

			// The slot manager sets this protocol's NeedsEnumeration whenever its own layout goes
			// stale, so the back link must be in place before any slot property is set.
			this._slotManager.ParentHangingProtocol = this;
		}
		#endregion // Constructors

		#region Data
		IHangingProtocolParentControl _parent;
		IHangingProtocolControl[] _controls;
		ImageSlotManager _slotManager;

		object _slotLock = new object();
		object _controlLock = new object();

		bool _enumerating;
		bool _needsEnumeration = true;
		bool _suppressParentUpdate;

		System.Collections.ArrayList _stringList;
        bool _reset;
		#endregion // Data

		#region Properties
		public IHangingProtocolControl[] Controls
		{
			get 
			{
				// Reading Controls may rebuild the child controls first, so every access can
				// change the control array.
				lock( this )
				{
					CreateControls();
					return _controls;
				}
			}
		}
		/// <summary>
		/// Gets or sets the dimensions.
		/// </summary>
		/// <value>The dimensions.</value>
		/// <remarks>The dimensions is how many image slots should be in this HP or how many child controls should be in this control.</remarks>
		public Size Dimensions
		{
			get{ return _slotManager.DesiredDimensions; }
			set{ _slotManager.DesiredDimensions = value; }
		}

		/// <summary>
		/// Gets or sets the size of the image.
		/// </summary>
		/// <value>The size of the image.</value>
		/// <remarks>
		/// This size represents the size an image wants to be irrespective
		/// of how many children are around. The size is in a scale of the whole
		/// screen where the width is the number of monitors across and the height
		/// is the 1.0f.
		/// </remarks>
		public Size ImageSize
		{
			get	{ return _slotManager.ImageSize; }
			set { _slotManager.ImageSize = value; }
		}
		internal bool NeedsEnumeration
		{
			get { return this._needsEnumeration; }
			set 
			{
				// While EnumerateControls is running, requests to set the flag are ignored, so the
				// slot manager setting it as slots are read cannot cause a second pass. A change
				// made during a pass is therefore lost.
				lock(this)
					_needsEnumeration = !_enumerating && value; 
			}
		}
		private IHangingProtocolParentControl Parent
		{get{ return _parent; } set{ this._parent = value; } }

		/// <summary>
		/// Gets or sets the Rectangle that bounds this HangingProtocolManager.  
		/// </summary>
		/// <value>The rectangle.</value>
		public Rectangle Rectangle
		{
			get { return this._slotManager.Rectangle; }
			set 
			{
				_slotManager.Rectangle = value;
				NeedsEnumeration = true;
			}
		}

		/// <summary>
		/// Gets or sets the slot manager.
		/// </summary>
		/// <value>The slot manager.</value>
		/// <remarks>
		/// The image slot manager determines how big to make each of the
		/// image slots that the hanging protocol manager will create.
		/// </remarks>
		public ImageSlotManager SlotManager
		{
			get { return this._slotManager; }
			set
			{
				this._slotManager = value;
				NeedsEnumeration = true;				
			}
		}
		#endregion // Properties

		#region Methods
		/// <summary>
		/// Assignes a list of Meltavex.Pacs.Documents.DicomDocument to the controls contained in this Hanging Protocol
		/// </summary>
		/// <param name="docs">List of Meltavex.Pacs.Documents.DicomDocument(s)</param>
		/// <param name="startIdx">The index to the first Meltavex.Pacs.Documents.DicomDocument to assign to the first control</param>
		/// <param name="allImagesLoaded">Value indicating whether all the images are loaded</param>
		/// <remarks>This should only be called after the documents are loaded</remarks>
		public void AssignDocumentsToControls( System.Collections.ArrayList docs, int startIdx, bool allImagesLoaded )
		{
			// Stops the parent's layout update for the whole assignment, so that setting each
			// Document does not make it lay out again.
			lock( docs )
			{
				int idx = 0;
				bool filled = false;
				this._suppressParentUpdate = true;
				// Controls is read each time round the loop and may re-enumerate. Documents from
				// startIdx go into slots in order until either the list or the controls run out.
				for( int i = startIdx; i < docs.Count && idx < this.Controls.Length; i++, idx++ )
				{
					this.Controls[idx].Document = (DicomDocument)docs[i];
				}

				if( idx == this.Controls.Length )
				{
					filled = true;
				}

				// Slots left over when the documents run out are cleared, so no image from an
				// earlier assignment stays on screen.
				for( ; idx < this.Controls.Length; idx++ )
				{
					this.Controls[idx].Document = null;
				}

				// The event fires when every control got a document, or when the caller says
				// nothing more will load. For example, 3 documents in 6 slots fire only if
				// allImagesLoaded is true.
				if( filled || allImagesLoaded )
				{
					this.FireControlsFilledEvent();
				}
				this._suppressParentUpdate = false;
			}
		}

		/// <summary>
		/// Assures that the controls are created for this hp.
		/// </summary>
		/// <remarks>
		/// This method does nothing if there are already controls created.
		/// </remarks>
		public void CreateControls()
		{
			//	dive into a lock
			lock( this )
			{
				// Failures are logged and swallowed. EnumerateControls sets NeedsEnumeration back
				// to true when it throws, so the next access tries again.
				if ( NeedsEnumeration )
					{ try { EnumerateControls(); UpdateControls(); } 
					catch(Exception aException){ LoggingExtensions.CreateMeltavexExceptionReport( aException, _slotManager, _controls, _parent );
							Logging.LogExceptionReport("LegacyHangingProtocol.CreateControls",aException,(string)null, (Logging.Context)null); }; }
			}
		}

		/// <summary>
		/// Removes all the DicomDocuments contained in this Hanging Protocol
		/// </summary>
		public void ClearAllDocuments()
		{
			lock( this )
			{
				if( this.Controls != null )
				{
					foreach( IHangingProtocolControl control in Controls )
					{
						if( control != null )
						{
							// Disposed WinForms controls are skipped, because setting their
							// Document could touch a dead handle.
							if ((control as System.Windows.Forms.Control != null) && (control as System.Windows.Forms.Control).IsDisposed == true) continue;
							
							control.Document = null;
							
							if( control.HPHasChildren && ((IHangingProtocolParentControl)control).HangingProtocol != null )
							{
								((IHangingProtocolParentControl)control).HangingProtocol.ClearAllDocuments();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes all the image slots in HangingProtocol.
		/// </summary>
		/// <remarks>
		/// <para>If the ImageSlot.UsePreferredSlotSize flags is set the ImageSlot will be resized
		/// based on the aspect ratio of the image and the monitors aspect ratio. In this
		/// case the slot will be initalized to the smallest size per monitor. If the flag
		/// is not set then slot manager will take into account the size that the slot is requesting
		/// and make it's monitor count agree.
		/// </para>
		/// <seealso cref="Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete.ImageSlotManager"/>
		/// </remarks>
		public void UpdateControls()
		{
			lock( this )
			{
				if( this.Controls != null )
				{
					foreach( IHangingProtocolControl control in Controls )
					{
						// Nested protocols are marked stale and updated recursively, so a change
						// in size here reaches every level.
						if( control.HPHasChildren )
						{
							((IHangingProtocolParentControl)control).HangingProtocol.NeedsEnumeration = true;
							((IHangingProtocolParentControl)control).HangingProtocol.UpdateControls();
						}					
					}
				}
			}
		}

		/// <summary>
		/// Parses the contents of a string that was stored with ToString.
		/// </summary>
		/// <param name="str"></param>
		public void FromString(string str)
		{
			FromString(str, false);
		}

		public void FromString(string str, bool reset)
		{
			lock( this )
			{
				// The format is single-space-separated tokens. An empty token, for example from
				// two spaces, will fail to parse later on.
				string[] split = str.Split(new char[] {' '});
				ArrayList sList = new ArrayList(split.Length);
				foreach(string s in split)
					sList.Add(s);

				this.LoadFromStringList(sList, reset);
			}
		}

		/// <summary>
		/// Loads the contents of this object from a string List.
		/// </summary>
		/// <param name="list">String list that represents a serialized version of this.</param>
		/// <param name="reset">If set all the scalers will be reset to their defaults.</param>
		/// <exception cref="ArgumentException">Thrown if contents of string are invalid.</exception>
		public void LoadFromStringList(ArrayList list, bool reset)
		{
			if ( list == null || list.Count < 1 )
			{
				return;
			}

			lock( this )
			{
				// The shared list is stored so that EnumerateControls can pass it to nested
				// protocols. Each level takes its own tokens from the front in depth-first order,
				// which matches the order ToString writes them.
				this._stringList = list;
				this._reset = reset;
				// The slot manager takes four tokens. This line then removes one more, so each
				// level uses five tokens in all. ToString writes four tokens plus a trailing
				// space, and FromString's split turns that trailing space into an empty token that
				// is removed here.
				this._slotManager.LoadFromStringList(list, reset);

				list.RemoveAt(0);// Remove this grid parameter information.				

				CreateControls();
				this._stringList = null;
				this._reset = false;
			}
		}


		/// <summary>
		/// Gets a string that represents the serialized version of this grid.
		/// </summary>
		/// <returns>Serialized version of this.</returns>
		public override string ToString()
		{
			lock( this )
			{
				// Capacity and maximum are both 4096, so a deeply nested layout whose text goes
				// over that throws ArgumentOutOfRangeException.
				System.Text.StringBuilder builder = new System.Text.StringBuilder( 4096, 4096 );
			
				builder.AppendFormat("{0} ", this._slotManager.ToString());
				// The first control alone decides whether children are written out, so every
				// control is assumed to be nested when the first one is.
				if( this.Controls.Length != 0 && this.Controls[0].HPHasChildren )
				{
					foreach(IHangingProtocolControl control in this.Controls)
					{
						builder.Append( ((IHangingProtocolParentControl)control).HangingProtocol.ToString() );
					}
				}
				
				return builder.ToString();
			}

		}
		#endregion // Methods

		private void FireControlsFilledEvent()
		{
			if( ControlsFilled != null )
			{
				ControlsFilled(this, EventArgs.Empty);
			}
		}

		#region Events
		public event EventHandler ControlsFilled;
		#endregion

		#region Private/Protected Methods
		// Assures that the ImageSlots are enumerated.
		protected void EnumerateControls()
		{
			// _enumerating is set before NeedsEnumeration is cleared, so that a slot read that
			// marks the layout stale during this pass is ignored.
			_enumerating = true;
			NeedsEnumeration = false;
			try
			{
				// Locks are always taken with the control lock first and the slot lock second.
				// Keep this order wherever both are held.
				lock( this._controlLock )
				{
					lock ( this._slotLock )
					{
						bool layoutChanged = false;
						ImageSlotManager.Slot[] slots = this._slotManager.Slots;
						int i = 0;

						// Check to see if we need to make more controls or there are more controls than we need
						if ( this._controls == null || (slots.Length != this._controls.Length && slots.Length != 0) )
						{
							layoutChanged = true;
							IHangingProtocolControl[] newControls = new IHangingProtocolControl[slots.Length];
							for ( ; i < newControls.Length; i++ )
							{
								// Existing controls are reused by index, so their documents and
								// handles survive a change of size. Slots with no parent stay
								// null.
								if ( this._controls != null && i < this._controls.Length  && this._controls[i] != null )
								{
									newControls[i] = this._controls[i];
								}
								else if( this._parent != null )
								{
									newControls[i] = this._parent.CreateChildControl(i);
								}
							}

							System.Collections.Generic.List<IHangingProtocolControl> removedControls = new System.Collections.Generic.List<IHangingProtocolControl>();
							// Here i carries on from the end of the new array, so only controls
							// beyond the new count are cleared and removed.
							for ( ; this._controls != null && i < this._controls.Length; i++ )
							{
								if( this._controls[i] != null )
								{
									this._controls[i].Document = null;
									removedControls.Add( this._controls[i] );
								}
							}

							// The array is swapped before the parent removes the controls, so any
							// callback from the parent sees the new set.
							this._controls = newControls;
							if( this._parent != null )
							{
								foreach( IHangingProtocolControl control in removedControls )
								{
									this._parent.RemoveChildControl( control );
								}
							}
						}

						// Update each control
						i = 0;
						for ( ; i < this._controls.Length; i++ )
						{
							if ( this._controls[i] != null )
							{
								this._controls[i].ID = i;
								// The slot array can be shorter than the controls array when Slots
								// returned empty, in which case this index can go past its end.
								if ( slots[i] != null )
								{
									slots[i].LayoutControl( this._controls[i] );
								}
								
								// A nested protocol takes its own tokens from the stored list.
								// When not loading, _stringList is null and LoadFromStringList
								// returns at once.
								if ( this._controls[i].HPHasChildren )
								{
									((IHangingProtocolParentControl)this._controls[i]).HangingProtocol.LoadFromStringList( this._stringList, this._reset );									
								}
							}
						}
						// Update the parent's layout if we have to(defer so that all controls can be consistently updated)
						if( this.Parent != null & layoutChanged & this._suppressParentUpdate == false)
							this.Parent.UpdateControls();
					}
				}				
			}
			catch(Exception)
			{
				// Marking the layout stale again lets the next Controls access retry the pass.
				NeedsEnumeration = true;
				throw;
			}
			finally
			{
				this._enumerating = false;
			}
		}
		#endregion // Private/Protected Methods
	}
	#endregion // LegacyHangingProtocol
}
