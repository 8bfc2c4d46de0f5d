using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Класс для хранения параметров базового профиля подключения
    /// </summary>
    public abstract class TerminalSettingsBase : IDataErrorInfo
    {
        /// <summary>
        /// Набор имен зарезервированных параметров
        /// </summary>
        protected IEnumerable<string> restrictedParameterNames;

        //сериализуемые параметры
        /// <summary>
        /// Коллекция параметров особенной схемы (a/b/c=d/parameter_name, а не "X"="Y")
        /// </summary>
        private TerminalParameterCollection terminalParameters;

        /// <summary>
        /// Далает копию экземпляра, но без IsDirty и ссылок
        /// </summary>
        protected abstract TerminalSettingsBase GetNewInstance(Guid id);

        /// <summary>
        /// Keyed by CLR property name. The tuple holds the stored parameter name, the regex
        /// pattern, and whether the parameter is required.
        /// </summary>
        private readonly Dictionary<string, Tuple<string, string, bool>> ValidationPatterns = new Dictionary<string, Tuple<string, string, bool>>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalSettingsBase"/>
        /// </summary>
        protected TerminalSettingsBase()
        {
            Id = Guid.NewGuid();
            terminalParameters = new TerminalParameterCollection();
            // This runs in the base constructor, before any derived constructor body. GetType()
            // already returns the derived type here, but restrictedParameterNames is still null at
            // this point.
            InitializeValidationPatterns();
        }

        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        [XmlIgnore]
        public Guid Id { get; protected set; }

        /// <summary>
        /// Определяет, были ли изменены данные
        /// </summary>
        [XmlIgnore]
        public bool IsDirty { get; private set; }

        /// <summary>
        /// Коллекция параметров особенной схемы (a/b/c=d/parameter_name, а не "X"="Y").
        /// Данная коллекция тем не менее является плоской.
        /// </summary>
        [XmlElement("param")]
        public TerminalParameterCollection TerminalParameters
        {
            get { return terminalParameters; }
            set { terminalParameters = value; }
        }

        /// <summary>
        /// Возвращает коллекцию пользовательских (нестандартных) параметров
        /// </summary>
        public IEnumerable<TerminalParameter> UserParameters
        {
            get
            {
                // This throws if restrictedParameterNames is null. Every derived constructor shown
                // here assigns it.
                return TerminalParameters.Where(terminalParameter => !restrictedParameterNames.Contains(terminalParameter.Name)).ToList();
            }
        }

        //несериализуемые параметры

        [XmlIgnore]
        public string Error { get; private set; }

        /// <summary>
        /// Returns an error text for a property that fails its pattern. Null means valid, or that
        /// the property has no pattern.
        /// </summary>
        [XmlIgnore]
        public string this[string columnName]
        {
            get
            {
                if (!IsMatched(columnName))
                    return Properties.Resources.InvalidPropertyName;

                return null;
            }
        }
        
        /// <summary>
        /// Создает и возвращает новый неопорный экземпляр объекта Server, идентифицирующийся тем же GUID,
        /// но с составом параметров и устройств, такие же, как и на данном экземпляре.
        /// </summary>
        public virtual TerminalSettingsBase GetCopy()
        {
            // The copy keeps the same Id. Parameters are copied by value into new objects, so
            // edits to the copy do not reach this instance. IsDirty is false on the copy.
            var newSettings = GetNewInstance(Id);

            foreach (var parameter in TerminalParameters)
                newSettings.TerminalParameters.Add(new TerminalParameter() { Name = parameter.Name, Value = parameter.Value });

            return newSettings;
        }

        /// <summary>
        /// Возвращает список зарезервированных параметров
        /// </summary>
        public IEnumerable<string> GetRestrictedUserParameters()
        {
            return restrictedParameterNames;
        }

        /// <summary>
        /// Устанавливает значение пользовательского параметра. В коллекции параметров данный пользовательский параметр будет
        /// представлен как набор параметров с полным именем (Position0.Position1...PositionN-1.'ParameterName'),
        /// с нормированным значением ('Value').
        /// </summary>
        /// <param name="parameter">Объект параметра, который не содержит имени зарезервированных настроек терминала.
        /// Имя пользовательского параметра также должно быть нормированным (только нижний регистр)</param>
        public void SetUserParameter(TerminalParameter parameter)
        {
            // A parameter with a blank name or value is ignored silently. A blank value can't
            // remove an existing parameter through this path.
            if (string.IsNullOrWhiteSpace(parameter.Name)
                || string.IsNullOrWhiteSpace(parameter.Value))
                return;

            SetValue(parameter.Name, parameter.Value);
        }

        /// <summary>
        /// Получает значение параметра
        /// </summary>
        protected string GetValue(string parameterName, string defaultValue = null)
        {
            var parameter = TerminalParameters.FirstOrDefault(x => x.Name == parameterName);
            if (parameter != null)
                return parameter.Value;

            return defaultValue;
        }

        /// <summary>
        /// Обрабатывает дополнительную валидацию некоторых параметров
        /// </summary>
        protected virtual bool ProcessAdditionalMatch(string propertyName)
        {
            return true;
        }

        /// <summary>
        /// Устанавливает значение параметра
        /// </summary>
        protected void SetValue(string name, string value, Action additionalAction = null)
        {
            // When the exact name/value pair is already present, nothing changes. In that case the
            // additional action does not run and IsDirty is not set.
            if (TerminalParameters.FirstOrDefault(x => x.Name == name && x.Value == value) != null)
                return;

            //удаляем параметр, если ранее был записан
            if (IsReserved(name))
            {
                // Only reserved names are replaced. Any other name gets one more entry with the
                // same name, and GetValue returns the first match.
                TerminalParameter terminalParameter = TerminalParameters.FirstOrDefault(x => x.Name == name);
                if (terminalParameter != null)
                    TerminalParameters.Remove(terminalParameter);
            }

            //если значение задано - добавляем
            if (!string.IsNullOrWhiteSpace(value))
                TerminalParameters.Add(new TerminalParameter { Name = name, Value = value });

            // The action runs after the new value is stored, so callbacks such as
            // ResetUniqueProtocolSettings see the updated value.
            if (additionalAction != null)
                additionalAction();

            // IsDirty is set even when only a removal happened. Nothing here ever resets it.
            IsDirty = true;
        }

        /// <summary>
        /// Инициализирует правила проверки параметров
        /// </summary>
        private void InitializeValidationPatterns()
        {
            // Only the first ValidationPatternAttribute on each property is used. Add throws if
            // two properties share a name, for example one hidden with new.
            foreach (var prop in GetType().GetProperties().Where(prop => prop.GetCustomAttributes(typeof(ValidationPatternAttribute), false).Any()))
            {
                var validatorAttribute = prop.GetCustomAttributes(typeof(ValidationPatternAttribute), false).OfType<ValidationPatternAttribute>().FirstOrDefault();
                ValidationPatterns.Add(prop.Name, new Tuple<string, string, bool>(validatorAttribute.Name, validatorAttribute.Pattern, validatorAttribute.IsRequired));
            }
        }

        /// <summary>
        /// Проверяет соответствует ли значение регулярному выражению
        /// </summary>
        /// <param name="name">Имя проверяемого параметра</param>
        private bool IsMatched(string name)
        {
            bool isMatched = true;

            if (ValidationPatterns.ContainsKey(name))
            {
                var pattern = ValidationPatterns[name];
                var parameter = TerminalParameters.FirstOrDefault(x => x.Name == pattern.Item1);
                // A missing parameter is valid unless it is required. For example, an absent
                // "protocol" fails, while an absent "autoconnect" passes.
                if (parameter == null)
                    return !pattern.Item3;

                // The regex is applied only to the first parameter with this name. A null Value
                // throws ArgumentNullException here.
                isMatched = Regex.IsMatch(parameter.Value, pattern.Item2);
                if (isMatched)
                    isMatched = ProcessAdditionalMatch(pattern.Item1);
            }

            return isMatched;
        }

        /// <summary>
        /// Проверяет, является ли имя параметра одним из зарезервированных
        /// </summary>
        /// <param name="parameterName">Имя параметра для проверки</param>
        private bool IsReserved(string parameterName)
        {
            return restrictedParameterNames.Contains(parameterName);
        }
    }
}
