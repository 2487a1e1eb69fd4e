/*
 * Opens ErrorBox.Show modally and uses a timer to read the box's message, error text and caption,
 * then close it, and checks what Show returned.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Xunit;

namespace Meltavex.Tests.WindowsControls
{
    [Collection("WinForms")]
    public class ErrorBoxTests
    {
        [Fact]
        public void ShowDisplaysTheExceptionMessage()
        {
            string message = null, error = null, caption = null;
            // A Windows Forms timer ticks on the UI thread inside the modal loop of Show, so it
            // can reach the open box.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.OfType<ErrorBox>().FirstOrDefault();
                // Ticks before the box is shown return and retry on the next 50 ms interval.
                if (box == null || !box.Visible)
                {
                    return;
                }
                timer.Stop();
                message = box.Message;
                error = box.ErrorMessage;
                caption = box.Text;
                box.Close();
            };
            timer.Start();

            var result = ErrorBox.Show("Unable to open the file.", new InvalidOperationException("disk not ready"), "Viewer");
            timer.Dispose();

            // Closing the box with Close, not a button, yields Cancel.
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("Unable to open the file.", message);
            Assert.Equal("disk not ready", error);
            Assert.Equal("Viewer", caption);
        }
    }
}
