/*
 * Code-behind for the fMRI result window: handlers forward to the FmriResultViewModel in
 * DataContext or to the shared FmriHelper, and they report outcomes in message boxes. Adding to
 * history runs two dependent steps, saving the stats and then recomputing the history mean, and
 * reports both in one message. Browsing picks a history file and stores it through the view
 * model's HistoryFilePath setter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Wpf;
using System.IO;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    public partial class FmriResultWindow : ToolWindowWpf
    {
        public FmriResultWindow()
        {
            InitializeComponent();
        }

        private void _btnReset_Click(object sender, RoutedEventArgs e)
        {
            ((FmriResultViewModel)this.DataContext).ResetThreshold();
        }

        /// <summary>
        /// Slider values are tenths of a T unit, so 46 applies a threshold of 4.6.
        /// </summary>
        private void _sliderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ((FmriResultViewModel)this.DataContext).ApplyNewThreshold(e.NewValue / 10.0);
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void _btnActivationStats_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks up the command by the fMriActivation id in the static command manager and
                // runs it with the helper's container as root; any exception, including a failed
                // lookup, shows one message.
                StaticCommandManager.GetCommand("fMriActivation").Execute(new CommandContext { Root = (FmriHelper.DefaultInstance.Container as DrawingContainerBase) });
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Failed to find Activation Statistics!");
            }
        }

        private void _btnAddToHistory_Click(object sender, RoutedEventArgs e)
        {
            // The message is built step by step and always shown in finally. The mean is computed
            // only after saving succeeds, and if saving throws, the message is replaced with just
            // the first line marked Failed.
            string msgBoxMessage = "";
            string msgLine1 = "Add Stats Result to History File:     {0}!";
            string msgLine2 = "Calculate Average of History Dataset: {0}!";
            try
            {
                ((FmriResultViewModel)this.DataContext).AddStatsToHistory();
                msgBoxMessage = String.Format(msgLine1, "Succeeded");
                msgBoxMessage += Environment.NewLine;
                try
                {
                    FmriHelper.DefaultInstance.WriteHistoryMeanToFile();
                    msgBoxMessage += String.Format(msgLine2, "Succeeded");
                }
                catch (Exception exp)
                {
                    // A failed mean computation keeps the line reporting that saving succeeded and
                    // adds a second line marked Failed.
                    msgBoxMessage += String.Format(msgLine2, "Failed");
                }
            }
            catch (Exception ex)
            {
                msgBoxMessage = String.Format(msgLine1, "Failed");

            }
            finally
            {
                System.Windows.MessageBox.Show(msgBoxMessage, "", MessageBoxButton.OK);
            }
        }

        private void _btnHistoryMean_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FmriHelper.DefaultInstance.WriteHistoryMeanToFile();
                System.Windows.MessageBox.Show("Finished Calculating Average of History Dataset!");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Failed to Calculate Average of History Dataset!", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void _btnBrowseHistory_Click(object sender, RoutedEventArgs e)
        {
            string curDir = "";
            // Without loaded parameters the dialog opens at its default folder; a null or empty
            // directory from GetDirectoryName is treated the same way by the check below.
            if(FmriHelper.DefaultInstance.FmriPars != null) 
            {
                curDir = Path.GetDirectoryName(FmriHelper.DefaultInstance.FmriPars.HistoryFilePath);
            }

            var fileDialog = new OpenFileDialog { Multiselect = false, Title = "Select a History Data File" };

            if (!String.IsNullOrEmpty(curDir))
            {
                fileDialog.InitialDirectory = curDir;
            }
            try
            {
                // ShowDialog returns a nullable bool, and only an explicit true updates the path,
                // so cancelling leaves it unchanged. Exceptions from the dialog or the setter are
                // ignored.
                bool? result = fileDialog.ShowDialog();
                if (result != null && result == true)
                {
                    (base.DataContext as FmriResultViewModel).HistoryFilePath = fileDialog.FileName;
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void _btnVisualizeHistoryMean_Click(object sender, RoutedEventArgs e)
        {
            (base.DataContext as FmriResultViewModel).VisualizeHistory();
        }
    }
}
