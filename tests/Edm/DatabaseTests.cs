namespace Lantevan.WinNcc.Tests.Edm
{
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.Edm.Factories;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    /// <summary>
    /// Данные через PostgreSQL (замена SQL Server, stubs/SqlServer): сущности NHibernate, табличный параметр, блокировка БД.
    /// </summary>
    public class DatabaseTests
    {
        private static readonly string ConnectionString = TestDatabase.ConnectionString;

        /// <summary>
        /// xUnit builds a new instance for every test, so the sessions are set up before each of
        /// them.
        /// </summary>
        public DatabaseTests()
        {
            TestDatabase.InitializeSessions();
        }

        [Fact]
        public void AnEntityIsSavedReadBackAndItsChangeStampMovesOnUpdate()
        {
            SavedReadBackAndUpdated();
        }

        [Fact]
        public void AnIdListGoesAsATableParameter()
        {
            // JOIN :trustedNodes: the [Ncc].[IntArray] parameter used as a table; no users, so none without links.
            using (var unitOfWork = new UnitOfWork())
            {
                Assert.False(new EntityRepository(unitOfWork).HasNoUserLinksWithAnyOfTrustedNodes(1, new[] { 2, 3 }));
            }
        }

        [Fact]
        public void TheDatabaseLockIsTakenOnceAndRefusedWhileHeld()
        {
            var wrapper = new ServerLockWrapper(ConnectionString);
            // The lock lives in the database, so it is reset in finally. Left set, it would refuse
            // the lock to every later test.
            try
            {
                Assert.True(wrapper.TrySetDbLock(InternalLockState.Backuping));
                // While the lock is held, a request for another state is refused and the held
                // state stays as it was.
                Assert.False(wrapper.TrySetDbLock(InternalLockState.Restoring));
                Assert.Equal(InternalLockState.Backuping, wrapper.ReadCurrentState().Item1);
            }
            finally
            {
                wrapper.ResetDbLock();
            }

            Assert.Equal(InternalLockState.None, wrapper.ReadCurrentState().Item1);
        }

        private static void SavedReadBackAndUpdated()
        {
            int id;
            byte[] inserted, updated;
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                // Both commits run in one unit of work. The first inserts and gives the id and the
                // first stamp; the second writes the changed version and a new stamp.
                var task = new AppliedTaskFactory(repository, new LicenseContainer()).Create(AppliedTaskNumber.VipNetTerminal, "4.0");
                unitOfWork.Commit();
                id = task.Id;
                inserted = task.ChangeStamp;
                task.MaxVersion = "4.1";
                unitOfWork.Commit();
                updated = task.ChangeStamp;
            }

            // A second unit of work reads the row back. The row is deleted and committed before
            // the asserts, so a failing assert leaves nothing behind.
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                var task = repository.GetAll<AppliedTask>().Single(x => x.Id == id);
                repository.Delete(task);
                unitOfWork.Commit();

                Assert.True(id > 0);
                Assert.Equal("4.1", task.MaxVersion);
                Assert.Equal(AppliedTaskNumber.VipNetTerminal, task.Code);
                Assert.Equal(updated, task.ChangeStamp);
                Assert.NotEqual(inserted, updated);
            }
        }
    }
}
