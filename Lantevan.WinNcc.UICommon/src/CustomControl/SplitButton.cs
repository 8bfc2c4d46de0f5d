using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.Commands;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Элемент управления, отображающий команду и список назначаемых команд.
    /// </summary>
    public class SplitButton : Button
    {
        #region Properties and Fields

        /// <summary>
        /// The setter key stays private, so only this control can replace the menu. Outside code
        /// can read it but not assign it.
        /// </summary>
        private static readonly DependencyPropertyKey ComponentContextMenuPropertyKey;

        /// <summary>
        /// Контекстное меню управляющего элемента
        /// </summary>
        protected static readonly DependencyProperty ComponentContextMenuProperty;

        /// <summary>
        /// Поиск InputBox по xaml с помощью Text Переменная для стиля контекстного меню
        /// </summary>
        public static readonly DependencyProperty ComponentContextMenuStyleProperty;

        /// <summary>
        /// Поиск InputBox по xaml с помощью Text Переменная для отчистки поиска
        /// </summary>
        public static readonly DependencyProperty OverflowTextProperty;

        /// <summary>
        /// Поиск InputBox по xaml с помощью Text Коллекция параметров команды
        /// </summary>
        public static readonly DependencyProperty ProxyParametersProperty;

        /// <summary>
        /// Возвращает контекстное меню управляющего элемента. Свойство зависимостей.
        /// </summary>
        /// <value>Контекстное меню.</value>
        public ContextMenu ComponentContextMenu
        {
            get { return (ContextMenu) GetValue(ComponentContextMenuProperty); }
            private set { SetValue(ComponentContextMenuPropertyKey, value); }
        }

        /// <summary>
        /// Возвращает или задает стиль контекстного меню. Свойство зависимостей.
        /// </summary>
        /// <value>Стиль, которое указывает внешний вид контекстного меню.</value>
        public Style ComponentContextMenuStyle
        {
            get { return (Style)GetValue(ComponentContextMenuStyleProperty); }
            set { SetValue(ComponentContextMenuStyleProperty, value); }
        }

        /// <summary>
        /// Возвращает или задает текст во время залиповки команды. 
        /// Свойство зависимостей
        /// </summary>
        /// <value>Текст.</value>
        public string OverflowText
        {
            get { return (string)GetValue(OverflowTextProperty); }
            set { SetValue(OverflowTextProperty, value); }
        }

        /// <summary>
        /// Возвращает или задает параметры команды на основе которых генерируется список команд. 
        /// Свойство зависимостей
        /// </summary>
        /// <value>Параметры команды.</value>
        public IEnumerable<ICommandBase> ProxyParameters
        {
            get { return (IEnumerable<ICommandBase>)GetValue(ProxyParametersProperty); }
            set { SetValue(ProxyParametersProperty, value); }
        }
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="SplitButton" />.
        /// </summary>
        static SplitButton()
        {
            // Each property is registered before the style key override that follows.
            ComponentContextMenuStyleProperty =
                DependencyProperty.Register(
                    "ComponentContextMenuStyle", 
                    typeof(Style), 
                    typeof(SplitButton), 
                    new UIPropertyMetadata()
                );

            OverflowTextProperty =
                    DependencyProperty.Register(
                        "OverflowText",
                        typeof (string),
                        typeof (SplitButton),
                        new PropertyMetadata(string.Empty));

            ProxyParametersProperty =
                DependencyProperty.Register(
                    "ProxyParameters", 
                    typeof(IEnumerable<ICommandBase>), 
                    typeof(SplitButton), 
                    new UIPropertyMetadata()
                );

            ComponentContextMenuPropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "ComponentContextMenu", 
                    typeof(ContextMenu), 
                    typeof(SplitButton), 
                    new UIPropertyMetadata()
                );

            // The public read-only identifier comes from the private key, so bindings and GetValue
            // work but SetValue from outside does not.
            ComponentContextMenuProperty = ComponentContextMenuPropertyKey.DependencyProperty; 

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="SplitButton" />.
        /// </summary>
        public SplitButton()
        {
            // The menu is not in the button's visual tree, so DataContext is set to the button
            // explicitly. This lets the menu items bind to its properties.
            ComponentContextMenu = new ContextMenu
            {
                DataContext = this
            };

            // The menu style is bound to ComponentContextMenuStyle with the button as source, so a
            // later style change reaches the menu.
            ComponentContextMenu.SetBinding(
                FrameworkElement.StyleProperty,
                new Binding("ComponentContextMenuStyle")
                {
                    Source = this
                }
            );
        }
        #endregion

        #region Methods and Overrides

        /// <summary>
        /// Вызывается при изменении значения глобального свойства
        /// </summary>
        /// <param name="e">Данные события</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property==ProxyParametersProperty || e.Property==CommandParameterProperty)
            {
                var itemsSource = ProxyParameters;
                // A changed parameter set can change whether the command can execute, so WPF is
                // asked to re-evaluate CanExecute.
                CommandManager.InvalidateRequerySuggested();
            }

            // Moves the ShowCommandList subscription from the old ProxyCommand to the new one.
            // Without the unsubscribe, the old command would keep this button alive and keep
            // opening its menu.
            if (e.Property == ButtonBase.CommandProperty)
            {
                if (e.OldValue is ProxyCommand)
                {
                    ((ProxyCommand)e.OldValue).CommandInvoked -= ShowCommandList;
                }

                if (e.NewValue is ProxyCommand)
                {
                    ((ProxyCommand)e.NewValue).CommandInvoked += ShowCommandList;
                }
            }
        }

        /// <summary>
        /// Отображает список команд
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Данные события</param>
        protected void ShowCommandList(object sender, EventArgs e)
        {
            // The menu is created in the constructor and its setter is private, so this check only
            // guards against a null set from inside the class.
            if (ComponentContextMenu != null)
            {
                // DataContext is set again before opening, in case something changed it after
                // construction.
                ComponentContextMenu.DataContext = this;
                ComponentContextMenu.IsOpen = true;
            }
        }
        #endregion
    }
}
