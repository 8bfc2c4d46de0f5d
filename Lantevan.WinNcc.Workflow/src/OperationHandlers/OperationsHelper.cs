/*
 * Builds the registry of operation executors by reflection over this assembly. Every subclass of
 * OperationExecutorBase that has OperationExecutorAttribute is included. Each attribute produces
 * its own instance, keyed by operation mode, object type and tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Вспомогательные методы для работы с операциями.
    /// </summary>
    public static class OperationsHelper
    {
        /// <summary>
        /// Получает существующие обработчики операций.
        /// </summary>
        /// <returns>Существующие обработчики операций.</returns>
        public static IDictionary<Tuple<OperationMode, DomainModel, string>, IOperationExecutor> GetOperationsExecutors()
        {
            var dictionary = new Dictionary<Tuple<OperationMode, DomainModel, string>, IOperationExecutor>();
            // IsDefined is called with inherit set to false, so only attributes declared directly
            // on the class count.
            var types = ((Assembly.GetExecutingAssembly()).GetTypes().Where(candidateType => candidateType.IsSubclassOf(typeof(OperationExecutorBase)) && candidateType.IsDefined(typeof(OperationExecutorAttribute), false)));
            foreach (Type type in types)
            {
                var attributes = Attribute.GetCustomAttributes(type).Cast<OperationExecutorAttribute>();
                foreach (var attribute in attributes)
                {
                    // A separate instance is created per attribute, so a class with two attributes
                    // yields two executors.
                    var executor = (OperationExecutorBase)Activator.CreateInstance(type);
                    // Add throws on a duplicate key; for example, the regular and legacy
                    // collective deletions share mode and type and differ only by a null tag
                    // versus "Legacy".
                    dictionary.Add(new Tuple<OperationMode, DomainModel, string>(attribute.OperationMode, attribute.ObjectType, attribute.Tag), executor);
                }
            }
            
            return dictionary;
        }
    }
}
