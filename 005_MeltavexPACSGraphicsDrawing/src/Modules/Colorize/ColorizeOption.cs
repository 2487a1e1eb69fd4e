/*
 * Represents one selectable colour map in a colorize list, with a name, a read-only flag, a lock
 * visibility and a rendered thumbnail. LoadThumbnail previews the map by swapping it into one
 * image layer's volume settings in the container and rendering. A finally block then puts the
 * previous map back. For a FusionContainer3D, the fusion colour map is swapped instead of the
 * ordinary one. Property setters raise PropertyChanged so bound views refresh.
 */
using System;
using System.Drawing;

using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;
using Meltavex.PACS.Graphics.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Colorize
{
    public class ColorizeOption : INotifyPropertyChanged
    {
        private string _name;
        private ColorMap _colormap;
        private Bitmap _thumb = null;

        private DrawingContainer3D _container = null;

        /// <summary>
        /// Fixed at construction from the container's type.
        /// </summary>
        private Boolean _fusionMode = false;

        public ColorizeOption(ColorMap cm, DrawingContainer3D container, string name, bool secondary)
        {
            _container = container;
            if (_container is FusionContainer3D)
            {
                _fusionMode = true;
            }
            ColorMap = cm;
            ReadOnly = (cm == null || (cm.ReadOnly));
            Name = name;
        }
        /// <summary>
        /// whichSeries indexes the container's ImageLayers. That layer shows this option's map
        /// until the render finishes.
        /// </summary>
        public void LoadThumbnail(int whichSeries)
        {
            if (!_fusionMode)
            {
                Thumbnail = GetThumbnail(whichSeries);

            }
            else
            {
                Thumbnail = GetFusionThumbnail(whichSeries);

            }
        }
        private Bitmap GetThumbnail(int whichSeries)
        {
            // Saves the container's current map from GetColorMap. The finally block writes it back
            // to the layer's settings even if rendering throws.
            var cm = _container.GetColorMap();
            try
            {


                _container.GetVolumeSettings(_container.ImageLayers[whichSeries]).ColorMap = _colormap;

                // This blank bitmap is replaced by the render result on either path.
                var theBitmap = new Bitmap(100, 100);

                // When the container belongs to another thread, rendering is marshalled to the
                // first open form's thread. Invoke blocks until the render returns.
                if (_container.InvokeRequired == true)
                {
                    System.Windows.Forms.Application.OpenForms[0].Invoke(new MethodInvoker(() =>
                    {
                        
                        theBitmap = _container.RenderToBitmap(DrawType.Image);
                    }));
                }
                else
                {
                    theBitmap = _container.RenderToBitmap(DrawType.Image);

                }

                return theBitmap;


            }
            finally
            {
                _container.GetVolumeSettings(_container.ImageLayers[whichSeries]).ColorMap = cm;               
            }


        }
        private Bitmap GetFusionThumbnail(int whichSeries)
        {
            // Here the saved value is the layer's own FusionColorMap, which is restored in the
            // finally block.
            var cm = _container.GetVolumeSettings(_container.ImageLayers[whichSeries]).FusionColorMap;
            try
            {


                _container.GetVolumeSettings(_container.ImageLayers[whichSeries]).FusionColorMap = _colormap;

                var theBitmap = new Bitmap(100, 100);

                if (_container.InvokeRequired == true)
                {
                    System.Windows.Forms.Application.OpenForms[0].Invoke(new MethodInvoker(() =>
                    {
                        
                        theBitmap = _container.RenderToBitmap(DrawType.Image);
                    }));
                }
                else
                {
                    theBitmap = _container.RenderToBitmap(DrawType.Image);

                }

                return theBitmap;


            }
            finally
            {
                _container.GetVolumeSettings(_container.ImageLayers[whichSeries]).FusionColorMap = cm;                
            }

        }
        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name"); 
                }
                
            }
        }
        public ColorMap ColorMap
        {
            get { return _colormap; }
            set {
                if (_colormap != value)
                {
                    _colormap = value;
                    OnPropertyChanged("ColorMap");  

                }
                
            
            }
        }
        /// <summary>
        /// A read-only or missing map shows the lock. When the map is editable, the lock is Hidden,
        /// which in WPF keeps its layout space.
        /// </summary>
        public System.Windows.Visibility LockVisibility
        {
            get
            {
                if (!ReadOnly)
                {
                    return System.Windows.Visibility.Hidden;
                }
                return System.Windows.Visibility.Visible;
            }
        }
        public Bitmap Thumbnail
        {
            get { return _thumb; }
            set {
                if (_thumb != value)
                {
                    _thumb = value;
                    OnPropertyChanged("Thumbnail");
                }
            }
        }

        /// <summary>
        /// A null map counts as read-only, and setting the flag then has no effect. Otherwise,
        /// changes write through to the ColorMap itself.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return (_colormap == null || _colormap.ReadOnly);
            }
            set
            {
                if (_colormap == null)
                {
                    return;
                }
                if (_colormap.ReadOnly != value)
                {
                    _colormap.ReadOnly = value;
                    OnPropertyChanged("ReadOnly");
                }
            }
        }
    }
}
