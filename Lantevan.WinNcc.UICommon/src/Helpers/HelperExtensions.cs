using System;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.UICommon.Helpers
{
    /// <summary>
    /// Вспомогательные методы.
    /// </summary>
    public static class HelperExtensions
    {
        /// <summary>
        /// Возвращает имя свойства из выражения вида <c>x =&gt; x.Property</c>.
        /// </summary>
        public static string GetMemberName<T>(Expression<Func<T, object>> expression)
        {
            // Свойство значимого типа приходит обёрнутым в преобразование к object.
            var body = expression.Body as UnaryExpression;
            return ((MemberExpression)(body != null ? body.Operand : expression.Body)).Member.Name;
        }
    }
}
