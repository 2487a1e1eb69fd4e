/*
 * Requests radiologist statistics updates through the internal mediator when the control becomes
 * visible, and then every five minutes while it stays visible. Visibility changes start and stop
 * the timer, so a hidden view sends no periodic requests.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.ViewerStatistics;
using System.Timers;

namespace Meltavex.Pacs.StudyBrowserView.Views.ViewerStatistics
{
    /// <summary>
    /// Interaction logic for RadiologistStatisticsView.xaml
    /// </summary>
    public partial class RadiologistStatisticsView : UserControl
    {
        public Timer RefreshTimer { get; set; }
        public RadiologistStatisticsView()
        {
            InitializeComponent();

            IsVisibleChanged += RadiologistStatisticsView_IsVisibleChanged;

            DataContext = new RadiologistStatisticsViewModel();

            // The timer is created stopped; only the visibility handler starts it, and the default
            // AutoReset keeps it repeating.
            RefreshTimer = new Timer(TimeSpan.FromMinutes(5).TotalMilliseconds);

            RefreshTimer.Elapsed += RefreshTimer_Elapsed;

        }

        void RadiologistStatisticsView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                RefreshTimer.Start();
                // Sends an immediate request so data appears without waiting for the first tick.
                InternalMediator.Instance.NotifyColleagues(InternalMessages.ViewerStatisticsUpdateRequest, IsVisible);
            }
            else
            {
                RefreshTimer.Stop();
            }
        }

        public RadiologistStatisticsViewModel ViewModel => (RadiologistStatisticsViewModel) DataContext;

        void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so reading IsVisible and notifying happen on
            // the UI dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
                InternalMediator.Instance.NotifyColleagues(InternalMessages.ViewerStatisticsUpdateRequest, IsVisible)));
        }
    }
}
