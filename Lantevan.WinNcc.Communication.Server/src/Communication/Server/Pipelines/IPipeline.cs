using System;

using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
  /// <summary>
  /// Интерфейс конвейера, инкапсулирующего логику обработки запросов на изменение БД.
  /// </summary>
  public interface IPipeline : IDisposable
  {
    /// <summary>
    /// Runs one modification query and returns an int result; disposing frees the pipeline's
    /// resources.
    /// </summary>
    int Execute(ModificationQuery query);
  }
}
