using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterSubElements
{
    /// <summary>
    /// Interaction logic for FilterTextView.xaml
    /// Displays the user interface for a filter that takes text input
    /// </summary>
    public partial class FilterTextView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Constructor for initializing components and our data context
        /// </summary>
        public FilterTextView()
        {
            InitializeComponent();

            // A locally set DataContext takes precedence over the one inherited from the parent.
            // The handlers below read it as FilterObjectBase and do nothing if it is anything
            // else.
            DataContext = new FilterTextViewModel();
        }

        #endregion Constructors


        #region Private Methods

        /// <summary>
        /// Programatic handler for a text box value change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set while an incoming message is processed is only traced and not sent on. This
            // keeps updates applied from that message from being reported back as user edits.
            if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
            {
                OnTextBoxChange(sender, FilterChangedData.ChangeOriginationType.TextChange);
            }
            else
            {
                var textBoxData = sender as TextBox;
                if (textBoxData != null)
                {
                    Trace.WriteLine(string.Format("Not sending textbox change message for text of {0} due to incoming message being processed", textBoxData.Text));
                }
            }
        }

        /// <summary>
        /// Send a filter changed message to the mediator for this filter type, if the text
        /// has changed then mark that as being a value selection
        /// </summary>
        /// <param name="changeType"></param>
        /// <param name="filterType"></param>
        /// <param name="newValue"></param>
        private void SendValueChangedMessage(FilterChangedData.ChangeOriginationType changeType, StudyFilterType filterType, string newValue)
        {
            var model = DataContext as FilterObjectBase;
            if (model != null)
            {
                model.SendValueChangedMessage(changeType, filterType, newValue);
            }
        }

        /// <summary>
        /// Called whenever the filter text has changed
        /// </summary>
        private void OnTextBoxChange(object sender, FilterChangedData.ChangeOriginationType changeType)
        {
            // Senders that are not a TextBox are ignored.
            if (sender is TextBox)
            {
                var element = sender as TextBox;
                var model = DataContext as FilterObjectBase;
                if (model != null)
                {
                    // Empty text is sent unchanged, so clearing the field is reported as a value
                    // change too.
                    var filterValue = element.Text;
                    SendValueChangedMessage(changeType, model.FilterType, filterValue);
                }
            }
        }

        #endregion Private Methods


        #region UI Event Handlers

        /// <summary>
        /// Trigger an automatic query when return is released in the text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextFieldKeyUp(object sender, KeyEventArgs e)
        {
            // Only a released Return starts a query. The text has already been sent by
            // TextChanged, so the query sees the current value.
            if (e.Key == Key.Return)
            {
                FilterMediator.Instance.NotifyColleagues(FilterMessages.AutoQueryStudiesEventTriggered, null);
            }
        }

        /// <summary>
        /// Update data on the panel resize
        /// </summary>
        /// <param name="sender">the object sending the event.</param>
        /// <param name="dragDeltaEvents">delta event properties</param>
        private void GridSplitterDragDelta(object sender, DragDeltaEventArgs dragDeltaEvents)
        {
            if (DataContext != null)
            {
                var filter = DataContext as FilterObjectBase;
                if (filter != null)
                {
                    // Runs on every drag step and only adjusts the width. Storing it is left to
                    // the drag-completed handler.
                    filter.ChangeFilterWidth(dragDeltaEvents.HorizontalChange);
                }
            }
        }

        /// <summary>
        /// Store the filter width once the splitter drag has completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dragCompletedEvents"></param>
        private void GridSplitterDragCompleted(object sender, DragCompletedEventArgs dragCompletedEvents)
        {
            if (DataContext != null)
            {
                var filter = DataContext as FilterObjectBase;
                if (filter != null)
                {
                    // The width is stored once, when the drag ends, not on every step.
                    filter.UpdateWidthData();
                }
            }
        }

        /// <summary>
        /// Text box received keyboard focus, select the full text
        /// </summary>
        /// <param name="sender">filter item textbox object</param>
        /// <param name="e"></param>
        private void FilterTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting everything on focus lets new typing replace the previous value.
            FilterTextBox.SelectAll();
        }

        /// <summary>
        /// LostFocus on the text box automatically fires the query with the content in the text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEvents"></param>
        private void TextBoxLostFocus(object sender, RoutedEventArgs routedEvents)
        {
            // Runs on every focus loss, even when the text is unchanged. Pressing Return and then
            // leaving the field therefore starts two queries.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.AutoQueryStudiesEventTriggered, null);
        }

        #endregion UI Event Handlers
    }
}
