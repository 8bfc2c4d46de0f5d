using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Enums;


namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Глобальные параметры клиента
    /// </summary>
    public class ClientGlobalParams : INotifyPropertyChanged
    {
        public ClientGlobalParams()
        {
            // This goes through the setter, so each construction writes a log entry. No
            // notification reaches anyone, because nothing can be subscribed yet.
            CanShowBusyIndicatorWindow = true;
            BlockType = InterfaceBlockType.Ncc;
        }

        /// <summary>
        /// Внутреннее свойство. Отвечает за возможность вывода окна BusyIndicatorWindow
        /// При выключении приложения это окно не должно быть видно.
        /// </summary>
        private bool canShowBusyIndicatorWindow = true;

        /// <summary>
        /// Внутренее свойство. Контролирует блокировку интерфейса
        /// </summary>
        private bool isInterfaceBlocked = new bool();

        /// <summary>
        /// Внутренее свойство. Контролирует создание сепарата
        /// </summary>
        private bool isOwnNetworkCreated = false;

        public InterfaceBlockType BlockType { get; private set; }

        /// <summary>
        /// Событие оповещения об изменении глобальных свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Может ли отображаться окно BusyIndicatorWindow.
        /// </summary>
        public bool CanShowBusyIndicatorWindow
        {
            set
            {
                canShowBusyIndicatorWindow = value;
                // Logs and notifies on every assignment, even when the value is unchanged.
                WinNccLogger.WriteInformation(string.Format("SET CanShowBusyIndicatorWindow {0}", value), "Events");
                Notify("CanShowBusyIndicatorWindow");
            }
            get { return canShowBusyIndicatorWindow; }
        }

        /// <summary>
        /// Блокировка элементов управлени (используется совместно с BlockType)
        /// </summary>
        public bool IsInterfaceBlocked
        {
            private set { isInterfaceBlocked = value; Notify("IsInterfaceBlocked"); }
            get { return isInterfaceBlocked; }
        }

        /// <summary>
        /// Создан собвстенный сепаратор для "свободных земель" (NCC-3295)
        /// </summary>
        public bool IsOwnNetworkCreated
        {
            get { return isOwnNetworkCreated; }
            set { isOwnNetworkCreated = value; Notify("IsOwnNetworkCreated"); }
        }

        public void SetInterfaceBlock(bool isBlocked, InterfaceBlockType blockType = InterfaceBlockType.Ncc)
        {
            // BlockType is set first and raises no notification of its own, so handlers of the
            // IsInterfaceBlocked notification already read the new block type. Unblocking without
            // an argument also resets it to Ncc.
            BlockType = blockType;
            IsInterfaceBlocked = isBlocked;
        }

        /// <summary>
        /// Метод, оповещающий форму об изменении привязанного к нему свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        private void Notify([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Метод, оповещающий форму об изменении привязанного к нему свойства.
        /// </summary>
        /// <param name="propertyExpression">Выражение свойства</param>
        private void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            // Only a plain member access such as () => IsInterfaceBlocked is accepted. Any other
            // body throws, with the expression text as the message.
            MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(propertyExpression.Body.ToString());
            }

            Notify(memberExpression.Member.Name);
        }
    }
}
