using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    public abstract class BaseLinkOperationExecutor : OperationExecutorBase
    {
		/// <summary>
		/// Вычисляет новый статус связи на основе текущего статуса связи и предлагаемого статуса.
		/// </summary>
		/// <param name="currentStatus">Текущий статус предприятий, к которым относится запрос</param>
		/// <param name="proposedStatus">Предлагаемый статус</param>
		/// <returns>Результирующий статус или null если нет подходящего статуса</returns>
		protected LinkStatus? CalculateLinkStatus(LinkStatus currentStatus, LinkStatus proposedStatus)
		{
			// Null means no resultant status exists for this pair of current and proposed
			// statuses.
			LinkStatus? result = LinksStatusHelper.GetResultantStatus(currentStatus, proposedStatus);

                        return result;
                }
        }
}
