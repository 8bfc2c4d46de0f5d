using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    ///     Представляет таблицу изменений объектов NCC-KCA.<br />
    /// </summary>
    public class KcaToNcc : EntityKeyObject
    {
        /// <summary>
        /// Stored as a raw int and exposed as the enum; the mapping writes this field directly.
        /// </summary>
        private int informationType;

        /// <summary>Тип информации</summary>
        public virtual InformationType InformationType
        {
            // Values outside the enum are cast without checks, so unknown type codes come back as
            // unnamed enum values.
            get { return (InformationType) informationType; }
        }

        /// <summary>Хранит ID объекта. Для некоторых типов объектов может быть NULL.</summary>
        public virtual int? ObjectID { get; protected set; }

        /// <summary>Время внесения изменений в таблицу</summary>
        public virtual DateTime UpdateDateTime { get; protected set; }

        public override string ToString()
        {
            return string.Format("ObjectID: {0} Type: {1}", ObjectID, InformationType);
        }

        /// <summary>
        /// Public parameterless constructor required so NHibernate can create instances.
        /// </summary>
        public KcaToNcc()
        {}
    }
}
