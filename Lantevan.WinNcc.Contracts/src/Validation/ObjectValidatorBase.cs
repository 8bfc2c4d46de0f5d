/*
 * Base validator that adapts the untyped IObjectValidator calls to typed virtual members. Their
 * defaults report no bounds and no message, so subclasses override only what they check.
 */
namespace Lantevan.WinNcc.Contracts.Validation
{
    public class ObjectValidatorBase<T> : IObjectValidator<T>
    {
        #region IObjectValidator Members

        int? IObjectValidator.GetPropertyMaximum( object value, string propertyName )
        {
            // The cast throws InvalidCastException when value is not a T, and
            // NullReferenceException for null when T is a non-nullable value type.
            return GetPropertyMaximum( (T)value, propertyName );
        }

        int? IObjectValidator.GetPropertyMinimum( object value, string propertyName )
        {
            return GetPropertyMinimum( (T)value, propertyName );
        }

        string IObjectValidator.Validate( object value, string propertyName )
        {
            return Validate( (T)value, propertyName );
        }

        #endregion

        #region IObjectValidator<T> Members

        public virtual int? GetPropertyMaximum( T value, string propertyName )
        {
            return null;
        }

        public virtual int? GetPropertyMinimum( T value, string propertyName )
        {
            return null;
        }

        public virtual string Validate( T value, string propertyName )
        {
            return string.Empty;
        }

        #endregion
    }
}
