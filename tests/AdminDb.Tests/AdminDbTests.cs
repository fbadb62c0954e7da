/*
 * Exercises the admin database's data sources against a new JSON-backed store by creating rows,
 * reading them back and removing them, the way the server's requests do. A static constructor
 * points DataDirectory at a new temporary folder once per run, so every test shares that one
 * store. Each test therefore keeps apart by using its own system IDs. Several tests call
 * CloudadminDataSource.ClearContext between steps to start afresh, as a new request would. Results
 * are read through newly created data sources, not only through the one that wrote them.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Transactions;
using Weltador.Cloud.AdminDb;
using Xunit;

namespace AdminDb.Tests
{
    /// <summary>
    /// The admin database through its data sources, as the server uses them.
    /// </summary>
    public class AdminDbTests
    {
        /// <summary>
        /// Runs once before the class's first test, so the folder exists and DataDirectory is set
        /// before any data source opens the store.
        /// </summary>
        static AdminDbTests()
        {
            // App.config names |DataDirectory|/cloudadmin.json: a new, empty store for each run.
            string folder = Path.Combine(Path.GetTempPath(), "AdminDb.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            // The whole folder tree is removed when the application domain unloads, after all
            // tests have run.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(folder, true);
        }

        /// <summary>
        /// Creates a service order for the customer "CUST-" plus the system ID, then a service
        /// instance in it with index 0; returns the instance ID and passes the order ID out.
        /// </summary>
        private static int NewSystem(string systemID, out int serviceOrderID)
        {
            serviceOrderID = new ServiceOrderDataSource().ObtainServiceOrderID("CUST-" + systemID);
            return new ServiceInstanceDataSource().ObtainServiceInstanceID(serviceOrderID, systemID, 0, null);
        }

        [Fact]
        public void ServiceOrderAndSystemAreInsertedFoundUpdatedAndRemoved()
        {
            int orderID;
            int firstID = NewSystem("SO.TEST.1", out orderID);
            // A second system in the same order; the test expects instance IDs to be handed out
            // one after another, so this one is the first plus one.
            int secondID = new ServiceInstanceDataSource().ObtainServiceInstanceID(orderID, "SO.TEST.2", 1, null);
            Assert.True(orderID > 0);
            Assert.Equal(firstID + 1, secondID);

            var sids = new ServiceInstanceDataSource();
            ServiceInstance si = sids.Get("so.test.1"); // the database's collation ignores case
            Assert.Equal(firstID, si.service_instance_id);
            // The returned entity is detached, so the Update below works on an object that no
            // context tracks.
            Assert.Equal(EntityState.Detached, si.EntityState);
            Assert.Equal("CUST-SO.TEST.1", new ServiceOrderDataSource().GetForSystem("SO.TEST.1").weltador_customer_id);
            // Both systems belong to one order, so listing by either system's ID gives two
            // instances.
            Assert.Equal(2, sids.AllInstancesInSameServiceOrder("SO.TEST.1").Count);

            si.application_server_url = "https://erp.example:48080";
            si.authentication_block_seconds = 600;
            sids.Update(si);
            ServiceInstance updated = new ServiceInstanceDataSource().Get("SO.TEST.1");
            Assert.Equal("https://erp.example:48080", updated.application_server_url);
            // The 600 block seconds read back as a Duration of 10 minutes: 600 / 60 = 10.
            Assert.Equal(TimeSpan.FromMinutes(10), updated.Duration);

            CloudadminDataSource.ClearContext(); // as a new request starts with a new context
            var sods = new ServiceOrderDataSource();
            ServiceOrder order = sods.Get(orderID);
            order.weltador_customer_name = "Contoso";
            sods.Update(order);
            // The order change shows through the second system, since both systems share that
            // order.
            Assert.Equal("Contoso", new ServiceOrderDataSource().GetForSystem("SO.TEST.2").weltador_customer_name);

            // Removal goes children first: both instances are deleted before their order, and each
            // is checked gone by ID and by system ID.
            sids.Delete(updated);
            Assert.Null(sids.Get("SO.TEST.1"));
            Assert.False(sids.Exist(firstID));
            sids.Delete(sids.Get("SO.TEST.2"));
            sods.Delete(order);
            Assert.Null(new ServiceOrderDataSource().Get(orderID));
            Assert.False(new ServiceInstanceDataSource().Exist("SO.TEST.2"));
        }

        [Fact]
        public void ClientSessionIsFoundByIdAndExpiredSessionsAreDeleted()
        {
            var ds = new ClientSessionDataSource();
            DateTime now = CloudadminDataSource.NowUtc;
            // Two sessions for the same system and user: one started now, one three hours earlier.
            ds.Insert(ClientSession.CreateClientSession("cs-new", "CS.TEST", "ALICE", now, 1));
            ds.Insert(ClientSession.CreateClientSession("cs-old", "CS.TEST", "ALICE", now.AddHours(-3), 1));

            // With both sessions present, the lookup by system, user and 1 must yield the newer
            // one.
            Assert.Equal("cs-new", ds.Get("CS.TEST", "ALICE", 1).SessionID);
            // A cutoff one hour back lies between the two start times, so only the three-hour-old
            // session is deleted and the count is 1.
            Assert.Equal(1, ds.DeleteOldSessions(now.AddHours(-1)));
            Assert.Null(new ClientSessionDataSource().Get("cs-old"));
            Assert.Equal("ALICE", new ClientSessionDataSource().Get("cs-new").UserName);
        }

        [Fact]
        public void SessionWithAnIdInUseIsRefusedAndTheNextInsertStillWorks()
        {
            var ds = new ClientSessionDataSource();
            DateTime now = CloudadminDataSource.NowUtc;
            ds.Insert(ClientSession.CreateClientSession("cs-dup", "CS.TEST", "BOB", now, 1));

            // Reusing a session ID is refused with UpdateException; the same data source must
            // still accept the next row, and the first row keeps its user.
            Assert.Throws<UpdateException>(() => ds.Insert(ClientSession.CreateClientSession("cs-dup", "CS.TEST", "EVE", now, 1)));
            ds.Insert(ClientSession.CreateClientSession("cs-dup2", "CS.TEST", "EVE", now, 1));
            Assert.Equal("BOB", ds.Get("cs-dup").UserName);
            Assert.Equal("EVE", ds.Get("cs-dup2").UserName);
        }

        [Fact]
        public void FailedAuthenticationsAreCountedAndCleared()
        {
            var fds = new FailedAuthenticationDataSource();
            // The counting window starts five minutes back, so all four failures written now fall
            // inside it.
            DateTime start = DateTime.UtcNow.AddMinutes(-5);
            for (int i = 0; i < 3; i++)
                fds.Insert(FailedAuthentication.CreateFailedAuthentication(0, "FA.TEST", "MALLORY", DateTime.UtcNow));
            fds.Insert(FailedAuthentication.CreateFailedAuthentication(0, "FA.TEST", "TRENT", DateTime.UtcNow));

            Assert.Equal(3, fds.GetFailureCount("FA.TEST", "MALLORY", start));
            // With a threshold of 3, only the user with three failures counts as blocked; the user
            // with a single failure does not.
            Assert.Equal(new[] { "MALLORY" }, fds.GetBlockedUsers("FA.TEST", start, 3));
            // Deleting returns the number of rows removed, here 3, and leaves the other user's
            // single failure in place.
            Assert.Equal(3, fds.DeleteUserFailures("FA.TEST", "MALLORY", false));
            Assert.Equal(0, new FailedAuthenticationDataSource().GetFailureCount("FA.TEST", "MALLORY", start));
            Assert.Equal(1, fds.GetFailureCount("FA.TEST", "TRENT", start));
        }

        [Fact]
        public void AuthenticationLockOfAnAbortedSignInIsRolledBack()
        {
            // 008 AuthenticateUser holds the lock (a user_authenticating row) in a transaction scope.
            var uds = new UserAuthenticatingDataSource();
            // The scope is disposed without Complete, so the lock row inserted inside it is rolled
            // back.
            using (new TransactionScope())
            {
                uds.Insert(UserAuthenticating.CreateUserAuthenticating("UA.TEST", "ALICE", DateTime.UtcNow));
                // Inside the scope a second lock for the same system and user is refused, even
                // from another data source, because the row already exists.
                Assert.Throws<UpdateException>(() => new UserAuthenticatingDataSource().Insert(UserAuthenticating.CreateUserAuthenticating("UA.TEST", "ALICE", DateTime.UtcNow)));
            }
            CloudadminDataSource.ClearContext(); // as a new request starts with a new context
            var again = UserAuthenticating.CreateUserAuthenticating("UA.TEST", "ALICE", DateTime.UtcNow);
            // This insert can succeed only if the rollback removed the earlier row.
            uds.Insert(again);
            uds.Delete(again, true);
            // The row was deleted just above, so nothing remains to be older than a cutoff one
            // minute ahead, and 0 comes back.
            Assert.Equal(0, uds.DeleteOldAuthentications(DateTime.UtcNow.AddMinutes(1)));
        }

        [Fact]
        public void InstanceAppConfigurationIsSavedAndReadBack()
        {
            int orderID;
            int siID = NewSystem("IAC.TEST", out orderID);
            var iacds = new InstanceAppConfigurationDataSource();
            // Creates the app's configuration row for this version and system; the test then
            // expects it to read back as enabled.
            iacds.ObtainInstanceAppConfiguration("Time Report", "10.2.0", siID, null, true, false);

            InstanceAppConfiguration iac = iacds.Get("Time Report", "10.2.0", "IAC.TEST");
            Assert.True(iac.enabled);
            iac.configuration = "{\"MaxRows\":25}";
            iac.mandatory_tfa = true;
            Assert.True(iacds.Update(iac));

            // Single fails the test unless exactly one enabled version of the app exists for the
            // system.
            InstanceAppConfiguration read = new InstanceAppConfigurationDataSource().GetEnabledAppVersions("Time Report", "IAC.TEST").Single();
            Assert.Equal("{\"MaxRows\":25}", read.configuration);
            Assert.True(read.mandatory_tfa);
            // Enabling an app approves its vendor for the customer.
            Assert.True(new CustomerApprovedVendorDataSource().Exist(orderID, "weltador"));
        }

        [Fact]
        public void DeviceRegisterEntryIsApproved()
        {
            int orderID;
            int siID = NewSystem("DEV.TEST", out orderID);
            var ds = new InstanceAppDeviceRegisterDataSource();
            // The device row starts as PendingApproval, stored as the enum's name.
            ds.Insert(InstanceAppDeviceRegister.CreateInstanceAppDeviceRegister(0, siID, "Time Report", "ALICE", "device-1",
                DeviceApprovalStatus.PendingApproval.ToString(), CloudadminDataSource.NowUtc, "SYSTEM", "Android", "OS: Android - 14."));
            // The pending row makes this system the single one listed for the order.
            Assert.Single(new ServiceInstanceDataSource().SystemsHavingPendingDevices(orderID));

            InstanceAppDeviceRegister pending = ds.SelectForInstance(siID).Single();
            pending.status = DeviceApprovalStatus.Approved.ToString();
            pending.updated_by = "ADMIN";
            // Status is held as the enum's name string, so approving means writing
            // Approved.ToString(); Update reports success with true.
            Assert.True(ds.Update(pending));

            InstanceAppDeviceRegister approved = new InstanceAppDeviceRegisterDataSource().Get(siID, "Time Report", "device-1", "ALICE");
            Assert.Equal(DeviceApprovalStatus.Approved, approved.GetApprovalStatus());
            Assert.Equal(approved.id, new InstanceAppDeviceRegisterDataSource().SelectForCustomer(orderID).Single().id);
            // Once the device is approved, no system of the order has pending devices left.
            Assert.Empty(new ServiceInstanceDataSource().SystemsHavingPendingDevices(orderID));
        }
    }
}
