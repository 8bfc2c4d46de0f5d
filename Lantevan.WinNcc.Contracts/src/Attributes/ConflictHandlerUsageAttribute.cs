/*
 * Declares which conflict types a class handles, once per class and not inherited by subclasses.
 * The constructor rejects a null array or any Unknown entry; it runs when reflection reads the
 * attribute, so bad arguments throw there, not at compile time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ConflictHandlerUsageAttribute : Attribute
    {
        public ConflictHandlerUsageAttribute(params ConflictTypeNumber[] contflictTypes)
        {
            if (contflictTypes == null)
                throw new ArgumentNullException("contflictTypes", Properties.Resources.SpecifyConflictTypes);

            // An empty array passes both checks and yields an empty ConflictTypes.
            if (contflictTypes.Any(i => i == ConflictTypeNumber.Unknown))
                throw new ArgumentException(Properties.Resources.InvalidConflictType, "contflictTypes");

            ConflictTypes = contflictTypes;
        }
        public IEnumerable<ConflictTypeNumber> ConflictTypes { get; private set; }
    }
}
