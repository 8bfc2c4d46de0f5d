using System;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Устанавливает тепер и паттерн для строковых значений
    /// </summary>
    public class ValidationPatternAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationPatternAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="pattern">The pattern.</param>
        /// <param name="isRequired">if set to <c>true</c> [is required].</param>
        public ValidationPatternAttribute(string name, string pattern, bool isRequired = false)
        {
            // No argument is validated. Name and Pattern may be null, and IsRequired defaults to
            // false when it is omitted.
            Name = name;
            Pattern = pattern;
            IsRequired = isRequired;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is required.
        /// </summary>
        /// <value><c>true</c> if this instance is required; otherwise, <c>false</c>.</value>
        public bool IsRequired { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the pattern.
        /// </summary>
        /// <value>The pattern.</value>
        public string Pattern { get; private set; }
    }
}
