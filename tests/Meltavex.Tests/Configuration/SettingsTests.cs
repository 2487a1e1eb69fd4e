/*
 * Writes int, bool and string user settings under a unique application name and reads them back
 * through a new ApplicationSettings. A value that is unparsable, missing or deleted gives back the
 * caller's default. The test's registry key is removed in a finally block.
 */
using System;
using Meltavex.Common.Configuration;
using Microsoft.Win32;
using Xunit;

namespace Meltavex.Tests.Configuration
{
    public class SettingsTests
    {
        [Fact]
        public void UserSettingsRoundTripAndFallBackToDefaults()
        {
            string application = "MeltavexTests" + Guid.NewGuid().ToString("N");
            try
            {
                var written = new ApplicationSettings(application).User;
                written.SetInt("Count", 42);
                written.SetBool("Flag", true);
                written.SetString("Text", "not a number");

                var read = new ApplicationSettings(application).User;
                Assert.Equal(42, read.GetInt("Count", 0));
                Assert.True(read.GetBool("Flag", false));
                // "not a number" cannot be read as an int, so the default 7 comes back.
                Assert.Equal(7, read.GetInt("Text", 7));
                Assert.Equal("none", read.GetString("Missing", "none"));

                read.DeleteSetting("Count");
                Assert.False(read.Exists("Count"));
                // After deletion, the default is returned, not the old 42.
                Assert.Equal(3, read.GetInt("Count", 3));
            }
            finally
            {
                // Passing false means no exception is thrown if the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Meltavex\NovaPacs\" + application, false);
            }
        }
    }
}
