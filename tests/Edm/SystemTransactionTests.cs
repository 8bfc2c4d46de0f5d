namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Transactions;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Core.Logging;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Factories;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.Licensing;
    using Lantevan.WinNcc.Server;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.ConflictManagement;
    using Lantevan.WinNcc.Workflow.LicenseManager;
    using Unity;
    using Unity.Lifetime;
    using Xunit;

    /// <summary>
    /// Записи внутри TransactionScope (соединения замены SQL Server присоединяются к транзакции System.Transactions):
    /// фиксируются с ней и откатываются без Complete; проверка лицензии и проверка конфликтов, пишущие внутри неё.
    /// </summary>
    public class SystemTransactionTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance, so this connection is opened and disposed per test.
        /// Rows are counted through it, as a connection outside the scope sees them.
        /// </summary>
        private readonly EdmDatabase db = new EdmDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void AWriteInsideTheScopeIsKeptOnlyWhenTheScopeIsCompleted(bool complete, int expected)
        {
            // The finally empties Aux.InstallationDate, so each case of the theory starts from
            // zero rows and the expected counts 1 and 0 hold.
            try
            {
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                using (var scope = new TransactionScopeDecorator(TransactionScopeOption.Required))
                {
                    new InstallationDateFactory().CreateInstallationDateRecord(repository);
                    // Save writes inside the ambient transaction. Leaving the using block without
                    // Complete rolls that write back.
                    repository.Save();
                    if (complete)
                    {
                        scope.Complete();
                    }
                }

                // This count runs after the scope is disposed, so the commit or rollback has
                // already happened.
                Assert.Equal(expected, InstallationDates());
            }
            finally
            {
                DeleteInstallationDates();
            }
        }

        [Fact]
        public void ALicenceCheckOnFirstLoadAnswersTheParsersVerdictAndKeepsTheInstallationDate()
        {
            var content = new LicenseContent { Content = Encoding.ASCII.GetBytes("not a licence\r\n"), IsFirstLoad = true };
            // Record.Exception captures what the parser throws on this content. The controller
            // must return the same message as ErrorMessage.
            var verdict = Record.Exception(() => new LicenseParserFactory().GetLicenseParser(content).Parse(content.Content));
            try
            {
                using (var controller = ServiceLocator.Current.Resolve<LicenseController>())
                {
                    Assert.Equal(verdict.Message, controller.CheckLicense(content).ErrorMessage);
                }

                // The licence is refused, yet the first load still leaves one installation date
                // row. The write made inside the check is committed with it.
                Assert.Equal(1, InstallationDates());
            }
            finally
            {
                DeleteInstallationDates();
            }
        }

        [Fact]
        public void ConflictsAreCheckedWithoutAnErrorEvent()
        {
            // These are the services the conflict check resolves. With
            // ContainerControlledLifetimeManager every resolve of ILicenseContainer returns the
            // one instance.
            ServiceLocator.Current.RegisterType<IConflictManager, ConflictManager>();
            ServiceLocator.Current.RegisterType<IRequestInfo, WcfRequestInfo>();
            ServiceLocator.Current.RegisterType<ILicenseContainer, LicenseContainer>(new ContainerControlledLifetimeManager());
            // The licence limits need the own network's licence, which the test database has not (none is made here).
            var request = new CheckConflictsRequest
            {
                ConflictsToExclude = new[]
                {
                    ConflictTypeNumber.NetworkNodesCountLicenseLimit, ConflictTypeNumber.MaximumPolicyManagerNodes, ConflictTypeNumber.RolesCountLicenseLimit,
                    ConflictTypeNumber.TunelsCountLicenseLimit, ConflictTypeNumber.LicenseDistributionIncorrect,
                },
            };
            // The publisher is a process-wide singleton, so a fresh session id keeps only the
            // events of this call.
            var session = Guid.NewGuid();
            var events = new List<BaseEventData>();
            EventHandler<VipNetEventArgs> record = (sender, args) =>
            {
                if (args.SessionId == session) events.AddRange(args.EventsData);
            };
            // The handler is removed in the finally, so it never stays attached to the singleton
            // after the test.
            SingletonEventPublisher.Instance.EventsOccured += record;
            try
            {
                ModificationService.CreateController(request, null).Execute(session, request);
            }
            finally
            {
                SingletonEventPublisher.Instance.EventsOccured -= record;
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // The check records the own network's (here: empty) coordinator groups as a conflict.
                    repository.ClearConflicts();
                }
            }

            // The error-count check below needs at least one progress event. Last() throws if none
            // was raised.
            Assert.Empty(events.OfType<InformationData>().Where(e => e.MessageType == MessageType.Error).Select(e => e.Message));
            Assert.Equal(0u, events.OfType<ProgressChangedEventData>().Last().ErrorsCount);
        }

        /// <summary>Rows of Aux.InstallationDate, as another connection sees them.</summary>
        private int InstallationDates()
        {
            return db.Scalar("select count(*) from [Aux].[InstallationDate]");
        }

        private void DeleteInstallationDates()
        {
            db.Exec("delete from [Aux].[InstallationDate]");
        }
    }
}
