using System;
using System.Windows.Forms;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
    /// <summary>
    /// MPR User Control
    /// </summary>
    /// <seealso cref="System.Windows.Forms.UserControl" />
    public class MprControl : UserControl
    {
        #region Delegates and Events

        /// <summary>
        /// Occurs when [image captured].
        /// </summary>
        public event ImageCapturedHandler ImageCaptured;

        /// <summary>
        /// Occurs when [begin capture].
        /// </summary>
        public event CaptureHandler BeginCapture;

        /// <summary>
        /// Occurs when [end capture].
        /// </summary>
        public event CaptureHandler EndCapture;

        /// <summary>
        /// Occurs when [images loaded].
        /// </summary>
        public event EventHandler ImagesLoaded;

        /// <summary>
        /// Occurs when [out of memory].
        /// </summary>
        public event EventHandler OutOfMemory;

        /// <summary>
        /// Raised when MPR preferences change.
        /// </summary>
        public event EventHandler<PreferenceChangedEventArgs> PreferenceChanged;

        /// <summary>
        /// Raised before any preferences are changed.
        /// </summary>
        public event EventHandler PreferencesChanging;

        /// <summary>
        /// Raised after any preferences are changed.
        /// </summary>
        public event EventHandler PreferencesChanged;

        /// <summary>
        /// Occurs when [reset control]
        /// Used to notify any other classes that hold a reference to the control to drop that reference
        /// </summary>
        public event EventHandler ResetControl;

        #endregion

        private IMprPreferences _preferences;
        /// <summary>
        /// -1 means no default window is set. See DefaultWindow.
        /// </summary>
        private int _defaultWindow = -1;
        private int _defaultLevel = -1;
        #region Public Members

        /// <summary>
        /// Constructor that takes a <see cref="IMprPreferences"/>.
        /// </summary>
        /// <param name="preferences">The preferences.</param>
        public MprControl(IMprPreferences preferences)
        {
            // The preferences argument is stored without a null check, and no change events are
            // raised here. This differs from the Preferences setter.
            _preferences = preferences;
        }

        /// <summary>
        /// Gets or sets int the default level setting
        /// Set to -1 for the default useage of a non CT
        /// </summary>
        public int DefaultLevel
        {
            get
            {
                return this._defaultLevel;
            }
            set
            {
                this._defaultLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets int the default window setting
        /// Set to -1 for the default useage of a non CT
        /// </summary>
        public int DefaultWindow
        {
            get
            {
                return this._defaultWindow;
            }
            set
            {
                this._defaultWindow = value;
            }
        }
        /// <summary>
        /// Gets or sets the preferences.
        /// </summary>
        /// <value>The preferences.</value>
        /// <exception cref="System.ArgumentNullException"></exception>
        public IMprPreferences Preferences
        {
            get
            {
                return _preferences;
            }
            set
            {
                if (value == null)
                {
                    // Null is refused before PreferencesChanging is raised, so listeners never see
                    // a change begin for a null value.
                    throw new ArgumentNullException();
                }

                // The order matters: listeners get PreferencesChanging while the old preferences
                // are still in place, and PreferencesChanged once the new ones are set. The
                // handler for individual preference changes is not attached to either object here.
                OnPreferencesChanging();
                _preferences = value;
                OnPreferencesChanged();
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Raises the <see cref="ImageCaptured"/> event when the MPR Control  captures an image.
        /// </summary>
        /// <param name="dicomImage"></param>
        protected virtual void OnImageCaptured(byte[] dicomImage)
        {
            // Each raiser tests for subscribers first. Raising an event that has no subscribers
            // would throw a NullReferenceException.
            if (this.ImageCaptured != null)
            {
                this.ImageCaptured(dicomImage);
            }
        }

        /// <summary>
        /// Raises the <see cref="BeginCapture"/> event when the MPR Control  is preparing to start a capture loop.
        /// </summary>
        protected virtual void OnBeginCapture()
        {
            if (this.BeginCapture != null)
            {
                this.BeginCapture();
            }
        }

        /// <summary>
        /// Raises the <see cref="EndCapture"/> event when the MPR Control  has completed a capture loop.
        /// </summary>
        protected virtual void OnEndCapture()
        {
            if (this.EndCapture != null)
            {
                this.EndCapture();
            }
        }

        /// <summary>
        /// Raises the <see cref="ImagesLoaded"/> event when the MPR Control load has completed.
        /// </summary>
        protected virtual void OnImagesLoaded()
        {
            if (this.ImagesLoaded != null)
            {
                this.ImagesLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="OutOfMemory"/> event when the MPR Control runs out of memory.
        /// </summary>
        protected virtual void OnOutOfMemory()
        {
            if (this.OutOfMemory != null)
            {
                this.OutOfMemory(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disable background painting to prevent white artifacts from appearing during property change updates.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //Do nothing to prevent the background from being drawn.
            //The OnPaint event will redraw the image as needed.
            //Some work is required to ensure that partial backgrounds
            //are redrawn since OnPaint does not draw the complete client area.
        }

        /// <summary>
        /// Responds to <see cref="IMprPreferences.PreferenceChanged"/> events.
        /// </summary>
        private void OnPreferenceChanged(object sender, PreferenceChangedEventArgs e)
        {
            // This handler passes the preference number on as this control's own PreferenceChanged
            // event, with this control as the sender.
            OnPreferenceChanged(e.Preference);
        }

        /// <summary>
        /// Raises the <see cref="PreferenceChanged"/> event.
        /// </summary>
        /// <param name="preference">The modified preference.</param>
        protected virtual void OnPreferenceChanged(int preference)
        {
            if (this.PreferenceChanged != null)
            {
                // The number is passed through without a range check. MprPreference gives the
                // values 1 through 19.
                this.PreferenceChanged(this, new PreferenceChangedEventArgs(preference));
            }
        }

        /// <summary>
        /// Raises the <see cref="PreferencesChanging"/> event.
        /// </summary>
        protected virtual void OnPreferencesChanging()
        {
            if (this.PreferencesChanging != null)
            {
                this.PreferencesChanging(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Raises the <see cref="PreferencesChanged"/> event.
        /// </summary>
        protected virtual void OnPreferencesChanged()
        {
            if (this.PreferencesChanged != null)
            {
                this.PreferencesChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Raises the <see cref="ResetControl"/> event.
        /// </summary>
        protected virtual void OnResetControl()
        {
            if (this.ResetControl != null)
            {
                this.ResetControl(this, EventArgs.Empty);
            }
        }
        #endregion
    }

    /// <summary>
    /// Enumerates tMPR preferences used with the <see cref="MprControl.PreferenceChanged"/> event.
    /// </summary>
    public class MprPreference
    {
        /// <summary>
        /// The background color.
        /// </summary>
        public const int BackgroundColor = 1;

        /// <summary>
        /// The default mode.
        /// </summary>
        public const int DefaultMode = 2;

        /// <summary>
        /// The default slab thickness mm.
        /// </summary>
        public const int DefaultSlabThicknessMM = 3;

        /// <summary>
        /// The default specialized m pr view.
        /// </summary>
        public const int DefaultSpecializedMPRView = 4;

        /// <summary>
        /// The emphasize lines.
        /// </summary>
        public const int EmphasizeLines = 5;

        /// <summary>
        /// The image layout.
        /// </summary>
        public const int ImageLayout = 6;

        /// <summary>
        /// The orientation label format.
        /// </summary>
        public const int OrientationLabelFormat = 7;

        /// <summary>
        /// The rotation step degrees.
        /// </summary>
        public const int RotationStepDegrees = 8;

        /// <summary>
        /// The show annotations.
        /// </summary>
        public const int ShowAnnotations = 9;

        /// <summary>
        /// The show borders.
        /// </summary>
        public const int ShowBorders = 10;

        /// <summary>
        /// The show crosshairs.
        /// </summary>
        public const int ShowCrosshairs = 11;

        /// <summary>
        /// The show label s.
        /// </summary>
        public const int ShowLabels = 12;

        /// <summary>
        /// The show scale.
        /// </summary>
        public const int ShowScale = 13;

        /// <summary>
        /// The show titles.
        /// </summary>
        public const int ShowTitles = 14;

        /// <summary>
        /// The show vo i outline.
        /// </summary>
        public const int ShowVoiOutline = 15;

        /// <summary>
        /// The scroll delta ortho mm.
        /// </summary>
        public const int OrthoDeltaMM = 16;

        /// <summary>
        /// The scroll delta specialized mm.
        /// </summary>
        public const int SpecializedDeltaMM = 17;

        /// <summary>
        /// The slab rendering method.
        /// </summary>
        public const int SlabRenderingMethod = 18;

        /// <summary>
        /// The vr shading type.
        /// </summary>
        public const int VrShading = 19;

        /// <summary>
        /// Initializes a new instance of the <see cref="MprPreference"/> class.
        /// </summary>
        private MprPreference()
        {
        }

        /// <summary>
        /// Used to assign a value to each preference when calling
        /// <see cref="MprControl.OnPreferenceChanged(int)"/>.  The preferences
        /// should align with the batch preference settings as reflected
        /// by the constants defined above.  Valid values are 1 through 19.
        /// </summary>
        private enum Preference
        {
            /// <summary>
            /// 0 has no matching public constant in MprPreference. The other members keep the same
            /// numbers as the constants above, so the two lists must be changed together.
            /// </summary>
            None = 0,
            BackgroundColor = 1,
            DefaultMode = 2,
            DefaultSlabThicknessMM = 3,
            DefaultSpecializedViewMode = 4,
            EmphasizeLines = 5,
            ImageLayout = 6,
            OrientationLabelFormat = 7,
            RotationStepDegrees = 8,
            ShowAnnotations = 9,
            ShowBorders = 10,
            ShowCrosshairs = 11,
            ShowLabels = 12,
            ShowScale = 13,
            ShowTitles = 14,
            ShowVoiOutline = 15,
            ScrollDeltaOrthoMM = 16,
            ScrollDeltaSpecializedMM = 17,
            SlabRenderingMethod = 18,
            VrShading = 19,
        }
    }

    /// <exclude/>
    public class InvalidDispatchIDException : ApplicationException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public InvalidDispatchIDException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the InvalidDispatchIDException class.
        /// </summary>
        /// <param name="message">The exception message</param>
        public InvalidDispatchIDException(string message)
            : base(message)
        {
        }


        /// <summary>
        /// Initializes a new instance of the InvalidDispatchIDException class.
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="innerException">The inner exception.</param>
        public InvalidDispatchIDException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
};
