using System;

namespace Lantevan.WinNcc.ModelContracts
{
    public class NetworkNodeAddress : IComparable<NetworkNodeAddress>, IComparable
    {
        /// <summary>
        /// The fields are in order of significance for CompareTo: network, number inside network,
        /// number on coordinator.
        /// </summary>
        private readonly int[] parts;

        public NetworkNodeAddress(int networkNumber, int numberInsideNetwork, int numberOnCoordinator)
        {
            this.parts = new int[]
                             {
                                 networkNumber, 
                                 numberInsideNetwork, 
                                 numberOnCoordinator
                             };
        }

        public override string ToString()
        {
            // The network number is padded to four digits, so (12, 3, 5) prints as "0012.3.5".
            // Larger numbers are not cut.
            return string.Format("{0:d4}.{1}.{2}", this.parts[0], this.parts[1], this.parts[2]);
        }

        #region Implementation of IComparable<in NetworkNodeAddress>

        int IComparable.CompareTo(object obj)
        {
            if (obj == null) return 1;

            // The type must match exactly, so a derived type is rejected.
            if (obj.GetType() != this.GetType())
                throw new ArgumentException();

            return CompareTo((NetworkNodeAddress)obj);
        }

        /// <summary>
        /// Сравнивает адреса сетевых узлов.
        /// </summary>
        /// <returns>
        /// Положительное значение, если адрес обрабатываемого объекта меньше адреса текущего объекта, 
        /// ноль, если адреса объектов равны. 
        /// Отрицательное число, если адрес текущего объекта меньше адреса обрабатываемого объекта.
        /// </returns>
        /// <param name="other">Адрес сетевого узла.</param>
        public int CompareTo(NetworkNodeAddress other)
        {
            // Null sorts before any address.
            if (other == null) return 1;

            // Compares field by field, and the first difference decides. Example: (1, 9, 9) is
            // less than (2, 0, 0).
            for (int i = 0; i < this.parts.Length; i++)
            {
                if (!this.parts[i].Equals(other.parts[i]))
                {
                    return this.parts[i].CompareTo(other.parts[i]);
                }
            }

            return 0;
        }

        #endregion
    }
}
