using System;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.Common.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Rendering
{
	/// <summary>
	/// The ViewModel that represents the state of the 3D viewer controls, can be bound to UI 
	/// and generates the commands that corrospond with those UI elements.
	/// </summary>
	public class RenderingViewModel : INotifyPropertyChanged
	{

		private DrawingContainer3D _container;

		private LightingTechnique _originalLighting;

		private BlendingTechnique _originalBlending;

		private FilteringTechnique _originalFiltering;

		private float _originalPlaneSpacingMoving;

		private Vector3 _originalLightingVector;

		//sampling slider value (0 is bilinear, 1 is MIP)
		private float _sampling;

		/// <summary>
		/// Scales a sun offset into a light direction component. Sun positions 0..60 on the
		/// 75-pixel canvas map to -20..12.
		/// </summary>
		private float LightDirectionScale = 40f;
		//lighting mode (intensity is in a separate slider)
		private int _lighting;

		//sets the rendering visible or not
		private bool _threeDWindow;
		//flag for fusion or regular
		private bool _isFusion;

		/// <summary>
		/// Canvas pixel offsets of the sun control, always clamped to 0..(canvas minus sun size).
		/// </summary>
		private int _sunTop;
		private int _sunLeft;

		private bool _dragging;
		private Visibility _lightingVisibility;

		//current series ID
		private string _currentSeriesID;

		//do commands
		private ICommand _commandAverage;
		private ICommand _commandMin;
		private ICommand _commandAdd;
		private ICommand _commandMax;
		private ICommand _commandStartDragging;

		/// <summary>
		/// Used to bind to UI
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		//Brush for drawing box for plane control
		private Brush _canvasColor = new SolidColorBrush(Colors.Black);

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="container">DrawingContainer</param>
		public RenderingViewModel(DrawingContainer3D container)
		{
			// In fusion mode, blending is written to both image layers instead of only the current
			// series.
			if (container is FusionContainer3D)
			{
				_isFusion = true;
			}

			_container = container;

			// The series ID is captured once, so DoCommand and CancellationReset keep acting on
			// this series even if the scene's current series changes later.
			_currentSeriesID = _container.Scene.CurrentSeriesID;

			//save the original values for cancellation
			_originalLighting = _container.ViewSettings.LightingTechnique;

			// One blending value is saved, and on cancel it is restored to both BlendingTechnique
			// and FusionBlendingTechnique.
			_originalBlending = _container.Scene.GetCurrentVolumeSettings(_container.FixedView).BlendingTechnique;

			_originalFiltering = _container.ViewSettings.FilteringTechnique;

			_originalLightingVector = _container.Camera.LightDirection;

			_originalPlaneSpacingMoving = _container.ViewSettings.PlaneSpacingMoving;

			//set the sampling and lighting values that will initiate the controls

			//if lighting is enabled, set the Lighting property
			if (_container.Scene.GetCurrentVolumeSettings(_container.FixedView).BlendingTechnique == BlendingTechnique.VR || _container.Scene.GetCurrentVolumeSettings(_container.FixedView).BlendingTechnique == BlendingTechnique.VR)
			{
				// This goes through the Lighting setter, so it writes the settings and fires a
				// redraw during construction.
				SetLighting();
			}

			// _sampling starts at 0, so with Linear filtering the setter sees no change and
			// neither reapplies filtering nor redraws.
			SetSampling();

			//if we are in 3D, set _threeDWindow to true
			if ((_container.FixedView & (FixedView.ThreeD | FixedView.Endoscopic | FixedView.Panorama)) != 0)
			{
				_threeDWindow = true;
			}
		}

		//sets sampling from the view settings
		private void SetSampling()
		{
			//bi linear
			if (_container.ViewSettings.FilteringTechnique == FilteringTechnique.Linear)
			{
				// 0 is the value DetermineFiltering maps back to Linear.
				Sampling = 0f;
				return;
			}

			//nearest neighbor
			if (_container.ViewSettings.FilteringTechnique == FilteringTechnique.Nearest)
			{
				// Any negative value maps back to Nearest. -0.3 only sets the slider position.
				Sampling = -.3f;
				return;
			}

			//custom
			Sampling = _container.ViewSettings.ParameterizedFilter_B;
		}

		//set Lighting from the view settings
		private void SetLighting()
		{
			// Only DVR has a radio value other than 0. Under SGIShaded, Lighting stays at its
			// default of 0.
			if (_container.GetVolumeSettings(_container.Scene.CurrentSeriesID).BlendingTechnique == BlendingTechnique.VR)
			{
				if (_container.ViewSettings.LightingTechnique == LightingTechnique.Sample3)
				{
					Lighting = 1;
				}
				else if (_container.ViewSettings.LightingTechnique == LightingTechnique.Sample6)
				{
					Lighting = 2;
				}
				else if (_container.ViewSettings.LightingTechnique == LightingTechnique.Sample24)
				{
					Lighting = 3;
				}
			}
		}

		/// <summary>
		/// get the DrawingContainer3D
		/// </summary>
		/// <returns></returns>
		public DrawingContainer3D GetContainer()
		{
			return _container;
		}

		/// <summary>
		/// resets the container to original conditions on close.
		/// </summary>
		public void CancellationReset()
		{
			_container.ViewSettings.LightingTechnique = _originalLighting;

			// Restores X and Y as well, both of which the sun control overwrites.
			_container.Camera.LightDirection = _originalLightingVector;

			_container.ViewSettings.FilteringTechnique = _originalFiltering;

			// Goes through the property, so the value is applied and redrawn only if it differs
			// and is not below the current stationary spacing.
			PlaneSpacingMoving = _originalPlaneSpacingMoving;

			if (!_isFusion)
			{
				_container.GetVolumeSettings(_currentSeriesID).FusionBlendingTechnique = _originalBlending;
				_container.GetVolumeSettings(_currentSeriesID).BlendingTechnique = _originalBlending;
			}
			else
			{
				_container.GetVolumeSettings(_container.ImageLayers[0]).BlendingTechnique = _originalBlending;
				_container.GetVolumeSettings(_container.ImageLayers[1]).BlendingTechnique = _originalBlending;
                _container.GetVolumeSettings(_container.ImageLayers[0]).FusionBlendingTechnique = _originalBlending;
                _container.GetVolumeSettings(_container.ImageLayers[1]).FusionBlendingTechnique = _originalBlending;
			}
			
			//reset the Timer, checks for quality reversion
			_container.RenderingTimeOK();

			//just render if 3D
			_container.Scene.ChangeSignal.Fire(_container, false, DrawStage.Stage2_Image, DrawType.Image, null);
		}

		/// <summary>
		/// whether the rendering is disabled while a UI control is being moved
		/// </summary>
		public bool Dragging
		{
			get { return _dragging; }
			set
			{
				if (value != _dragging)
				{
					_dragging = value;

					OnPropertyChanged("Dragging");
				}

			}
		}

		/// <summary>
		/// left margin of the Sun control
		/// </summary>
		public int SunLeft
		{
			get { return _sunLeft; }
			set
			{
				if (value != _sunLeft)
				{
					// Keeps the whole 15-pixel sun inside the 75-pixel canvas, giving a range of
					// 0..60.
					if (value > CanvasWidth - SunWidth)
					{ value = CanvasWidth - SunWidth; }
					else if (value < 0)
					{ value = 0; }

					// Worked example: left 60 gives (60/75 - 0.5) * 40 = 12, and left 0 gives -20.
					var valX = (float)(((float)value / (float)CanvasWidth - 0.5) * LightDirectionScale);

					var oldDirection = _container.Camera.LightDirection;
					// Only X changes. Y and Z keep the values from the current light direction.
					_container.Camera.LightDirection = new Vector3(valX, oldDirection.Y, oldDirection.Z);

					RedrawContainer(false);

					// The clamped value is stored and notified, so the bound control snaps back
					// inside the canvas.
					_sunLeft = value;

					OnPropertyChanged("SunLeft");
				}
			}
		}

		/// <summary>
		/// top margin of the Sun control
		/// </summary>
		public int SunTop
		{
			get { return _sunTop; }
			set
			{

				if (value != _sunTop)
				{
					if (value > CanvasHeight - SunHeight)
					{ value = CanvasHeight - SunHeight; }
					else if (value < 0)
					{ value = 0; }

					// Same mapping as SunLeft applied to Y. Top 30 gives (30/75 - 0.5) * 40 = -4.
					var valY = (float)(((float)value / (float)CanvasHeight - 0.5) * LightDirectionScale);
					var oldDirection = _container.Camera.LightDirection;
					_container.Camera.LightDirection = new Vector3(oldDirection.X, valY, oldDirection.Z);

					RedrawContainer(false);

					_sunTop = value;

					OnPropertyChanged("SunTop");
				}
			}
		}

		/// <summary>
		/// Sets the plane spacing while moving, separate from stationary to increase rendering rate while dragging
		/// </summary>
		public float PlaneSpacingMoving
		{
			get
			{
				return _container.ViewSettings.PlaneSpacingMoving;
			}

			set
			{
				//if it's not the same as the current value and not less than the stationary spacing
				if (_container.ViewSettings.PlaneSpacingMoving != value && value >= _container.ViewSettings.PlaneSpacing)
				{
					_container.ViewSettings.PlaneSpacingMoving = value;
					OnPropertyChanged("PlaneSpacingMoving");
					// Notified together with PlaneSpacingMoving so the slider's lower bound
					// refreshes as well.
					OnPropertyChanged("MinPlaneSpaceMoving");
					//redraw
					RedrawContainer(true);
				}
			}
		}

		/// <summary>
		/// determines the minimum plane spacing while moving (the stationary plane spacing)
		/// </summary>
		public float MinPlaneSpaceMoving
		{
			get
			{
				return _container.ViewSettings.PlaneSpacing;
			}
		}

		/// <summary>
		/// Color of the bounding box of Plane control
		/// </summary>
		public Brush CanvasColor
		{
			get { return _canvasColor; }
			set
			{
				_canvasColor = value;

				OnPropertyChanged("CanvasColor");
			}
		}

		//rerender function for either stationary or moving
		private void RedrawContainer(bool rapid)
		{
			_container.RenderingTimeOK();

			// rapid is passed through as the second argument. Everything else matches the other
			// redraws.
			_container.Scene.ChangeSignal.Fire(_container, rapid, DrawStage.Stage2_Image, DrawType.Image, null);
		}

		/// <summary>
		/// width of the Sun pointer control
		/// </summary>
		public int SunWidth
		{
			get
			{
				return 15;
			}
		}

		/// <summary>
		/// height of the Sun pointer control
		/// </summary>
		public int SunHeight
		{
			get
			{
				return 15;
			}
		}

		/// <summary>
		/// height of the region for the sun to move within
		/// </summary>
		public int CanvasHeight
		{
			get
			{
				return 75;
			}
		}

		/// <summary>
		/// width of the region for the sun to move within
		/// </summary>
		public int CanvasWidth
		{
			get
			{
				return 75;
			}
		}

		/// <summary>
		/// return whether MIP projection is selected
		/// </summary>
		/// <returns></returns>
		public bool IsMaxSelected
		{
			get
			{
				// Reports false in fusion mode regardless of the blending technique.
				if (!_isFusion && _container.Scene.GetCurrentVolumeSettings(_container.FixedView).BlendingTechnique == BlendingTechnique.Max)
				{
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// return whether Min is selected
		/// </summary>
		/// <returns></returns>
		public bool IsMinSelected
		{
			get
			{
				if (!_isFusion && _container.Scene.GetCurrentVolumeSettings(_container.FixedView).BlendingTechnique == BlendingTechnique.Min)
				{
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// return whether Average is selected
		/// </summary>
		/// <returns></returns>
		public bool IsAvgSelected
		{
			get
			{
				if (!_isFusion)
				{
					VolumeSettings settings = _container.Scene.GetCurrentVolumeSettings(_container.FixedView);

					if (_isFusion)
					{
						if (settings.FusionBlendingTechnique == BlendingTechnique.Average)
						{
							return true;
						}
					}
					else if (settings.BlendingTechnique == BlendingTechnique.Average)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// return whether 3D is selected
		/// </summary>
		/// <returns></returns>
		public bool Is3DSelected
		{
			get
			{
				VolumeSettings settings = _container.Scene.GetCurrentVolumeSettings(_container.FixedView);

				if (settings.BlendingTechnique == BlendingTechnique.VR)
				{
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// Determines whether we are in a visible 3D window (the only windows that expose 3D rendering)
		/// </summary>
		public Visibility Is3DVisible
		{
			get
			{
				if (_threeDWindow)
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

        /// <summary>
        /// Determines whether the mode is fusion
        /// </summary>
        public Visibility IsFusionMode
        {
            get
            {
                // More than one image loader means fusion, and then the control is hidden.
                if (_container.Scene.ImageLoaders.Count > 1)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

		/// <summary>
		/// Which lighting technique, binds to the Radio control
		/// </summary>
		public int Lighting
		{
			get
			{
				return _lighting;
			}

			set
			{
				// Set without an equality check, so reselecting the same radio still rewrites the
				// settings and redraws.
				_lighting = value;
				OnPropertyChanged("Lighting");
				DoCommand("Lighting");
				// Raised after DoCommand, because IsLightingEnabled reads the blending that
				// DoCommand has just changed.
				OnPropertyChanged("IsLightingEnabled");
			}
		}

		/// <summary>
		/// Whether the lighting is enabled
		/// </summary>
		public bool IsLightingEnabled
		{
			get
			{
				// Lighting counts as enabled only under a 3D technique with a radio value above 0.
				if (Is3DSelected && Lighting > 0)
				{
					// This getter has a side effect: it also recolours the sun canvas, black when
					// enabled and gray when not.
					CanvasColor = new SolidColorBrush(Colors.Black);
					return true;
				}
				CanvasColor = new SolidColorBrush(Colors.Gray);

				return false;
			}

		}

		/// <summary>
		/// whether the lighting visibility should be shown, depends upon effect rather than a separate flag
		/// </summary>
		public Visibility LightingVisibility
		{
			get
			{
				if (Is3DVisible == Visibility.Visible && _container.FixedView != FixedView.Endoscopic && _container.FixedView != FixedView.Panorama)
				{
					_lightingVisibility = Visibility.Visible;

					// This is the inverse of the SunTop mapping. A Y of -4 gives 75 * (-0.1 + 0.5)
					// = 30. Assigning through the setters clamps the position and redraws.
					SunTop = (int)(CanvasHeight * (_container.Camera.LightDirection.Y / LightDirectionScale + 0.5));
					SunLeft = (int)(CanvasWidth * (_container.Camera.LightDirection.X / LightDirectionScale + 0.5));
				}
				else
				{
					_lightingVisibility = Visibility.Collapsed;
				}
				return _lightingVisibility;
			}
		}

		/// <summary>
		/// Which sampling method (bilinear, mip, or something in between)
		/// </summary>
		public float Sampling
		{
			get
			{
				return _sampling;
			}

			set
			{
				// Assigning an equal value skips both the filtering update and the redraw.
				if (_sampling != value)
				{
					_sampling = value;
					OnPropertyChanged("Sampling");
					DetermineFiltering();
				}
			}
		}

		/// <summary>
		/// Sets the Container's filtering methods
		/// </summary>
		private void DetermineFiltering()
		{
			//if negative, use Nearest Neighbor (fast as heck)
			if (Sampling < 0f)
			{
				_container.ViewSettings.FilteringTechnique = FilteringTechnique.Nearest;
			}
			//if zero, use linear
			else if (Sampling == 0f)
			{
				_container.ViewSettings.FilteringTechnique = FilteringTechnique.Linear;
			}
			//if positive, use parameterized filter for something in between mip and bilinear
			else
			{
				_container.ViewSettings.FilteringTechnique = FilteringTechnique.Parameterized;

				_container.ViewSettings.ParameterizedFilter_B = Sampling;

				// C = 0.5 - B/2, so B = 0.4 gives C = 0.3, and B = 1 gives C = 0.
				_container.ViewSettings.ParameterizedFilter_C = .5f - (Sampling / 2);
			}

			//reset the timer, checks for reversion to higher quality
			_container.RenderingTimeOK();

			//redraw
			_container.Scene.ChangeSignal.Fire(_container, false, DrawStage.Stage2_Image, DrawType.Image, null);
		}

		/// <summary>
		/// Fires the Average function (binds to UI element)
		/// </summary>
		public ICommand CommandAverage
		{
			get
			{
				// Each command is created lazily on first binding and then reused.
				if (_commandAverage == null)
					_commandAverage = new DelegateCommand(param => DoCommand("Average"), null);
				return _commandAverage;
			}
		}

		/// <summary>
		/// Fires the Min function (binds to UI element)
		/// </summary>
		public ICommand CommandMin
		{
			get
			{
				if (_commandMin == null)
					_commandMin = new DelegateCommand(param => DoCommand("Min"), null);
				return _commandMin;
			}
		}

		/// <summary>
		/// Fires the Max function (binds to UI element)
		/// </summary>
		public ICommand CommandMax
		{
			get
			{
				if (_commandMax == null)
					_commandMax = new DelegateCommand(param => DoCommand("Max"), null);
				return _commandMax;
			}
		}

		/// <summary>
		/// Fires the transform to 3D command (binds to UI element)
		/// </summary>
		public ICommand Command3D
		{
			get
			{
				if (_commandAdd == null)
					_commandAdd = new DelegateCommand(param => DoCommand("3D"), null);
				return _commandAdd;
			}
		}

		/// <summary>
		/// Fires the start dragging command (binds to UI element, moves the Sun).
		/// </summary>
		public ICommand CommandStartDragging
		{
			get
			{
				if (_commandStartDragging == null)
					_commandStartDragging = new DelegateCommand(param => DoCommand("StartDragging"), null);
				return _commandStartDragging;
			}
		}

		/// <summary>
		/// Binds to the UI
		/// </summary>
		/// <param name="propertyName"></param>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Handles the commands, changes the effects then redraws the container.
		/// </summary>
		/// <param name="which">Which command fires the effect</param>
		public void DoCommand(string which)
		{
			// Read for every command, including in fusion mode where only the layer settings are
			// changed.
			VolumeSettings settings = _container.GetVolumeSettings(_currentSeriesID);

			VolumeSettings settings1 = null;
			VolumeSettings settings2 = null;

			if (_isFusion)
			{
				// Fusion requires ImageLayers to hold at least two entries.
				settings1 = _container.GetVolumeSettings(_container.ImageLayers[0]);
				settings2 = _container.GetVolumeSettings(_container.ImageLayers[1]);
			}
			
			//determine the case of the command
			switch (which)
			{
				//set blending to average
				case "Average":
					{
						if (!_isFusion)
						{
							settings.BlendingTechnique = BlendingTechnique.Average;
							settings.FusionBlendingTechnique = BlendingTechnique.Average;
						}
						else
						{
							settings1.BlendingTechnique = BlendingTechnique.Average;
							settings2.BlendingTechnique = BlendingTechnique.Average;
							_container.GetVolumeSettings(_container.ImageLayers[0]).FusionBlendingTechnique = BlendingTechnique.Average;
							_container.GetVolumeSettings(_container.ImageLayers[1]).FusionBlendingTechnique = BlendingTechnique.Average;
						}

						OnPropertyChanged("Is3DSelected");

						OnPropertyChanged("IsLightingEnabled");

					}
					break;

				//set blending to Min
				case "Min":
					{
						if (!_isFusion)
						{
							settings.BlendingTechnique = BlendingTechnique.Min;
							settings.FusionBlendingTechnique = BlendingTechnique.Min;
						}
						else
						{
							settings1.BlendingTechnique = BlendingTechnique.Min;
							settings2.BlendingTechnique = BlendingTechnique.Min;
							settings1.FusionBlendingTechnique = BlendingTechnique.Min;
							settings2.FusionBlendingTechnique = BlendingTechnique.Min;
						}

						OnPropertyChanged("Is3DSelected");

						OnPropertyChanged("IsLightingEnabled");
					}
					break;
				
				//set blending to Max
				case "Max":
					{
						if (!_isFusion)
						{
							settings.BlendingTechnique = BlendingTechnique.Max;
							settings.FusionBlendingTechnique = BlendingTechnique.Max;
						}
						else
						{
							settings1.BlendingTechnique = BlendingTechnique.Max;
							settings2.BlendingTechnique = BlendingTechnique.Max;
							settings1.FusionBlendingTechnique = BlendingTechnique.Max;
							settings2.FusionBlendingTechnique = BlendingTechnique.Max;
						}
						OnPropertyChanged("Is3DSelected");

						OnPropertyChanged("IsLightingEnabled");
					}
					break;

				//set blending to 3D
				case "3D":
					{
						// Lighting 0 means shaded without a lighting technique. Any other value
						// uses DVR with the technique already set.
						if (_lighting == 0)
						{
							settings.BlendingTechnique = BlendingTechnique.VR;
						}
						else
						{
							settings.BlendingTechnique = BlendingTechnique.VR;
						}
						OnPropertyChanged("Is3DSelected");

						OnPropertyChanged("IsLightingEnabled");
					}
					break;

				//when the radio buttons are changed, set blending to 3D and change the corrosponding lighting technique
				case "Lighting":

					// Values outside 0..3 change nothing here, but a redraw still follows.
					switch (Lighting)
					{
						case 0:
							{
								settings.BlendingTechnique = BlendingTechnique.VR;
							}
							break;

						case 1:
							{
								settings.BlendingTechnique = BlendingTechnique.VR;
								_container.ViewSettings.LightingTechnique = LightingTechnique.Sample3;
							}
							break;
						case 2:
							{
								settings.BlendingTechnique = BlendingTechnique.VR;
								_container.ViewSettings.LightingTechnique = LightingTechnique.Sample6;
							}
							break;
						case 3:
							{
								settings.BlendingTechnique = BlendingTechnique.VR;
								_container.ViewSettings.LightingTechnique = LightingTechnique.Sample24;
							}
							break;
					}

					break;
				case "StartDragging":

					// Each call creates a new Random. Values up to 99 are clamped by the setters
					// to 0..60.
					SunLeft = new Random().Next(100);

					SunTop = new Random().Next(100);
					break;
			}

			//reset the Timer, checks for reversion to higher quality
			_container.RenderingTimeOK();

			//just render
			_container.Scene.ChangeSignal.Fire(_container, false, DrawStage.Stage2_Image, DrawType.Image, null);
		}

	}
}
