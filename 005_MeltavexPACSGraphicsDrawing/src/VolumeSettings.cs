/*
 * Display settings for one volume: window and level, color maps, inversion, lighting and blending.
 * Window and level are chosen from per-source candidates by the preferred source. GetSlope and
 * GetIntercept turn them into a linear map that puts the window onto 0 to 1, reversed when
 * inverted. In XML they are stored as standard values through XmlWindow and XmlLevel. Loaded
 * values wait until GetIntercept receives a container whose PixelInfo converts them to pixel
 * units.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class VolumeSettings:SettingsBase,ICloneable<VolumeSettings>
    {
        
        #region Constructors
        public VolumeSettings()
        {
            
            // Field initializers have already run, so the Manual entries hold Window 0.2 and Level
            // 0.5. No code here removes that entry, so UpdateWindowLevel always has a fallback.
            ColorMap = null;
            WindowSources = new Dictionary<WindowLevelSource, float> { { WindowLevelSource.Manual, Window } };
            LevelSources = new Dictionary<WindowLevelSource, float> { { WindowLevelSource.Manual, Level } };
            SetResetValues();
        }
        #endregion
        #region Collapse
        private void SetResetValues()
        {
            ResetWindow = Window;
            ResetLevel = Level;
        }
        public void Reset()
        {
            // Restores the values captured at construction or by the last UpdateWindowLevelSource.
            Window = ResetWindow;
            Level = ResetLevel;
        }
        public float GetIntercept(IDrawingContainer container)
        {
            if (container != null)
            {
                // Pending values loaded from XML are applied once, converted to pixel units, then
                // cleared so later calls keep any user changes.
                if (_xmlLevelIn.HasValue && _xmlWindowIn.HasValue)
                {
                    Level = container.PixelInfo.StandardValueToPixelValue(_xmlLevelIn.Value);
                    Window = container.PixelInfo.StandardWidthToPixelWidth(_xmlWindowIn.Value);
                    _xmlLevelIn = null;
                    _xmlWindowIn = null;
                }
                // Outgoing XML values are refreshed on every call with a container, so what gets
                // saved tracks the current Window and Level.
                _xmlLevelOut = container.PixelInfo.PixelValueToStandardValue(Level);
                _xmlWindowOut = container.PixelInfo.PixelWidthToStandardWidth(Window);
            }

            // With W = 0.2 and L = 0.5, the slope is 5 and this gives -2. The map 5v - 2 then
            // sends 0.4 to 0 and 0.6 to 1.
            float f = -GetSlope(container) * (Level - Window / 2f);

            // Fusion containers use FusionInverted, and any other or a null container uses
            // Inverted. When inverted, slope -5 and intercept 3 send 0.4 to 1 and 0.6 to 0.
            if (((container != null) && (container as Controls.FusionContainer3D) != null) ? this.FusionInverted : this.Inverted)
            {
                return (1.0f + f);  // negative slope * (level - window/2); +1 
            }
            return f;  // -slope * (level - window/2); 
        }

        public float GetSlope(IDrawingContainer container)
        {
            // 1/Window makes a span of Window in pixel value cover exactly 1 in the output.
            float ret = 1f / (float)this.Window;
            if (((container != null) && (container as Controls.FusionContainer3D) != null) ? this.FusionInverted : this.Inverted)
            {
                return -ret;  //negate here, not in GetIntercept
            }
            return ret;
        }

        [LinearRangeAttribute(0,1,.01)]
        public float LightCutoff = 0.0f;
        [LinearRangeAttribute(0, 1, .01)]
        public float LightAmbient = 0.2f;
        [LinearRangeAttribute(0, 1, .01)]
        public float LightDiffuse = 0.8f;
        [LinearRangeAttribute(0, 1, .01)]
        public float LightSpecular = 1.0f;
        [LinearRangeAttribute(0, 100, .1)]
        public float LightShininess = 50.0f;


        #endregion
        #region Window,Level

        public float XmlWindow
        {
            get
            {
                return _xmlWindowOut;
            }
            set
            {
                // Sets both the pending input and the outgoing value, so the loaded number
                // serializes back unchanged until a container converts it.
                _xmlWindowIn = _xmlWindowOut = value;
            }
        }

        public float XmlLevel
        {
            get
            {
                return _xmlLevelOut;
            }
            set
            {
                _xmlLevelIn = _xmlLevelOut = value;
            }
        }
        
       

        [XmlIgnore]
        public WindowLevelSource PreferredWLSource
        {
            get
            {
                return _preferredWLSource;
            }
            set
            {
                // Changing the preference recomputes Window and Level at once, overwriting any
                // value set on them directly.
                _preferredWLSource = value;
                UpdateWindowLevel();
            }
        }

        private float? _xmlWindowIn, _xmlLevelIn;
        private float _xmlWindowOut, _xmlLevelOut;

        private float ResetWindow;
        private float ResetLevel;
        private WindowLevelSource _preferredWLSource;
        private Dictionary<WindowLevelSource, float> WindowSources;
        private Dictionary<WindowLevelSource, float> LevelSources;

        /// <summary>
        /// Window and Level are saved only through XmlWindow and XmlLevel, in standard units.
        /// </summary>
        [XmlIgnore]
        [LinearRangeAttribute(0.00001, 1, 0.01)]
        public float Window = 0.2f;
        [XmlIgnore]
        [LinearRangeAttribute(0, 1, 0.01)]
        public float Level = 0.5f;



        [LinearRangeAttribute(0,100,1)]
        public float TriggerTimeCurrentIdx = 0;

        public void UpdateWindowLevelSource(WindowLevelSource source, float newWindow, float newLevel)
        {
            // Both dictionaries are always written together, so a source present in WindowSources
            // is also in LevelSources.
            WindowSources[source] = newWindow;
            LevelSources[source] = newLevel;
            UpdateWindowLevel();
            // The reset targets become the chosen values, which come from the preferred source and
            // need not be the source just updated.
            SetResetValues();
        }

        private void UpdateWindowLevel()
        {
            WindowLevelSource bestWL = PreferredWLSource;
            // The fallback order is the preferred source, then Dicom, then Histogram, and finally
            // Manual.
            if (!WindowSources.ContainsKey(bestWL))
            {
                if (WindowSources.ContainsKey(WindowLevelSource.Dicom))
                {
                    bestWL = WindowLevelSource.Dicom;
                }
                else if (WindowSources.ContainsKey(WindowLevelSource.Histogram))
                {
                    bestWL = WindowLevelSource.Histogram;
                }
                else
                {
                    bestWL = WindowLevelSource.Manual;
                }
            }
            Window = WindowSources[bestWL];
            Level = LevelSources[bestWL];
        }

        #endregion
        #region Color Maps
        public ColorMap ColorMap { get; set; }
        private bool _inverted = false;
        public bool Inverted
        {
            get
            {
                return _inverted;
            }
            set
            {
                _inverted = value;
            }
        }

        public ColorMap FusionColorMap { get; set; } 
        private bool _fusionInverted = false;
        public bool FusionInverted
        {
            get
            {
                return _fusionInverted;
            }
            set
            {
                _fusionInverted = value;
            }
        }
        #endregion
        #region Volume Rendering Settings
        [LinearRangeAttribute(0, 1, .01)]
        public float BlendFactor = 0.5f;
        
        [LinearRangeAttribute(0, 10, .1)]
        public float AlphaMultiplier = 1.0f;

        public float GetAlphaMultiplier(float planeSpacing)
        {
            // Scales opacity by plane spacing; for example, multiplier 1 at spacing 0.5 gives 0.5.
            return AlphaMultiplier * planeSpacing; 
        }

        public BlendingTechnique BlendingTechnique = BlendingTechnique.Max;        
        private BlendingTechnique GetBlendingTechnique()
        {
            // Inversion swaps Max and Min, and every other technique passes through unchanged.
            if (Inverted && BlendingTechnique == BlendingTechnique.Max)
            {
                return BlendingTechnique.Min;
            }
            else if (Inverted && BlendingTechnique == BlendingTechnique.Min)
            {
                return BlendingTechnique.Max;
            }
            return BlendingTechnique;
        }

        public BlendingTechnique FusionBlendingTechnique = BlendingTechnique.Max;
        private BlendingTechnique GetFusionBlendingTechnique()
        {
            if (FusionInverted && FusionBlendingTechnique == BlendingTechnique.Max)
            {
                return BlendingTechnique.Min;
            }
            else if (FusionInverted && FusionBlendingTechnique == BlendingTechnique.Min)
            {
                return BlendingTechnique.Max;
            }
            return FusionBlendingTechnique;
        }

        /// <summary>
        /// Picks the main or the fusion rule, each of which uses its own inversion flag.
        /// </summary>
        public BlendingTechnique GetBlendingTechnique(bool isFusion)
        {
            if (!isFusion)
            {
                return GetBlendingTechnique();
            }
            else
            {
                return GetFusionBlendingTechnique();
            }
        }

        [LinearRangeAttribute(0, 1000, 20)]
        public int RenderTimeMax = 100;
        [LinearRangeAttribute(0, 1000, 10)]
        public int RenderTimeMin = 40;
        #endregion

        public int PlaneSpacingMultiplierMax = 2;

        public int LevelOfDetailMax = 1;

        #region Default volume settings
        public static VolumeSettings GetDefaultMpr() //MPR is all that is specified as static right now
        {
            // Setting PreferredWLSource in the initializer runs UpdateWindowLevel. With no Dicom
            // entry yet, the Manual values 0.2 and 0.5 stay.
            VolumeSettings toRet = new VolumeSettings()
            {
                BlendingTechnique = BlendingTechnique.Max,
                PreferredWLSource = WindowLevelSource.Dicom
            };
            return toRet;
        }

        public static VolumeSettings GetDefault3D()
        {
            VolumeSettings toRet = new VolumeSettings()
            {
                BlendingTechnique = BlendingTechnique.VR,
                PreferredWLSource = WindowLevelSource.Histogram,
                ColorMap = ColorMap.GetNamedColorMap(Strings.LUT_BLACKBDY),
                FusionColorMap = ColorMap.GetNamedColorMap(Strings.LUT_RAINRAMP)
            };

            return toRet;
        }

        public static VolumeSettings GetDefaultEndoscopic()
        {
            VolumeSettings toRet = new VolumeSettings()
            {
                BlendingTechnique = BlendingTechnique.VR,
                ColorMap = ColorMap.GetNamedColorMap(Strings.MenuItemColor_Black_Body),
                FusionColorMap = ColorMap.GetNamedColorMap(Strings.MenuItemColor_Black_Body),
                PreferredWLSource = WindowLevelSource.Histogram
            };

            return toRet;
        }
        #endregion
        #region Clone
        public VolumeSettings Clone(bool deep)
        {
            // The base Clone is a MemberwiseClone with a new ChangeSignal, so the window and level
            // source dictionaries stay shared with the original.
            SettingsBase shallow =   (SettingsBase) this.Clone();
            VolumeSettings ret = shallow as VolumeSettings;
            if (deep)
            {
                // A deep copy replaces only the two color maps, and null maps stay null.
                if (ColorMap != null) 
                {
                    ret.ColorMap = ColorMap.Clone(true); 
                }
                if (FusionColorMap != null)
                {
                    ret.FusionColorMap = FusionColorMap.Clone(true);
                }
            }
            return ret;
        }
        #endregion
    
    }
}
