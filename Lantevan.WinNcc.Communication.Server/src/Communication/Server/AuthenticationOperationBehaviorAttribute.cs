/*
 * Operation behavior, applied as an attribute or added by AuthenticationEndpointBehavior, that
 * replaces a dispatched operation's invoker with an AuthenticationOperationInvoker; only the
 * dispatch side does anything.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Lantevan.WinNcc.Communication.Server
{
  /// <inheritdoc/>
  public class AuthenticationOperationBehaviorAttribute : Attribute, IOperationBehavior
  {
    /// <inheritdoc/>
    public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
    {
    }

    /// <inheritdoc/>
    public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
    {
    }

    /// <inheritdoc/>
    public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
    {
      // The current invoker is passed into the wrapper rather than discarded.
      dispatchOperation.Invoker = new AuthenticationOperationInvoker(dispatchOperation.Invoker);
      // The added fault contract uses ExceptionDetail as its detail type, under the operation's
      // action plus the ExceptionDetailFault suffix.
      if (AuthenticationOperationInvoker.IsMono)
      {
        // The invoker's refusals on Mono (see AuthenticationOperationInvoker.Refusal).
        dispatchOperation.FaultContractInfos.Add(new FaultContractInfo(dispatchOperation.Action + "ExceptionDetailFault", typeof(ExceptionDetail)));
      }
    }

    /// <inheritdoc/>
    public void Validate(OperationDescription operationDescription)
    {
    }
  }
}
