namespace Lantevan.WinNcc.UICommon.Commands 
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Input;
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts.Dto;
    using JetBrains.Annotations;
    using Lantevan.WinNcc.Models;
    using Lantevan.WinNcc.UICommon.Helpers;


    /// <summary>
    /// Менеджер команд.
    /// </summary>
    public static class UICommandManager
    {
        #region Static Fields

        /// <summary>
        /// Кэш команд по умолчанию.
        /// </summary>
        private static readonly Dictionary<Type, IEnumerable<Tuple<DefaultCommandAttribute, Type>>> cachedCommands = 
            new Dictionary<Type, IEnumerable<Tuple<DefaultCommandAttribute, Type>>>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets коллекция команд по умолчанию для принятых заданий.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> AppliedTasksCommands
        {
            get
            {
                return GetDefaultCommands<AppliedTaskDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для координаторов.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> CoordinatorCommands
        {
            get
            {
                return GetDefaultCommands<CoordinatorDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для комплексов.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> DivisionCommands
        {
            get
            {
                return GetDefaultCommands<DivisionDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для журналов.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> JournalsCommands
        {
            get
            {
                return GetDefaultCommands<JournalDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для сетевых групп
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> NetworkGroupCommands
        {
            get
            {
                return GetDefaultCommands<NetworkGroupDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для пользователей.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> SystemUsersCommands
        {
            get
            {
                return GetDefaultCommands<SystemUserDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для шаблонов.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> TemplateCommands
        { 
            get
            {
                return GetDefaultCommands<TemplateContainerDto>(); 
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для доверенных сетей.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> TrustedNetworkCommands
        {
            get
            {
                return GetDefaultCommands<NetworkDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для сегментов DNS.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> DnsSegmentCommands
        {
            get
            {
                return GetDefaultCommands<DnsSegmentDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для учетных записей пользователей.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> UserCommands
        {
            get
            {
                return GetDefaultCommands<UserDto>();
            }
        }

        /// <summary>
        /// Gets коллекция команд по умолчанию для рабочих станций.
        /// </summary>
        [UsedImplicitly]
        public static IEnumerable<ICommand> WorkstationCommands
        { 
            get
            {
                return GetDefaultCommands<WorkstationDto>(); 
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Создание команды по умолчанию
        /// </summary>
        /// <param name="commandType">
        /// Тип создаваемой команды
        /// </param>
        /// <param name="attribute">
        /// Атрибут, описывающий команду
        /// </param>
        /// <returns>
        /// Созданная команда
        /// </returns>
        private static ICommandBase CreateCommand(Type commandType, DefaultCommandAttribute attribute) 
        {
            // Количество незаданных параметров типа
            int argsCount = commandType.GetGenericArguments().Count(t => t.IsGenericParameter);

            ICommandBase commandToAdd;
            if (commandType.IsGenericType)
            {
                // A constructed generic type with all arguments given can be created directly;
                // only an open definition needs arguments from the attribute.
                if (argsCount == 0)
                {
                    commandToAdd = Activator.CreateInstance(commandType) as ICommandBase;
                }
                else
                {
                    // Аргументы не указаны
                    Type generictype = commandType.MakeGenericType(attribute.GenericCommandArguments);
                    // MakeGenericType throws if the attribute's argument count does not match the
                    // open type parameters.
                    commandToAdd = Activator.CreateInstance(generictype) as ICommandBase;
                }
            }
            else
            {
                commandToAdd = Activator.CreateInstance(commandType) as ICommandBase;
            }

            // A type that does not implement ICommandBase gives null here rather than an
            // exception.
            if (commandToAdd == null)
            {
                return null;
            }

            // Заполнение необходимых значений
            FillCommandValues(commandToAdd, attribute);

            return commandToAdd;
        }

        /// <summary>
        /// Заполнение команды
        /// </summary>
        /// <param name="commandToAdd">
        /// Команда, которую нужно заполнить
        /// </param>
        /// <param name="attribute">
        /// Аттрибут исходной команды
        /// </param>
        private static void FillCommandValues(ICommandBase commandToAdd, DefaultCommandAttribute attribute)
        {
            commandToAdd.AutomationId = attribute.AutomationId;
            commandToAdd.EnabledInReadOnlyState = attribute.EnabledInReadOnlyMode;
            // Context-menu placement is decided by the attribute's runtime type, not by a flag.
            commandToAdd.IsContextMenuCommand = attribute is DefaultContextMenuCommandAttribute;
            commandToAdd.AddSeparatorAfterSelf = attribute.AddSeparatorAfterSelf;
            commandToAdd.IsToolBarCommand = attribute.IsToolBarCommand;
            // An empty attribute Name keeps the name the command set in its own constructor.
            if (!String.IsNullOrEmpty(attribute.Name))
            {
                commandToAdd.Name = attribute.Name;
            }

            if (!String.IsNullOrEmpty(attribute.Icon))
            {
                commandToAdd.Icon = ResourceHelper.GetResource<ImageSource>(attribute.Icon);
            }

            // Empty dialog icon or title in the attribute keeps the value the command already has.
            commandToAdd.DialogIcon = string.IsNullOrEmpty(attribute.DialogIcon) ? commandToAdd.DialogIcon : attribute.DialogIcon;
            commandToAdd.DialogTitle = string.IsNullOrEmpty(attribute.DialogTitle) ? commandToAdd.DialogTitle: attribute.DialogTitle;
            // This overwrites the ParameterType set in the constructor, so commands created
            // through the manager take the attribute's value, such as CollectionSelectedItem.
            commandToAdd.ParameterType = attribute.ParameterType;
            commandToAdd.ShowOnlyText = attribute.ShowOnlyText;
            commandToAdd.ShowIconAndText = attribute.ShowIconAndText;
        }

        /// <summary>
        /// Создание дефолтных команд модели.
        /// </summary>
        /// <typeparam name="T">
        /// Тип модели.
        /// </typeparam>
        /// <returns>
        /// Созданные команды.
        /// </returns>
        private static IEnumerable<ICommand> GetDefaultCommands<T>() where T : BaseDto
        {
            // The cache holds only the attribute and command type found by the assembly scan; each
            // call still builds new command instances, so callers never share command state.
            if (!cachedCommands.ContainsKey(typeof(T)))
            {
                // Only the assembly that declares DefaultCommandAttribute is scanned, so command
                // classes in other assemblies are never found for any model type.
                Assembly temporaryGameAssembly = Assembly.GetAssembly(typeof(DefaultCommandAttribute));
                Type[] types = temporaryGameAssembly.GetTypes();

                // The filter uses inherited attributes but the projection reads only attributes
                // declared on the type itself, so a subclass that merely inherits a matching
                // attribute yields no commands.
                var commands = types
                                   .Where(type => type.GetCustomAttributes(typeof(DefaultCommandAttribute), true).OfType<DefaultCommandAttribute>().Any(attr => attr.ModelType == typeof(T)))
                                   .ToList()
                                   .Select(command => new
                                   {
                                       command,
                                       attrs = command.GetCustomAttributes(typeof(DefaultCommandAttribute), false).OfType<DefaultCommandAttribute>().Where(attr => attr.ModelType == typeof(T))
                                   })
                                   .SelectMany(t => t.attrs, (t, attr) => new Tuple<DefaultCommandAttribute, Type>(attr, t.command))
                                   .ToList();

                // The dictionary is not locked, so the first call for a model type is expected on
                // one thread, normally the UI thread.
                cachedCommands[typeof(T)] = commands;
            }

            // OrderBy is stable, so commands with equal DisplayIndex keep scan order; e.g. node
            // registration (5) comes before division registration (6) for UserDto.
            return cachedCommands[typeof(T)].OrderBy(arg => arg.Item1.DisplayIndex).Select(commandRecord => CreateCommand(commandRecord.Item2, commandRecord.Item1)).Cast<ICommand>().ToList();
        }
        #endregion
    }
}
