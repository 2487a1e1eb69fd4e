/*
 * Code-behind for the comparison threshold window; each handler casts DataContext to
 * ComparisonOptionsViewModel and forwards to it, so that view model must be the DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    public partial class ComparisonOptionsWindow : ToolWindowWpf
    {
        public ComparisonOptionsWindow()
        {
            InitializeComponent();
        }

        private void _btnReset_Click(object sender, RoutedEventArgs e)
        {
            ((ComparisonOptionsViewModel)this.DataContext).ResetThreshold();
        }

        /// <summary>
        /// The slider runs in tenths of a T unit, so a value of 46 applies a threshold of 4.6.
        /// </summary>
        private void _sliderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ((ComparisonOptionsViewModel)this.DataContext).ApplyNewThreshold(e.NewValue / 10.0);
        }

        private void _btnActivationStats_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var vm = this.DataContext as ComparisonOptionsViewModel;
                // Runs the atlas command against the view model's container; any exception, such
                // as a missing view model, shows one generic message.
                vm.CreateDisplayStatisticsCommand().Execute(new CommandContext { Root = vm.DrawingContainer as DrawingContainerBase });
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show("Failed to find Activation Statistics!");
            }
        }
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
