namespace Lantevan.WinNcc.Tests.EventHandling
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ExceptionHandling;
    using Lantevan.WinNcc.Exceptions;
    using Xunit;

    public class EventHandlingTests
    {
        private static List<VipNetEventArgs> Record(EventPublisher publisher)
        {
            var raised = new List<VipNetEventArgs>();
            publisher.EventsOccured += (sender, args) => raised.Add(args);
            return raised;
        }

        [Fact]
        public void PublisherRaisesEventsAsOnePackageAndSkipsAnEmptyOne()
        {
            var publisher = new EventPublisher();
            var raised = Record(publisher);
            Guid session = Guid.NewGuid(), request = Guid.NewGuid();

            publisher.RaiseEvents(session, request, new BaseEventData[] { new InformationData { Message = "a" }, new InformationData { Message = "b" } });
            publisher.RaiseEvents(session, request, new BaseEventData[0]);

            var args = Assert.Single(raised);
            Assert.Equal(new[] { session, request }, new[] { args.SessionId, args.RequestId });
            Assert.Equal(new[] { "a", "b" }, args.EventsData.Select(e => e.Message));
        }

        [Fact]
        public void NotificationPackageCrossesTheWireWithItsEvents()
        {
            var package = new NotificationPackage { RequestId = Guid.NewGuid(), SessionId = Guid.NewGuid() };
            package.Add(new InformationData { Message = "Импорт обработан", MessageType = MessageType.License });
            package.Add(new ObjectEventData(7, DomainModel.Coordinator, DomainEventType.Modified));
            var serializer = new DataContractSerializer(typeof(NotificationPackage));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, package);
            stream.Position = 0;
            var copy = (NotificationPackage)serializer.ReadObject(stream);

            Assert.Equal(package.RequestId, copy.RequestId);
            var info = Assert.IsType<InformationData>(copy.First());
            Assert.Equal("Импорт обработан", info.Message);
            Assert.Equal(MessageType.License, info.MessageType);
            var change = Assert.IsType<ObjectEventData>(copy.Last());
            Assert.Equal(new object[] { 7, DomainModel.Coordinator }, new object[] { change.ObjectId, change.EntityType });
        }

        [Fact]
        public void FilterKeepsOneEventPerObjectAndDeletionWins()
        {
            var events = new BaseEventData[]
            {
                new ObjectEventData(1, DomainModel.User, DomainEventType.Added),
                new ObjectEventData(1, DomainModel.User, DomainEventType.Modified),
                new ObjectEventData(1, DomainModel.Coordinator, DomainEventType.Modified),
                new ObjectEventData(1, DomainModel.User, DomainEventType.Deleted),
            };

            var filtered = events.FilterEventsDataSet().Cast<ObjectEventData>().ToList();

            Assert.Equal(new[] { DomainModel.Coordinator, DomainModel.User }, filtered.Select(e => e.EntityType).ToArray());
            Assert.Equal(DomainEventType.Deleted, filtered[1].EventType);
        }

        [Fact]
        public void ProgressNotifierReportsStartStepsErrorsAndCompletion()
        {
            var publisher = new EventPublisher();
            var raised = Record(publisher);
            var cache = new EventsCache();
            var notifier = new OperationProgressNotifier(publisher, cache, Guid.NewGuid(), Guid.NewGuid(), LongRunningOperationType.DictionariesCreation);

            notifier.NotifyAboutOperationStarted(2);
            notifier.NotifyAboutNextOperationProgress("шаг 1", "шаг 2");
            notifier.NotifyAboutError("сбой");
            cache.Add(new InformationData { Message = "итог" });
            notifier.NotifyAboutOperationCompleted();

            var progress = raised.SelectMany(a => a.EventsData).OfType<ProgressChangedEventData>().ToList();
            Assert.Equal(new[] { WorkState.WorkStarted, WorkState.ProgressChanged, WorkState.WorkCompleted }, progress.Select(p => p.WorkState).ToArray());
            Assert.Equal(1u, progress.Last().ErrorsCount);
            Assert.True(notifier.HasErrors());
            Assert.Equal("итог", raised.Last().EventsData.Single().Message);
            Assert.Empty(cache.AllEventsData);
        }

        [Fact]
        public void BlockNoticeSetsServerStatusAndFreeAccessClearsIt()
        {
            var publisher = new EventPublisher();
            var raised = Record(publisher);
            var notifier = new BlockOperationNotifier(publisher, Guid.NewGuid(), Guid.NewGuid());

            notifier.NotifyAboutBlockOperation(BlockOperationType.BackupingStarted);
            Assert.Equal(BlockOperationType.BackupingStarted, BlockOperationNotifier.ServerStatus);
            notifier.NotifyAboutBlockOperation(BlockOperationType.BackupingCompleted);

            Assert.Equal(BlockOperationType.None, BlockOperationNotifier.ServerStatus);
            Assert.Equal(new[] { "Service is busy by block operation", "Service is in free access" }, raised.Select(a => a.EventsData.Single().Message));
        }

        [Fact]
        public void NotifierOfAnotherSessionLeavesTheRunningBlockInPlace()
        {
            var publisher = new EventPublisher();
            new BlockOperationNotifier(publisher, Guid.NewGuid(), Guid.NewGuid()).NotifyAboutBlockOperation(BlockOperationType.Started);

            new BlockOperationNotifier(publisher, Guid.NewGuid(), Guid.NewGuid());

            Assert.Equal(BlockOperationType.Started, BlockOperationNotifier.ServerStatus);
            BlockOperationNotifier.ServerStatus = BlockOperationType.None;
        }

        [Theory]
        [InlineData(5, DomainModel.None, typeof(ArgumentException))]
        [InlineData(0, DomainModel.User, typeof(ArgumentOutOfRangeException))]
        public void DomainEventRefusesNoEntityTypeAndNonPositiveId(int objectId, DomainModel entityType, Type expected)
        {
            Assert.Throws(expected, () => new ObjectEventData(objectId, entityType, DomainEventType.Added));
        }

        [Fact]
        public void ConverterMessagesAreBuiltFromLocalizedWordForms()
        {
            var builder = new ConverterMessageBuilder();

            Assert.Equal("Создан координатор 'К1'", builder.SuccessMessage(ConverterOperationType.Create, ConverterObjectType.Coordinator, "'К1'").Message);
            Assert.Equal("Создана роль 'ЦУС'", builder.SuccessMessage(ConverterOperationType.Create, ConverterObjectType.AppliedTask, "'ЦУС'").Message);
            Assert.Equal("Добавлен пользователь 'Иванов' к подразделению 'Отдел'",
                builder.SuccessMessage(ConverterOperationType.Add, ConverterObjectType.User, "'Иванов'", ConverterObjectType.Division, "'Отдел'").Message);
            var error = builder.ErrorMessage(ConverterOperationType.Register, ConverterMessageType.Error, ConverterObjectType.Workstation, "'W1'", "нет лицензии");
            Assert.Equal("Ошибка регистрации: клиент 'W1': нет лицензии", error.Message);
            Assert.Equal(ConverterMessageType.Error, error.MessageType);
        }

        [Fact]
        public void DatabaseErrorsAreRethrownAsDataStorageErrorsAndOthersAreLeftToTheCaller()
        {
            var dbError = new System.Data.Entity.Core.EntityException("timeout");

            var thrown = Assert.Throws<DataStorageException>(() => ExceptionHandlerHelper.HandleException(dbError));

            Assert.Same(dbError, thrown.InnerException);
            Assert.Equal("Ошибка взаимодействия с базой данных.", thrown.Message);
            Assert.True(ExceptionHandlerHelper.HandleException(new InvalidOperationException()));
        }
    }
}
