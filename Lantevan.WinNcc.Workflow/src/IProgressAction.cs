using System;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Действие, с возможностью выполнения операции в отдельном потоке и уведомлением о прогрессе выполнения. 
    /// </summary>
    public interface IProgressAction : IAction
    {
        /// <summary>
        /// Уведомляет об изменении прогресса выполнения команды  
        /// </summary>
        event EventHandler ProgressChanged;
    }
}
