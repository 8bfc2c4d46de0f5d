// Stand-in for the Validation Application Block of Microsoft Enterprise Library (not served): the validator
// attributes the code puts on DTO properties (NotNull, StringLength, Regex, ValidatorComposition), each checking
// values for real, and Validation.Validate, which applies the attributes of one ruleset to an object's properties.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Способ объединения валидаторов свойства.
    /// </summary>
    public enum CompositionType
    {
        And,
        Or
    }

    /// <summary>
    /// Атрибут валидатора: действует только в своем наборе правил (Ruleset).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public abstract class ValidatorAttribute : Attribute
    {
        public string Ruleset { get; set; }

        public string MessageTemplateResourceName { get; set; }

        public string MessageTemplate { get; set; }
    }

    /// <summary>
    /// Валидатор значения; Negated обращает результат проверки непустого значения, null не проходит.
    /// </summary>
    public abstract class ValueValidatorAttribute : ValidatorAttribute
    {
        public bool Negated { get; set; }

        public bool IsValid(object value)
        {
            return value == null ? IsNullValid() : DoValidate(value) != Negated;
        }

        protected virtual bool IsNullValid()
        {
            return false;
        }

        protected abstract bool DoValidate(object value);
    }

    public sealed class NotNullValidatorAttribute : ValueValidatorAttribute
    {
        protected override bool IsNullValid()
        {
            return Negated;
        }

        protected override bool DoValidate(object value)
        {
            return true;
        }
    }

    /// <summary>
    /// Длина строки в границах [lowerBound, upperBound] включительно.
    /// </summary>
    public sealed class StringLengthValidatorAttribute : ValueValidatorAttribute
    {
        private readonly int lowerBound;
        private readonly int upperBound;

        public StringLengthValidatorAttribute(int lowerBound, int upperBound)
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
        }

        protected override bool DoValidate(object value)
        {
            var text = value.ToString();
            return text.Length >= lowerBound && text.Length <= upperBound;
        }
    }

    /// <summary>
    /// Строка содержит совпадение с шаблоном.
    /// </summary>
    public sealed class RegexValidatorAttribute : ValueValidatorAttribute
    {
        private readonly string pattern;

        public RegexValidatorAttribute(string pattern)
        {
            this.pattern = pattern;
        }

        protected override bool DoValidate(object value)
        {
            return Regex.IsMatch(value.ToString(), pattern);
        }
    }

    /// <summary>
    /// Объединение валидаторов свойства в наборе правил (по умолчанию And).
    /// </summary>
    public sealed class ValidatorCompositionAttribute : ValidatorAttribute
    {
        public ValidatorCompositionAttribute(CompositionType compositionType)
        {
            CompositionType = compositionType;
        }

        public CompositionType CompositionType { get; private set; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    using System.Collections.Generic;
    using System.Linq;
    using Validators;

    public static class Validation
    {
        /// <summary>
        /// Проверить свойства объекта валидаторами набора правил ruleset (null - набор по умолчанию).
        /// Возвращает ключи сообщений (MessageTemplateResourceName, иначе MessageTemplate, иначе имя
        /// валидатора) непройденных проверок; пустой список - объект корректен.
        /// </summary>
        public static IList<string> Validate(object target, string ruleset = null)
        {
            var errors = new List<string>();
            foreach (var property in target.GetType().GetProperties())
            {
                var attributes = property.GetCustomAttributes(typeof(ValidatorAttribute), true).Cast<ValidatorAttribute>()
                    .Where(a => (a.Ruleset ?? string.Empty) == (ruleset ?? string.Empty)).ToList();
                var validators = attributes.OfType<ValueValidatorAttribute>().ToList();
                if (validators.Count == 0)
                {
                    continue;
                }

                var value = property.GetValue(target, null);
                var failed = validators.Where(v => !v.IsValid(value)).ToList();
                var isOr = attributes.OfType<ValidatorCompositionAttribute>().Any(a => a.CompositionType == CompositionType.Or);
                if (isOr && failed.Count < validators.Count)
                {
                    continue;
                }

                errors.AddRange(failed.Select(v => v.MessageTemplateResourceName ?? v.MessageTemplate ?? v.GetType().Name));
            }

            return errors;
        }
    }
}
