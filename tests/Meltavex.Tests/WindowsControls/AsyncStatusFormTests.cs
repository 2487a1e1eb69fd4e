/*
 * Shows an AsyncStatusForm on a wait handle that is set 300 ms later and expects the dialog to
 * close itself with OK.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Xunit;

namespace Meltavex.Tests.WindowsControls
{
    [Collection("WinForms")]
    public class AsyncStatusFormTests
    {
        [Fact]
        public void ClosesWithOkWhenTheCallFinishes()
        {
            var done = new ManualResetEvent(false);
            // Sets the event from a pool thread while ShowDialog is blocking the test thread.
            Task.Delay(300).ContinueWith(t => done.Set());

            using (var form = new AsyncStatusForm("Viewer", "Loading...", done))
            {
                Assert.Equal(DialogResult.OK, form.ShowDialog());
            }
        }
    }
}
