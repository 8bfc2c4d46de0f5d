/*
 * One file attached to an ImportContent: its bytes, name and type, and whether it was carried over
 * from an earlier import. ToString lists every property except the bytes and the owner.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm
{
    public class ImportFile : DomainObject<ImportFile>
    {
        /// <summary>
        /// The type is kept as an int, and the property casts both ways.
        /// </summary>
        private int importFileType;

        public virtual byte[] Content { get; set; }

        public virtual ImportFileType ImportFileType
        {
            get
            {
                return (ImportFileType) importFileType;
            }

            set
            {
                importFileType = (int) value;
            }
        }

        public virtual bool IsCopiedFromPreviousImport { get; set; }

        public virtual string Name { get; set; }

        public virtual ImportContent ImportContent { get; set; }

        public override string ToString()
        {
            return $"ImportFileType: {ImportFileType}, IsCopiedFromPreviousImport: {IsCopiedFromPreviousImport}, Name: {Name}";
        }
    }
}
