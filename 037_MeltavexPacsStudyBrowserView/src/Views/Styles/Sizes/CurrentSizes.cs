/*
 * Holds scalable UI sizes in one shared object that raises property-change notifications for
 * bindings. CurrentSizes.Instance creates a single CurrentSizeData. Its constructor applies scale
 * 3 and then subscribes to ThemesMediator SizeChanged. Each later message recomputes every size
 * from the integer scale with a fixed linear formula. Setters raise a notification only when the
 * value actually changes.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes {
	/// <summary>
	/// Tracks the current sizes.
	/// </summary>
	public class CurrentSizes
	{
		/// <summary>
		/// Reading this triggers creation of the shared data, which subscribes it to SizeChanged.
		/// </summary>
		public static CurrentSizeData Instance
		{
			get { return _Instance; }
		}

		private static readonly CurrentSizeData _Instance =  new CurrentSizeData();
	}

	/// <summary>
	/// Each property stores an int and raises PropertyChanged through NotifyPropertyObject, naming
	/// itself with a lambda, only when the new value differs.
	/// </summary>
	public class CurrentSizeData : NotifyPropertyObject
	{
         int _mediumFontSize;
		 public int MediumFontSize
		 {
			get
			{
				return _mediumFontSize;
			}
			set
			{
				// Sending the same scale twice therefore raises no notifications the second time.
				if (_mediumFontSize != value)
				{
					_mediumFontSize = value;
					RaisePropertyChanged(()=>MediumFontSize);
				}
			}
		}
        
		 int _smallFontSize;
        public int SmallFontSize
		 {
			get
			{
				return _smallFontSize;
			}
			set
			{
				if (_smallFontSize != value)
				{
					_smallFontSize = value;
					RaisePropertyChanged(()=> SmallFontSize);
				}
			}
		}

         int _largeFontSize;
		 public int LargeFontSize
		 {
			get
			{
				return _largeFontSize;
			}
			set
			{
				if (_largeFontSize != value)
				{
					_largeFontSize = value;
					RaisePropertyChanged(()=> LargeFontSize);
				}
			}
		}
        
		 int _iconSize;
		 public int IconSize
		 {
			get
			{
				return _iconSize;
			}
			set
			{
				if (_iconSize != value)
				{
					_iconSize = value;
					RaisePropertyChanged(()=>IconSize);
				}
			}
		}
        
		 int _buttonSize;
		 public int ButtonSize
		 {
			get
			{
				return _buttonSize;
			}
			set
			{
				if (_buttonSize != value)
				{
					_buttonSize = value;
					RaisePropertyChanged(()=>ButtonSize);
				}
			}
		}
        
		 int _headerSize;
		 public int HeaderSize
		 {
			get
			{
				return _headerSize;
			}
			set
			{
				if (_headerSize != value)
				{
					_headerSize = value;
					RaisePropertyChanged(()=>HeaderSize);
				}
			}
		}
        
		 int _filterHeader;
		 public int FilterHeader
		 {
			get
			{
				return _filterHeader;
			}
			set
			{
				if (_filterHeader != value)
				{
					_filterHeader = value;
					RaisePropertyChanged(()=>FilterHeader);
				}
			}
		}

         int _customTabControlWidth;
		 public int CustomTabControlWidth
		 {
			get
			{
				return _customTabControlWidth;
			}
			set
			{
				if (_customTabControlWidth != value)
				{
					_customTabControlWidth = value;
					RaisePropertyChanged(()=>CustomTabControlWidth);
				}
			}
		}

        int _thumbnailSize;
        public int ThumbnailSize
        {
            get
            {
                return _thumbnailSize;
            }
            set
            {
                if (_thumbnailSize != value)
                {
                    _thumbnailSize = value;
                    RaisePropertyChanged(() => ThumbnailSize);
                }
            }
        }

        int _toolbarLargeImageSize;
        public int ToolbarLargeImageSize
        {
            get
            {
                return _toolbarLargeImageSize;
            }
            set
            {
                if (_toolbarLargeImageSize != value)
                {
                    _toolbarLargeImageSize = value;
                    RaisePropertyChanged(() => ToolbarLargeImageSize);
                }
            }
        }

        int _toolbarSmallImageSize;
        public int ToolbarSmallImageSize
        {
            get
            {
                return _toolbarSmallImageSize;
            }
            set
            {
                if (_toolbarSmallImageSize != value)
                {
                    _toolbarSmallImageSize = value;
                    RaisePropertyChanged(() => ToolbarSmallImageSize);
                }
            }
        }

		public CurrentSizeData()
		{
			// Sets the starting sizes before any message arrives. With scale 3: medium font 14,
			// small 12, large 16, button 24, icon 16, header 40, filter header 30, tab width 210,
			// thumbnail 126, and toolbar images 55 and 23.
			OnFontSizeChanged(3);
            // Registered after the initial call, so this is the one place sizes are first set.
            ThemesMediator.Instance.Register(ThemesMediatorMessages.SizeChanged, OnFontSizeChanged);
		}

	    private void OnFontSizeChanged(object obj)
		{
			// The payload must be a boxed int; a null or other type makes this cast throw.
			var scale = (int)obj;
		    // Every size is a base plus a step times the scale. Scale 0 gives the bases (medium 8,
		    // small 6, large 10); each step up adds 2 to each font.
		    MediumFontSize = 8 + (2 * scale);
		    SmallFontSize = 6 + (2 * scale);
		    LargeFontSize = 10 + (2 * scale);
            ButtonSize = 18 + (2 * scale);
            IconSize = 10 + (2 * scale);
            // Header and filter header grow by 4 per step, twice as fast as the fonts.
            HeaderSize = 28 + (4 * scale);
		    FilterHeader = 18 + (4 * scale);
		    // The tab width grows fastest, 30 per step, so scale 5 gives 120 + 150 = 270.
		    CustomTabControlWidth = 120 + (30 * scale);
            ThumbnailSize = 108 + (6 * scale);
            ToolbarLargeImageSize = 40 + (5 * scale);
            // Both toolbar image sizes add 5 per step and keep a constant gap of 32. For example,
            // scale 2 gives 50 and 18.
            ToolbarSmallImageSize = 8 + (5 * scale);
        }
	}
}
