using Lantevan.WinNcc.Edm.Factories;
using System.Linq;

namespace Lantevan.WinNcc.Edm.Factories
{
    /// <summary>
    /// Реализует фабрику по созданию сущности даты установки.
    /// </summary>
    public class InstallationDateFactory
    {
        /// <summary>
        /// Создает сущность даты установки.
        /// Если в базе данных уже есть дата установки, создает только экземпляр сущности.
        /// Если в базе данных нет сущности даты установки, создает экземпляр сущности и сохраняет в базу данных.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Экземпляр сущности даты установки.</returns>
        public InstallationDate CreateInstallationDateRecord(IEntityRepository repository)
        {
            // Only the first stored record is read, so a table with several rows still yields one
            // date, and repeated calls return that same record.
            var existingInstallationDate = repository.GetAll<InstallationDate>().FirstOrDefault();

            if (existingInstallationDate == null)
            {
                // Local time at first creation; later calls never overwrite it, so this is the
                // install moment.
                existingInstallationDate = new InstallationDate(System.DateTime.Now);
                // Add is reached only on the empty branch, so an existing date is never saved
                // twice.
                repository.Add(existingInstallationDate);
            }

            return existingInstallationDate;
        }
    }
}
