using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Lantevan.WinNcc.Communication.Server
{
  /// <summary>
  /// Обеспечивает требуемое поведение в точке подключения.
  /// </summary>
  public class AuthenticationEndpointBehavior : IEndpointBehavior
  {
    /// <summary>
    /// Передает пользовательские привязки параметров.
    /// </summary>
    /// <param name="endpoint">Конечная точка службы.</param>
    /// <param name="bindingParameters">Свойства привязки, в которые можно вносить необходимые изменения.</param>
    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
    {
    }

    /// <summary>
    /// Реализует изменение на стороне клиента.
    /// </summary>
    /// <param name="endpoint">Конечная точка, к которой применяется это поведение.</param>
    /// <param name="clientRuntime">Объект времени выполнения клиента, который содержит изменения.</param>
    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
    {
    }

    /// <summary>
    /// Реализует обусловленное связыванием поведение на диспетчеризующей стороне выбранной конечной точки.
    /// </summary>
    /// <param name="endpoint">Конечная диспетчеризующая точка подключения.</param>
    /// <param name="endpointDispatcher">Диспетчеризующая конечная точка.</param>
    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
    {
      var serviceDescription = endpoint.Contract;

      // Every operation of this endpoint's contract gets the authentication behavior, so no
      // operation is dispatched without it. Repeat calls for the same contract add nothing new.
      foreach (OperationDescription operation in serviceDescription.Operations)
      {
        // The behavior collection is keyed by type and rejects a second instance of the same type.
        // An operation that already carries the attribute keeps its own instance, and no
        // duplicate-key exception is raised.
        if (!operation.Behaviors.Contains(typeof(AuthenticationOperationBehaviorAttribute)))
        {
          operation.Behaviors.Add(new AuthenticationOperationBehaviorAttribute());
        }
      }
    }

    /// <summary>
    /// Реализует при проверке определенное пользователем обеспечение работоспособности конечной точки.
    /// </summary>
    /// <param name="endpoint">Проверяемая конечная точка.</param>
    public void Validate(ServiceEndpoint endpoint)
    {
    }
  }
}
