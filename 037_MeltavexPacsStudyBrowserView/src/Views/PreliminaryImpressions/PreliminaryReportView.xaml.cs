/*
 * Code-behind for the preliminary report view. It creates its own PreliminaryImpressionViewModel
 * as the data context. When the internal mediator signals that the preliminary impressions control
 * has become visible, it moves keyboard focus into an editable text box. It also copies whether
 * the report and review boxes hold text into flags on the view model's commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions;

namespace Meltavex.Pacs.StudyBrowserView.Views.PreliminaryImpressions {
	/// <summary>
    /// Preliminary Report View
	/// </summary>
    public partial class PreliminaryReportView
	{
        public PreliminaryReportView()
		{
			InitializeComponent();

		    DataContext = new PreliminaryImpressionViewModel();

            // Registers once per view instance. The mediator's payload is passed to
            // OnAddPreliminaryReportItem, which ignores it.
            InternalMediator.Instance.Register(InternalMessages.PreliminaryImpressionsControlMadeVisible, OnAddPreliminaryReportItem);
		}

        private void OnAddPreliminaryReportItem(object obj)
        {
            if  (ReviewComments.Visibility == Visibility.Visible && !ReviewComments.IsReadOnly)
            {
                ReviewComments.Focus();
                Keyboard.Focus(ReviewComments);
            }
            
            // This check runs after the review block. When both boxes are visible and editable,
            // the findings box is therefore the one that ends up with focus.
            if  (PreliminaryFindings.Visibility == Visibility.Visible && !PreliminaryFindings.IsReadOnly)
            {
                PreliminaryFindings.Focus(); 
                Keyboard.Focus(PreliminaryFindings);
            }
        }

        private void PreliminaryReport_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                var textBox = sender as TextBox;

                // If DataContext has been replaced by something other than a
                // PreliminaryImpressionViewModel, the handler does nothing.
                var viewModel = DataContext as PreliminaryImpressionViewModel;
                if (viewModel != null)
                {
                    // Null or empty text clears both flags, and any text sets them. For example,
                    // typing "a" makes both true, and deleting it makes both false again.
                    viewModel.SavePreliminaryReportEntryCommand.ReportHasValue = !string.IsNullOrEmpty(textBox.Text);
                    viewModel.PrintPreliminaryReportCommand.ReportHasValue = !string.IsNullOrEmpty(textBox.Text);
                }
            }
        }

        private void ReviewComments_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                var textBox = sender as TextBox;

                var viewModel = DataContext as PreliminaryImpressionViewModel;
                if (viewModel != null)
                {
                    // Only the review command's flag follows this box; the save and print flags
                    // are set by the report box handler.
                    viewModel.PreliminaryReportReviewActionCommand.CommentsHaveValue = !string.IsNullOrEmpty(textBox.Text);
                }
            }
        }
    }
}
