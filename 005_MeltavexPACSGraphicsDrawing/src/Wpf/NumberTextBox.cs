using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// A text box that takes only a number: digits, one decimal separator and a leading minus sign.
    /// </summary>
    public class NumberTextBox : TextBox
    {
        public NumberTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsNumber(ProposedText(e.Text));
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string pasted = e.DataObject.GetData(typeof(string)) as string;
            if (pasted == null || !IsNumber(ProposedText(pasted)))
            {
                e.CancelCommand();
            }
        }

        private string ProposedText(string input)
        {
            return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
        }

        /// <summary>
        /// A number as far as typed: "-" and "1." count, so the text can be typed in order.
        /// </summary>
        private static bool IsNumber(string text)
        {
            if (text.Length == 0 || text == "-")
                return true;
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (text.EndsWith(separator))
                text = text.Substring(0, text.Length - separator.Length);
            double value;
            return double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out value);
        }
    }
}
