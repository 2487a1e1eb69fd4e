/*
 * Shows the orbital menu as a window sized to the physical size of the display under a screen
 * point, placed so the view model's Center lands on that point. Show and UnhideOrbitalMenu store
 * the point and then scale, position and reveal the window. OnMove shifts the point by a vector,
 * and VisualsChanged messages recompute against it. Typed text is relayed as KeyBoardInput
 * messages, and deactivation hides rather than closes the window. OnClosing disposes the view
 * model and calls ClearType for several mediator registrations.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Meltavex.Pacs.OrbitalMenu.DrawElements;
using Meltavex.Pacs.OrbitalMenu.ViewModels;

using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.OrbitalMenu.Helpers;

using System.Reflection;
using Meltavex.ViewerMessaging;

using Meltavex.OrbitalMenuMessaging;
using Meltavex.Shared.Messaging;
using Meltavex.PACS.Graphics.Hardware;
using System.Windows.Controls.Primitives;

namespace Meltavex.Pacs.OrbitalMenu.Views
{
    /// <summary>
    /// Interaction logic for OrbitalMenu.xaml
    /// </summary>
    public partial class OrbitalMenu : Window
    {
        private Point _originalMouseLocation;
        private Point _center;
        private const double _cmPerInch = 2.54;
        private const double _defaultDPI = 96d;
        private double dpi;
        private double dpiScale;
        public bool CloseOnMove = true;
        private double _maxWidth = 1000d;
        private double _maxHeight = 1200d;
        /// <summary>
        /// Factor applied to ViewModel.Center when positioning; it stays 1 until a display with
        /// monitors has been measured.
        /// </summary>
        private double _monitorScale = 1d;

        public OrbitalMenu()
        {
            _center = new Point(_maxWidth / 2, _maxWidth / 2);        
            _originalMouseLocation = new Point();

            InitializeComponent();

            // since the menu is a singleton, need to make sure it gets all reset
            if (DataContext != null && DataContext is OrbitalMenuViewModel)
                ((OrbitalMenuViewModel)DataContext).Dispose();  
            
            DataContext = new OrbitalMenuViewModel();

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.VisualsChanged, OnVisualChanged, typeof(OrbitalMenu));
            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.OnMoveOrbitalMenu, OnMove, typeof(OrbitalMenu));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.CloseContextMenuRequested, (obj) =>
            {
                // Only a menu opened in Context mode is hidden by this request.
                if (this.ViewModel.Mode == Models.OrbitalMenuMode.Context)
                    this.HideOrbitalMenu();                
            });

            // getting the system dpi
            PropertyInfo pInfo = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            // Reads the non-public static SystemParameters.DpiX through reflection; dpiScale is
            // that value over 96, so 120 dpi gives 1.25.
            dpi = (int)pInfo.GetValue(null, null);
            dpiScale = (double)dpi / _defaultDPI;

            // Starting the base size
            this.ViewModel.Width = _maxWidth;
            this.ViewModel.Height = _maxHeight;
            // With the default 1000 width this Center is (500, 500).
            this.ViewModel.Center = new Point(this.ViewModel.Width / 2, this.ViewModel.Width / 2);
        }

        public OrbitalMenuViewModel ViewModel
        {
            get { return (OrbitalMenuViewModel)this.DataContext; }
        }


        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Hiding keeps the instance, so it can be shown again through UnhideOrbitalMenu.
            if(CloseOnMove == true)
                this.HideOrbitalMenu();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DataContext != null && DataContext is OrbitalMenuViewModel)
                ((OrbitalMenuViewModel)DataContext).Dispose();

            // Clears mediator entries held under these message and view-type pairs, including the
            // KeyBoardInput handler that MainMenu registers.
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.Searching, typeof(MainMenusView));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.KeyBoardInput, typeof(MainMenu));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.RightClickMenuLoaded, typeof(RightClickMenu));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.VisualsChanged, typeof(OrbitalMenu));

            base.OnClosing(e);
        }

        private void Window_TextInput(object sender, TextCompositionEventArgs e)
        {
            // MainMenu receives this message and appends the text to its search box.
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.KeyBoardInput, e.Text);
        }


        protected override void OnDragOver(DragEventArgs e)
        {
            var mousePosition = e.GetPosition(this);
            base.OnDragOver(e);
        }


        public void Show(Point mouseLocation)
        {
            UnhideOrbitalMenu(mouseLocation);

            base.Show();
        }
        
        public void UnhideOrbitalMenu(Point mouseLocation)
        {
            this._originalMouseLocation = mouseLocation;
            OnVisualChanged(null);
            this.Visibility = System.Windows.Visibility.Visible;
        }

        public void HideOrbitalMenu()
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void OnMove(object obj)
        {
            // Payloads other than a Vector are ignored.
            if(obj is Vector)
            {
                Vector vect = (Vector)obj;
                this._originalMouseLocation = new Point(_originalMouseLocation.X + vect.X, _originalMouseLocation.Y + vect.Y);
                SetScaleAndPosition();
            }
        }

        private void OnVisualChanged(object obj)
        {
            SetScaleAndPosition();
        }

        private void SetScaleAndPosition()
        {
            this.SetScaleValue(this._originalMouseLocation);
            this.SetOrbitalMenuPosition();
        }

        private void SetScaleValue(Point center)
        {
            Display display = OrbitalMenuHelper.GetDisplay(center);
            // Only the first monitor is measured, with SizeW and SizeH treated as centimetres and
            // turned into inches. Without a display or monitor, ScaleValue falls back to
            // 1/dpiScale and _monitorScale keeps its last value.
            if (display != null && display.Monitors.Count > 0)
            {
                Monitor primaryMonitor = display.Monitors[0];
                double monitorSizeW = primaryMonitor.SizeW / _cmPerInch;
                double monitorSizeH = primaryMonitor.SizeH / _cmPerInch;
                // Example: a 50.8 by 38.1 cm monitor is 20 by 15 inches, a 25 inch diagonal, which
                // is 2400 at 96 dpi. A 1600 by 1200 working area has a 2000 pixel diagonal, so
                // ScaleValue is about 0.83, and _monitorScale matches. The two differ only by the
                // factor 96/dpi.
                double displayMonitorSize = Math.Sqrt(Math.Pow(monitorSizeW, 2) + Math.Pow(monitorSizeH, 2)) * dpi;
                double workingDisplayMonitorSize = Math.Sqrt(Math.Pow((double)display.WorkingW, 2) + Math.Pow((double)display.WorkingH, 2));
                this.ViewModel.ScaleValue = workingDisplayMonitorSize / displayMonitorSize;
                _monitorScale = workingDisplayMonitorSize / (displayMonitorSize / this.dpi) / _defaultDPI;


                // The payload is the monitor width and height in inches, then the working width
                // and height.
                OrbitalOutgoingMediator.Instance.NotifyColleagues(OrbitalOutgoingMessages.MonitorSizeCalculated, new double[] { monitorSizeW, monitorSizeH, (double)display.WorkingW, (double)display.WorkingH });
            }
            else
                this.ViewModel.ScaleValue = 1 / this.dpiScale;
        }

        private void SetOrbitalMenuPosition()
        {
            // Offsets the anchor by the scaled Center, then divides by dpiScale. For example,
            // anchor X 1000, Center X 500, _monitorScale 0.8 and dpiScale 1 give left 600.
            double left = (_originalMouseLocation.X - (ViewModel.Center.X * _monitorScale)) * (1 / this.dpiScale);
            double top = (_originalMouseLocation.Y - (ViewModel.Center.Y * _monitorScale)) * (1 / this.dpiScale);

            // With a ScaleValue of 0.83, the 1000 by 1200 base becomes about 833 by 1000.
            this.Height = _maxHeight * ViewModel.ScaleValue;
            this.Width = _maxWidth * ViewModel.ScaleValue;

            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
        }



    }
}
