using System.Globalization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
    /// <summary>
    /// Cached database record for an object that links can attach to. Whether it is a node or a
    /// collective depends only on whether the inner network identifier is zero.
    /// </summary>
    public class LinkableDbCacheObject
    {
        /// <summary>
        /// Starts at -1, which is neither positive nor zero, so the hash code keeps its default
        /// until a real identifier is assigned.
        /// </summary>
        private int collectiveTypeIdentifier = -1;

        /// <summary>
        /// Создает экземпляр класса <see cref="LinkableDbCacheObject"/>.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="innerNetworkIdentifier">Внутренний сетевой идентификатор.</param>
        /// <param name="name">Имя объекта.</param>
        /// <param name="collectiveTypeIdentifier">Внутренний сетевой идентификатор коллектива.</param>
        public LinkableDbCacheObject(int id, int networkNumber, int innerNetworkIdentifier, string name, int collectiveTypeIdentifier)
        {
            this.Id = id;
            this.IsUsed = false;
            this.NetworkNumber = networkNumber;
            this.Name = name;
            this.InnerNetworkIdentifier = innerNetworkIdentifier;
            // Must run after NetworkNumber is set, because the setter folds the network number
            // into the hash code.
            this.CollectiveTypeIdentifier = collectiveTypeIdentifier;
            // A non-zero inner identifier means a node, and zero means a collective. Subclasses
            // may overwrite this.
            this.Type = innerNetworkIdentifier != 0 ? DomainModel.User : DomainModel.Division;
        }

        /// <summary>
        /// Внутренний сетевой идентификатор коллектива.
        /// </summary>
        public int CollectiveTypeIdentifier
        {
            get
            {
                return this.collectiveTypeIdentifier;
            }

            set
            {
                this.collectiveTypeIdentifier = value;
                // Four hex digits of network number, then four of the identifier, read back as one
                // integer. For example, network 0x1122 with identifier 0x0005 gives "11220005",
                // which is 0x11220005.
                if (this.collectiveTypeIdentifier > 0)
                {
                    // A network number of 0x8000 or more produces a hex string above int.MaxValue,
                    // and int.Parse then throws OverflowException. A value wider than four hex
                    // digits produces more than eight digits and fails the same way.
                    this.CollectiveTypeIdentifierHashCode = int.Parse(
                        $"{NetworkNumber:X4}{collectiveTypeIdentifier:X4}",
                        NumberStyles.HexNumber);
                }

                // Negative values, including the -1 default, leave the previous hash code
                // untouched.
                if (this.collectiveTypeIdentifier == 0)
                {
                    this.CollectiveTypeIdentifierHashCode = 0;
                }
            }
        }

        /// <summary>
        /// Хеш-код 4-байтового внутреннего сетевого идентификатора (4 байта - "1122"
        /// номер сети, 4 байта - внутренний идентификатор).
        /// </summary>
        public int CollectiveTypeIdentifierHashCode { get; private set; }

        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; private set; }

        private int innerNetworkIdentifier;

        /// <summary>
        /// Внутренний сетевой идентификатор
        /// </summary>
        public int InnerNetworkIdentifier
        {
            get
            {
                return this.innerNetworkIdentifier;
            }
            private set
            {
                // The hash code is built from the same "network number plus identifier" hex layout
                // as CollectiveTypeIdentifierHashCode, with the same overflow limit on the network
                // number.
                innerNetworkIdentifier = value;
                if (this.innerNetworkIdentifier > 0)
                {
                    this.InnerNetworkIdentifierHashCode =
                        int.Parse(
                            $"{NetworkNumber:X4}{innerNetworkIdentifier:X4}",
                            NumberStyles.HexNumber);
                }

                // Zero resets the hash code, and a negative value leaves the old one in place.
                if (this.innerNetworkIdentifier == 0)
                {
                    this.InnerNetworkIdentifierHashCode = 0;
                }
            }
        }

        /// <summary>
        /// Хеш-код 4-байтового внутреннего сетевого идентификатора (4 байта - "1122"
        /// номер сети, 4 байта - внутренний идентификатор).
        /// </summary>
        public int InnerNetworkIdentifierHashCode { get; private set; }

        /// <summary>
        /// Строковое 4-байтового внутреннего сетевого идентификатора (4 байта - "1122"
        /// номер сети, 4 байта - внутренний идентификатор).
        /// </summary>
        public string InnerNetworkIdentifierString
        {
            // Unlike the hash code, this is built even for zero or negative identifiers, for
            // example "11220000" for zero.
            get { return $"{NetworkNumber:X4}{this.innerNetworkIdentifier:X4}"; }
        }

        /// <summary>
        /// Указывает, использована ли запись хотя бы единожды.
        /// </summary>
        public bool IsUsed { get; internal set; }

        /// <summary>
        /// Имя объекта.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Номер сети.
        /// </summary>
        public int NetworkNumber { get; private set; }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public DomainModel Type { get; protected set; }

        /// <summary>
        /// Формат вывода:
        /// <branch>Id</branch>
        /// <branch>InnerNetworkIdentifier</branch>
        /// <branch>Name</branch>
        /// <branch>NetworkNumber</branch>
        /// <branch>Type</branch>
        /// </summary>
        /// <returns>Строковое представление объекта.</returns>
        public override string ToString()
        {
            return
                string.Format(
                    "Id: {0}, InnerNetworkIdentifier: {1}, Name: {2}, NetworkNumber: {3}, Type: {4}",
                    this.Id,
                    this.InnerNetworkIdentifier,
                    this.Name,
                    this.NetworkNumber,
                    this.Type);
        }
    }
}
