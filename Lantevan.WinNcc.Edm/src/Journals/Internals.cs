/*
 * Maps the "Internals" entity of the journals database, a row that holds the database version
 * string, when it was updated and a comment. MajorDbVersion and MinorDbVersion read the first and
 * second dot-separated parts of DatabaseVersion as integers through GetVersionDb. The other
 * members are Entity Framework scalar properties with public setters that report each change to
 * the change tracker.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm.Journals
{
    [Serializable]
    [EdmEntityType(NamespaceName = "ViPNetJournalsModel", Name = "Internals")]
    [DataContract(IsReference = true)]
    public class Internals : EntityObject
    {
        /// <summary>
        /// Positions within the dot-split version string.
        /// </summary>
        private const int MajorIndex = 0;
        private const int MinorIndex = 1;

        private int _Id;
        private string _DatabaseVersion;
        private DateTime _UpdateDateTime;
        private string _Comment;

        public int MajorDbVersion
        {
            get { return GetVersionDb(MajorIndex); }
        }

        public int MinorDbVersion
        {
            get { return GetVersionDb(MinorIndex); }
        }

        private int GetVersionDb(int versionIndex)
        {
            int version;
            // "3.12" splits into "3" and "12", so the major part is 3 and the minor part is 12;
            // any parts after the second are ignored.
            if (!int.TryParse(DatabaseVersion.Split('.')[versionIndex], out version))
            {
                // A part that is not an integer, such as "x" in "3.x", ends up here.
                throw new DataStorageException("Неверный формат версии БД.");
            }
            return version;
        }
        
        /// <summary>
        /// Создать объект Lantevan.WinNcc.Edm.Journals.Internals.
        /// </summary>
        /// <param name="id">Начальное значение свойства Id.</param>
        /// <param name="databaseVersion">Начальное значение свойства Version.</param>
        /// <param name="updateDateTime">Начальное значение свойства UpdateDateTime.</param>
        /// <param name="comment">Начальное значение свойства Comment.</param>
        public static Internals CreateInternals(int id, string databaseVersion, global::System.DateTime updateDateTime, string comment)
        {
            // Unlike the journal entities, every property here has a public setter, so the object
            // initializer uses the same path as other callers.
            return new Internals
            {
                Id = id,
                DatabaseVersion = databaseVersion,
                UpdateDateTime = updateDateTime,
                Comment = comment,
            };
        }

        /// <summary>
        /// Entity key; a change is reported only when the value differs.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public int Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Non-nullable; it must be in "major.minor" form for the version getters to parse it.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string DatabaseVersion
        {
            get { return _DatabaseVersion; }
            set
            {
                ReportPropertyChanging("DatabaseVersion");
                _DatabaseVersion = SetValidValue(value, false);
                ReportPropertyChanged("DatabaseVersion");
            }
        }

        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public DateTime UpdateDateTime
        {
            get { return _UpdateDateTime; }
            set
            {
                ReportPropertyChanging("UpdateDateTime");
                _UpdateDateTime = SetValidValue(value);
                ReportPropertyChanged("UpdateDateTime");
            }
        }

        /// <summary>
        /// Mapped non-nullable, so SetValidValue rejects null.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string Comment
        {
            get { return _Comment; }
            set
            {
                ReportPropertyChanging("Comment");
                _Comment = SetValidValue(value, false);
                ReportPropertyChanged("Comment");
            }
        }
    }
}
