/*
 * Checks the exclusive site lock. While one helper's update holds the lock, nobody else can
 * acquire it, and UpdateComplete releases it. A lock taken with a negative lifetime is reported
 * expired until ExtendLock renews it.
 */
using System;
using Meltavex.Data.SiteManagement;
using Xunit;

namespace Meltavex.Tests.Data
{
    [Collection("PostgreSQL")]
    public class SiteManagementHelperTests
    {
        [Fact]
        public void AnUpdateHoldsTheExclusiveSiteLockUntilItCompletes()
        {
            var site = new SiteManagementHelper(TestDatabase.ConnectionString);
            site.BeginUpdate();
            site.ValidateLock();

            // A second caller asking for the lock while the update holds it gets
            // ExclusiveLockException.
            Assert.Throws<ExclusiveLockException>(() => SiteManagementHelper.AcquireLock(TestDatabase.ConnectionString, "other", TimeSpan.FromMinutes(5)));

            site.UpdateComplete(true);
            // After UpdateComplete, the helper's own lock is no longer recognised; ValidateLock
            // throws a plain Exception with this message.
            var error = Assert.Throws<Exception>(() => site.ValidateLock());
            Assert.Equal("The supplied lock is not valid.", error.Message);
        }

        [Fact]
        public void AnExpiredSiteLockIsRefusedAndExtendingItRenewsIt()
        {
            new SiteManagementHelper(TestDatabase.ConnectionString).BeginUpdate();
            // Releases every current lock, including the one just taken, so nothing left by this
            // or an earlier test blocks the acquire below.
            SiteManagementHelper.ReleaseCurrentLocks(TestDatabase.ConnectionString);
            // A lifetime of minus one minute gives a lock whose expiry has already passed.
            Guid lockUid = SiteManagementHelper.AcquireLock(TestDatabase.ConnectionString, "expired", TimeSpan.FromMinutes(-1));
            try
            {
                var error = Assert.Throws<Exception>(() => SiteManagementHelper.ValidateLock(TestDatabase.ConnectionString, lockUid));
                Assert.Equal("The supplied lock has expired.", error.Message);

                SiteManagementHelper.ExtendLock(TestDatabase.ConnectionString, lockUid, TimeSpan.FromMinutes(5));
                SiteManagementHelper.ValidateLock(TestDatabase.ConnectionString, lockUid);
            }
            finally
            {
                // Released in finally, so a failed assertion does not leave the lock behind for
                // other tests.
                SiteManagementHelper.ReleaseLock(TestDatabase.ConnectionString, lockUid);
            }
        }
    }
}
