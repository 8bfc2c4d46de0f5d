/*
 * Returns the member name from a lambda such as x => x.Name; x => x.A.B gives "B", and a body that
 * is not a member access throws ArgumentException.
 */
namespace Lantevan.WinNcc.Core.Extensions
{
    using System;
    using System.Linq.Expressions;

    public static class NameOf<T>
    {
        public static string Property<TProp>(Expression<Func<T, TProp>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("'expression' should be a member expression");
            }

            return body.Member.Name;
        }
    }
}
