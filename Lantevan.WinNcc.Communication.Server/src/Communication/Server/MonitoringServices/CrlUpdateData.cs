using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.MonitoringServices
{
    /// <summary>
    /// Содержит информацию для проверки обновления файла для проверки подлинности сертификатов
    /// </summary>    
    public sealed class CrlUpdateData
    {
        /// <summary>
        /// The list is stored as passed; NeedUpdate throws if it is null.
        /// </summary>
        public CrlUpdateData(DateTime maxUpdateTime, List<FileContainer> fileContainers)
        {
            MaxUpdateTime = maxUpdateTime;
            FileContainers = fileContainers;
        }
        
        /// <summary>
        /// Момент последнего обновления ФПСС
        /// </summary>        
        public DateTime MaxUpdateTime { get; private set; }

        /// <summary>
        /// Контейнеры файлов для архивации 
        /// </summary>        
        public List<FileContainer> FileContainers { get; private set; }

        /// <summary>
        /// Признак необходимости обновления ФПСС
        /// </summary>
        public bool NeedUpdate
        {
            // An update is needed exactly when there is at least one file container; an empty list
            // means nothing to archive.
            get { return FileContainers.Any(); }
        }
    }
}
