namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Интерфейс для валидации поля объекта.
    /// </summary>
    public interface IObjectValidator
    {
        /// <summary>
        /// Returns null when no upper bound applies to the property.
        /// </summary>
        int? GetPropertyMaximum(object value, string propertyName);

        /// <summary>
        /// Returns null when no lower bound applies to the property.
        /// </summary>
        int? GetPropertyMinimum(object value, string propertyName);

        /// <summary>
        /// Returns the validation message for the property; the untyped overload accepts any
        /// object.
        /// </summary>
        string Validate(object value, string propertyName);
    }

    
    /// <summary>
    /// Интерфейс для валидации поля объекта.
    /// </summary>
    public interface IObjectValidator<in T> : IObjectValidator
    {
        /// <summary>
        /// Typed overload; implementers also keep the untyped members of the base interface.
        /// </summary>
        int? GetPropertyMaximum(T value, string propertyName);

        /// <summary>
        /// Typed lower bound; null means no minimum.
        /// </summary>
        int? GetPropertyMinimum(T value, string propertyName);

        /// <summary>
        /// Typed validation of the named property.
        /// </summary>
        string Validate(T value, string propertyName);
    }
}
