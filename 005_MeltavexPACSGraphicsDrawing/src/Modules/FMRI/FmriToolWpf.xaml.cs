/*
 * Code-behind for a WPF tool window that drives an fMRI calculation: it copies the user's choices
 * from the calculation view model into the shared FmriHelper.DefaultInstance parameters, starts
 * the statistics and opens result windows bound to a new result view model. Button handlers open
 * settings and timing dialogs that are handed objects owned by the same helper instance, so
 * everything edited in them is read from that one place. The Win32 SetParent import lets those
 * dialogs, which expose a window handle, be hosted under this WPF window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Wpf;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    /// <summary>
    /// Interaction logic for FmriToolWpf.xaml
    /// </summary>
    public partial class FmriToolWpf : ToolWindowWpf
    {
        /// <summary>
        /// Used to make a handle-based settings dialog a child of this WPF window's native handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetParent(IntPtr childHWnd, IntPtr newParentHWnd);

        public FmriToolWpf()
        {
            InitializeComponent();

            // The developer expander can only be collapsed once the XAML-defined elements exist,
            // so it is done on Loaded rather than here.
            this.Loaded += new RoutedEventHandler(FmriResultWindow_Loaded);
        }

        /// <summary>
        /// Places the window so its centre is at the screen point (x, y).
        /// </summary>
        public void SetCenter(int x, int y)
        {
            // Width is NaN when the window sizes to content, so the rendered size is used instead;
            // for example x = 500 and width 200 give Left = 400.
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            Left = x - width / 2;
            Top = y - height / 2;
        }

        void FmriResultWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _expanderDev.Visibility = Visibility.Collapsed;
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



        private void _btnReset_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FmriResultViewModel).ResetThreshold();
        }

        /// <summary>
        /// The slider value is scaled down by ten, so a slider position of 25 applies a threshold
        /// of 2.5.
        /// </summary>
        private void _sliderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            (this.DataContext as FmriResultViewModel).ApplyNewThreshold(e.NewValue / 10.0f);
        }

        private void _btnCalcResult_Click(object sender, RoutedEventArgs e)
        {
            // Copies each option from the view model onto the shared helper before the calculation
            // reads them; a single PreviewOnScreen flag drives the on-screen drawing of all three
            // registration steps.
            _expanderAdv.IsExpanded = false;
            FmriCalculationViewModel vm = (this.DataContext as FmriCalculationViewModel);
            FmriHelper.DefaultInstance.PreProcPars.DoMotionCorrection = vm.DoMotionCorrection;
            FmriHelper.DefaultInstance.PreProcPars.DoSmoothing = vm.DoSmoothing;
            FmriHelper.DefaultInstance.FmriPars.AddStatsToHistory = vm.AddStatsToHistory;
            FmriHelper.DefaultInstance.FmriPars.DoFixedMRIRegistraion = vm.DoFixedMNIRegistration;
            FmriHelper.DefaultInstance.FmriPars.DoDeformableRegistration = vm.DoDeformableRegistration;
            FmriHelper.DefaultInstance.PreProcPars.MotionCorrectionSettings.drawOnScreen = vm.PreviewOnScreen;
            FmriHelper.DefaultInstance.FmriPars.FixedRegistrationSettings.drawOnScreen = vm.PreviewOnScreen;
            FmriHelper.DefaultInstance.FmriPars.DeformableRegistrationSettings.drawOnScreen = vm.PreviewOnScreen;
            // DisplayResultWindow is passed as a callback so the helper decides when the result
            // window opens.
            FmriHelper.DefaultInstance.DisplayStatsResult(this.DisplayResultWindow);
            vm.IsResultShown = true;
        }

        private void _btnMotionCorrectionSettings_Click(object sender, RoutedEventArgs e)
        {
            FixedRegistration.FixedSettings m = FmriHelper.DefaultInstance.PreProcPars.MotionCorrectionSettings;
            var settings = new SettingsDialog(m, "Motion Correction Settings");
            var wih = new WindowInteropHelper(this);
            // The dialog's handle is parented to this window's native handle so it stays attached
            // to the tool window rather than floating independently.
            SetParent(settings.Handle, wih.Handle);
            settings.ShowInTaskbar = false;
            settings.Show();
        }

        private void _btnMNIRegistrationSettings_Click(object sender, RoutedEventArgs e)
        {
            // Both registration settings objects are given to one dialog, each paired with its
            // title.
            var settings = new SettingsDialog(new Dictionary<SettingsBase, string>
            {
                {FmriHelper.DefaultInstance.FmriPars.FixedRegistrationSettings,"Affine Registration Settings"},
                {FmriHelper.DefaultInstance.FmriPars.DeformableRegistrationSettings,"Deformable Registration Settings"}});

            var wih = new WindowInteropHelper(this);
            SetParent(settings.Handle, wih.Handle);
            settings.ShowInTaskbar = false;
            settings.Show();
        }

        private void _btnSetupTiming_Click(object sender, RoutedEventArgs e)
        {
            TimingDescDialog dlg = new TimingDescDialog();
            // The dialog is given the helper's timing description object and is shown modelessly.
            dlg.td = FmriHelper.DefaultInstance.TimingDescription;
            dlg.Show();
        }

        private void DisplayResultWindow()
        {
            FmriResultViewModel vm = new FmriResultViewModel();
            // Falls back to "N/A" when no fMRI parameters exist yet.
            vm.HistoryFilePath = FmriHelper.DefaultInstance.FmriPars != null ? FmriHelper.DefaultInstance.FmriPars.HistoryFilePath : "N/A";
            // The slider range is set up before the window is created and bound to this view
            // model.
            vm.InitSliderRange();
            FmriResultWindow win = new FmriResultWindow();
            // Owning the result window keeps it tied to this tool window, and the drawing
            // container is told to track it without repositioning it.
            win.Owner = this;
            win.DataContext = vm;
            ((IDrawingContainer)FmriHelper.DefaultInstance.Container).TrackDialog(win, DialogPositioning.None);
            win.Show();
        }

        private void _btnShowResult_Click(object sender, RoutedEventArgs e)
        {
            // Opens the result window again without recomputing the statistics.
            DisplayResultWindow();

            (this.DataContext as FmriCalculationViewModel).IsResultShown = true;
        }

        private void _btnDisplayMatrix_Click(object sender, RoutedEventArgs e)
        {
            // The design matrix display is handled entirely by the helper.
            FmriHelper.DefaultInstance.DisplayDesignMatrix();
        }
    }
}
