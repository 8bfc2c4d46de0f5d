using System;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    /// <summary>
    /// Атрибут предназначенный, что бы помечать класс.
    /// <para>Обозначает, какие задачи будут обрабатываться реализованным <see cref="IAppliedTaskValidationRule"/>.</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AppliedTaskArrayAttribute : Attribute
    {
        #region Properties

        /// <summary>
        /// Группа задач, которые обрабатываются реализованным <see cref="IAppliedTaskValidationRule"/>
        /// </summary>
        public AppliedTaskGroup AppliedTaskGroup { get; private set; }

        /// <summary>
        /// Массив кодов задач, которые обрабатываются реализованным <see cref="IAppliedTaskValidationRule"/>
        /// </summary>
        public AppliedTaskNumber[] ListOfTasks { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Создает экземпляр с заданным массивом.
        /// </summary>
        /// <param name="listOfTasks">Массив задач, которые обрабатываются реализованным <see cref="IAppliedTaskValidationRule"/>.</param>
        public AppliedTaskArrayAttribute(params AppliedTaskNumber[] listOfTasks)
        {
            // When this constructor is used, AppliedTaskGroup keeps its enum default, so a reader
            // has to tell from ListOfTasks which form was applied.
            ListOfTasks = listOfTasks;
        }

        /// <summary>
        /// Создает экземпляр с заданным типом.
        /// </summary>
        /// <param name="appliedTaskGroup">Тип, которые обрабатываются реализованным <see cref="IAppliedTaskValidationRule"/>.</param>
        public AppliedTaskArrayAttribute(AppliedTaskGroup appliedTaskGroup)
        {
            // When this constructor is used, ListOfTasks stays null, and code reading the
            // attribute must handle that.
            AppliedTaskGroup = appliedTaskGroup;
        }

        #endregion
    }
}
