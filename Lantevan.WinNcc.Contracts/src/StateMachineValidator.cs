using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts.Interfaces;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Класс, представляющий валидатор смены состояний конечного автомата.
    /// Допустимые переходы вычисляются из атрибутов, привязанных к состояниям.
    /// Содержимое атрибутов контролируется при создании экземпляра.
    /// </summary>
    /// <typeparam name="TState">Состояние конечного автомата - должно быть перечислением.</typeparam>
    /// <typeparam name="TChangeAttr">
    /// Атрибут, описывающий состояния, в которые можно перейти.
    /// Атрибут значений, к которым привязываются данные атрибуты указывают, в какие состояния
    /// возможен переход.
    /// </typeparam>
    internal class StateMachineValidator<TState, TChangeAttr>
        where TChangeAttr : Attribute, IStateChangeAttribute<TState>
        where TState : struct
    {
        /// <summary>
        /// Разрешенные переходы
        /// </summary>
        private readonly Dictionary<TState, HashSet<TState>> allowedChanges;

        /// <summary>
        /// Создает новый экземпляр класса для машины состояний.
        /// </summary>
        public StateMachineValidator()
        {
            // Every enum member gets an entry in the loop below, even one without attributes. So
            // the ContainsKey check in ValidateChange only fails for values outside the declared
            // names, such as a cast integer.
            allowedChanges = new Dictionary<TState, HashSet<TState>>();
            var enumType = typeof (TState);
            var attrType = typeof (TChangeAttr);

            // The struct constraint cannot restrict TState to enums, so this check has to run at
            // runtime. It must come before GetEnumNames is called, because that throws for a type
            // that is not an enum.
            if (!enumType.IsEnum)
                throw new InvalidOperationException(Properties.Resources.TypedParameterShouldBeEnum);

            // The generic constraint already guarantees this, so the check never fails for a type
            // that compiles.
            if (!typeof(Attribute).IsAssignableFrom(attrType))
                throw new InvalidOperationException(Properties.Resources.TypedParameterShouldBeAttributeClass);

            //список состояний машины, устанавливаемых задачами
            IEnumerable<FieldInfo> enumList = enumType.GetEnumNames().Select(enumType.GetField);

            TState state;

            //перебираем все состояния данного перечисления
            foreach (var stateField in enumList)
            {
                // If two names share one numeric value, they parse to the same TState. The later
                // name then replaces the earlier name's set, so only the transitions on the last
                // such field survive.
                state = EnumParser.Parse<TState>(stateField.Name);
                // A member with no attributes keeps an empty set, so every transition out of it is
                // rejected, including a transition to itself.
                allowedChanges[state] = new HashSet<TState>();

                //для состояния получаем собственные атрибуты задачи
                IEnumerable<TChangeAttr> changeDescriptions = stateField.GetCustomAttributes(attrType,false).OfType<TChangeAttr>();
                
                //для каждого атрибута (для каждого допустимого перехода)
                foreach (var changeDescription in changeDescriptions)
                {
                    //В атрибуте (описании допустимых переходов) содержится целевое состояние.
                    allowedChanges[state].Add(changeDescription.Allowed);
                }
            }
        }

        /// <summary>
        /// Возвращает все состояния конечного автомата
        /// </summary>
        public IEnumerable<TState> AllStates
        {
            // The sequence is built again on every enumeration. Aliased names yield the same value
            // more than once.
            get { return typeof(TState).GetEnumNames().Select(EnumParser.Parse<TState>);}
        }

        /// <summary>
        /// Проверяет, является ли переход из одного состояния в другое
        /// разрешенным.
        /// </summary>
        /// <param name="oldState">Исходное состояние</param>
        /// <param name="newState">Целевое состояние</param>
        /// <returns>Возвращает true, если переход допустим и false в ином случае</returns>
        public bool ValidateChange(TState oldState, TState newState)
        {
            //если состояние не описано - смена им невозможна
            if (!allowedChanges.ContainsKey(oldState))
                return false;

            //если состояние разрешено для перехода
                return allowedChanges[oldState].Contains(newState);
        }
    }
}
