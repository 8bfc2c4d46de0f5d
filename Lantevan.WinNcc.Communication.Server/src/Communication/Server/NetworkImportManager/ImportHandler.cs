/*
 * Applies a batch of imported operations to the database and then links this network's NCC to the
 * NCC of a trusted network. LoadOperations must be called first; until then the batch is empty and
 * ProcessImport only does the linking. ProcessImport runs deletes, then updates, then all other
 * modes. Each operation gets an executor from a static table and runs in its own transaction. The
 * cache holds Create and Delete results and is passed to every later executor call. A shared flag
 * records whether anything failed, and a counter keeps progress numbering running across calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.Messaging;
using Lantevan.WinNcc.Workflow.OperationHandlers;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    public class ImportHandler
    {
        #region FIELDS

        /// <summary>
        /// Executors keyed by operation mode, domain model and tag, built once and shared by every
        /// instance.
        /// </summary>
        private static readonly IDictionary<Tuple<OperationMode, DomainModel, string>, IOperationExecutor>
            OperationExecutors = OperationsHelper.GetOperationsExecutors();

        private readonly IOperationContainerHandlerCache cache;
        private readonly OperationMessageBuilder messageBuilder = new OperationMessageBuilder();
        /// <summary>
        /// Never reset, so a second ProcessImport on the same instance continues numbering where
        /// the first stopped.
        /// </summary>
        private int counter;
        /// <summary>
        /// Starts empty so ConvertersCount and ProcessImport work before LoadOperations.
        /// </summary>
        private IEnumerable<IOperation> operations = Enumerable.Empty<IOperation>();
        private bool successfulProcessing;

        #endregion FIELDS

        public ImportHandler()
        {
            cache = new OperationContainerHandlerCache();
        }

        #region EVENTS

        /// <summary>
        ///     Сообщения об ошибках
        /// </summary>
        public event EventHandler<MessageEventArgs> ErrorMessageGenerated;

        /// <summary>
        /// Информация вывода сообщения
        /// </summary>
        public event EventHandler<ImportProgressChangedEventArgs> ImportProgressChanged;

        #endregion EVENTS

        #region PROPERTIES

        public int ConvertersCount
        {
            // Enumerates the sequence on each read and counts every operation, including ones
            // later skipped for lack of an executor.
            get { return operations.Count(); }
        }

        #endregion PROPERTIES

        #region METHODS

        public void LoadOperations(ImportContent importContent)
        {
            if (importContent == null)
            {
                throw new ArgumentNullException("importContent");
            }

            // A null container keeps whatever operations were loaded before.
            if (importContent.OperationsContainer != null)
            {
                operations = importContent.OperationsContainer;
            }
        }

        public bool ProcessImport(int trustedNetworkNumber, bool autoAcceptLinks = false)
        {
            if (autoAcceptLinks)
            {
                foreach (
                    IOperation operation in
                        operations.Where(
                            item =>
                            item.ObjectType == DomainModel.UsersLink ||
                            item.ObjectType == DomainModel.UserDivisionLink ||
                            item.ObjectType == DomainModel.NetworkNodesLink))
                {
                    // The flag is added before any execution so executors of the three link types
                    // can read it from OperationData.
                    operation.OperationData.Add("AutoAcceptLink", true);
                }
            }

            // Reset per call; any failed operation or failed NCC linking sets it to false, while
            // skipped operations and rule warnings leave it true.
            successfulProcessing = true;
            // Each group keeps source order; the third filter takes every remaining mode, so each
            // loaded operation runs exactly once.
            ExecuteOperations(operations.Where(item => item.OperationMode == OperationMode.Delete));
            ExecuteOperations(operations.Where(item => item.OperationMode == OperationMode.Update));
            ExecuteOperations(
                operations.Where(
                    item => item.OperationMode != OperationMode.Delete && item.OperationMode != OperationMode.Update));
            // Runs even when earlier operations failed.
            CreateLinksWithNcc(trustedNetworkNumber);
            return successfulProcessing;
        }

        private void CreateLinksWithNcc(int trustedNetworkNumber)
        {
            try
            {
                using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    Network ownNetwork = repository.GetOwnNetwork();
                    Network trustedNetwork = repository.GetNetworkByNumber(trustedNetworkNumber);
                    ownNetwork.LinkOwnNccToTrustedNetworkNcc(trustedNetwork, repository);
                    repository.Save();
                }
            }
            catch (Exception e)
            {
                successfulProcessing = false;
                InvokeErrorMessageGenerated(Resources.AnErrorOccurredWhileBindingNccItsNetworkWithNccTrustedNetwork);
                WinNccLogger.WriteError(e, Resources.AnErrorOccurredWhileBindingNccItsNetworkWithNccTrustedNetwork,
                                        "Import");
            }
        }

        private void ExecuteOperations(IEnumerable<IOperation> currentOperations)
        {
            foreach (IOperation operation in currentOperations)
            {
                // Raised before the executor lookup, so skipped operations still advance the
                // progress index.
                NotifyProgressChanged();
                IOperationExecutor executor = GetExecutor(operation);

                if (executor == null)
                {
                    // Only reported; the success flag is not cleared.
                    InvokeErrorMessageGenerated(messageBuilder.GetNotExistingOperationExecutorErrorMessage(operation));
                    continue;
                }

                ProcessOperation(executor, operation);
            }
        }

        private IOperationExecutor GetExecutor(IOperation operation)
        {
            Tuple<OperationMode, DomainModel, string> operationModeAndObjectHandlingResult = new Tuple<OperationMode,
                                                                                                        DomainModel,
                                                                                                        string>(
                operation.OperationMode, operation.ObjectType, operation.Tag);
            return GetExecutor(operationModeAndObjectHandlingResult);
        }

        /// <summary>
        /// For Delete, the first Delete executor in the table is returned whatever the type or tag.
        /// Otherwise the exact key is tried, then any executor with the same mode and type and any
        /// tag. The last fallback needs the same mode, a registered type whose flags include all
        /// requested flags, and a registered type lying within LinkableNetworkObject. For example,
        /// Update with an unregistered tag falls back to the Update executor registered for that
        /// type under another tag. Null means no executor matched.
        /// </summary>
        private IOperationExecutor GetExecutor(Tuple<OperationMode, DomainModel, string> key)
        {
            IOperationExecutor editEvent;

            if (key.Item1 == OperationMode.Delete)
            {
                return
                    OperationExecutors.Where(item => item.Key.Item1 == OperationMode.Delete).Select(item => item.Value).
                    FirstOrDefault();
            }

            if (!OperationExecutors.TryGetValue(key, out editEvent))
            {
                editEvent =
                    OperationExecutors.Where(item => item.Key.Item1 == key.Item1 && item.Key.Item2 == key.Item2).Select(
                        item => item.Value).FirstOrDefault();

                if (editEvent == null)
                {
                    editEvent =
                        OperationExecutors.Where(
                            item =>
                            item.Key.Item1 == key.Item1 && item.Key.Item2.HasFlag(key.Item2) &&
                            DomainModel.LinkableNetworkObject.HasFlag(item.Key.Item2)).Select(item => item.Value).FirstOrDefault();
                }
            }

            return editEvent;
        }

        private void InvokeErrorMessageGenerated(string message)
        {
            // Without subscribers the message is dropped.
            if (ErrorMessageGenerated != null)
            {
                ErrorMessageGenerated(this,
                                      new MessageEventArgs(ConverterOperationType.Apply, null, null,
                                                           ConverterMessageType.Error, message));
            }
        }

        private void NotifyProgressChanged()
        {
            if (ImportProgressChanged != null)
            {
                // Post-increment makes the first reported index 0.
                ImportProgressChanged(this, new ImportProgressChangedEventArgs {CurrentIndex = counter++});
            }
        }

        /// <summary>
        /// Every message an executor raises is passed on as an error, whatever its original
        /// meaning.
        /// </summary>
        private void OnMessageGenerated(object sender, OperationMessageEventArgs operationMessageEventArgs)
        {
            InvokeErrorMessageGenerated(operationMessageEventArgs.Message);
        }

        private void ProcessOperation(IOperationExecutor executor, IOperation operation)
        {
            OperationResult result = null;

            // Each operation runs in its own ReadCommitted transaction, with a repository that
            // does not raise events. Complete is reached only when Execute returns, so a thrown
            // exception leaves the scope uncompleted.
            using (TransactionalSessionScope transactionScope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (IEntityRepository unitOfWork = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    // Executors come from the static table and are shared. Subscribing per call
                    // and unsubscribing in finally keeps handlers from piling up or reaching other
                    // instances.
                    executor.MessageGenerated += OnMessageGenerated;
                    result = executor.Execute(operation, cache, unitOfWork);
                    transactionScope.Complete();
                }
                catch (AppliedTaskRuleException e)
                {
                    // Rule exceptions are logged as warnings and do not mark the import as failed.
                    WinNccLogger.WriteWarning(e.Message, "Import");
                }
                catch (Exception e)
                {
                    successfulProcessing = false;
                    WinNccLogger.WriteError(e, "Import");
                }
                finally
                {
                    executor.MessageGenerated -= OnMessageGenerated;
                }
            }

            // Null when Execute threw or returned nothing; then nothing is cached.
            if (result == null)
            {
                return;
            }

            // Only Create and Delete results are stored, keyed by operation Id, for executors of
            // later operations.
            if (operation.OperationMode == OperationMode.Create || operation.OperationMode == OperationMode.Delete)
            {
                cache.Add(operation.Id, result);
            }
        }

        #endregion METHODS
    }
}
