/*
 * Broadcasts the search box text as a Searching message over the internal mediator. Typed
 * characters arrive as KeyBoardInput messages and are appended to the box. Each text change
 * restarts a 750 ms timer, so the text is sent after a pause, while the search button sends it at
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;



using Meltavex.OrbitalMenuMessaging;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Meltavex.Shared.Messaging;
using Meltavex.Pacs.OrbitalMenu.ViewModels;

namespace Meltavex.Pacs.OrbitalMenu.Views
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {
        System.Timers.Timer _searchDelayTimer = new System.Timers.Timer();
        int _delay = 750; //in ms

        public MainMenu()
        {
            InitializeComponent();
            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.KeyBoardInput, OnSearch, typeof(MainMenu));
            _searchDelayTimer.Elapsed += new System.Timers.ElapsedEventHandler(this._SearchDelay_Elapsed);
            _searchDelayTimer.Interval = _delay;
        }

        private void _SearchDelay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed fires off the UI thread, so the work is marshalled to the UI dispatcher
            // before the text box is read.
            MediatorDispatcher.GetUIDDispatcher().Invoke(new Action(OnDelayElapsed));
        }

        private void OnDelayElapsed()
        {
            // Stopping here makes each pause send one search, not one every 750 ms.
            _searchDelayTimer.Stop();
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.Searching, this.searchBox.Text);
        }

        private void OnSearch(object obj)
        {
            this.searchBox.Focus();
            if(obj is string)
            {
                // Non-string payloads only move focus.
                searchBox.Text += (string)obj;
                searchBox.CaretIndex = searchBox.Text.Length;
            }
        }

        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restarting debounces typing: changes at 0, 300 and 500 ms give a single search at
            // 1250 ms.
            this._searchDelayTimer.Stop();
            this._searchDelayTimer.Start();
            
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.Searching, this.searchBox.Text);
            this.searchBox.Focus();
            this.searchBox.SelectAll();
        }
    }
}
