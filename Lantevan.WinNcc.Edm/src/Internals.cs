namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Exceptions;

    using Properties;

    /// <summary>
    /// Сущность отвечающая за хранение данных о версии базы данных
    /// </summary>
    public class Internals : EntityKeyObject
    {
        /// <summary>
        /// Индекс положения в версии базы данных номера мажорной версии
        /// </summary>
        private const int MajorIndex = 0;

        /// <summary>
        /// Индекс положения в версии базы данных номера минорной версии
        /// </summary>
        private const int MinorIndex = 1;

        /// <summary>
        /// Конструктор с параметрами
        /// </summary>
        /// <param name="version">Версия базы данных</param>
        /// <param name="dateUpdated">Дата обновления</param>
        /// <param name="comment">Комментарий</param>
        public Internals(string version, DateTime dateUpdated, string comment)
        {
            // The version string is not checked here; a bad format only fails later when Major or
            // Minor is read.
            this.DatabaseVersion = version;
            this.UpdateDateTime = dateUpdated;
            this.Comment = comment;
        }

        /// <summary>
        /// Конструктор по умолчанию для поддержки ORM
        /// </summary>
        protected Internals()
        {
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual string Comment { get; set; }

        /// <summary>
        /// Версия базы данных
        /// </summary>
        public virtual string DatabaseVersion { get; set; }

        /// <summary>
        /// Версия базы данных: Major
        /// </summary>
        public virtual int MajorDbVersion
        {
            get
            {
                // For a version "3.14.2", Split gives parts 3, 14, 2, and this returns 3.
                return this.GetVersionDb(MajorIndex);
            }
        }

        /// <summary>
        /// Версия базы данных: Minor
        /// </summary>
        public virtual int MinorDbVersion
        {
            get
            {
                // For "3.14.2" this returns 14. A version with no dot, such as "3", throws
                // IndexOutOfRangeException instead of DataStorageException.
                return this.GetVersionDb(MinorIndex);
            }
        }

        /// <summary>
        /// Дата обновления
        /// </summary>
        public virtual DateTime UpdateDateTime { get; set; }

        /// <summary>
        /// Получить версию базы данных
        /// </summary>
        /// <param name="versionIndex">Индекс просматриваемой версии в версии базы данных</param>
        /// <returns>Значение версии базы данных по указанному индексу</returns>
        private int GetVersionDb(int versionIndex)
        {
            int result;
            // A null DatabaseVersion throws NullReferenceException before parsing; a non-numeric
            // part such as "3.x" reaches the DataStorageException below.
            if (int.TryParse(this.DatabaseVersion.Split('.')[versionIndex], out result))
            {
                return result;
            }

            throw new DataStorageException(Resources.WrongVersionFormatOfDatabase);
        }
    }
}
