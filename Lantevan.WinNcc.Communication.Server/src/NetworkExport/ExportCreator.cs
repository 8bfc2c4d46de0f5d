using System.Linq;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common;
using System.Collections.Generic;
using System.Text;

namespace Lantevan.WinNcc.NetworkExport
{
    /// <summary>
    /// Предоставляет содержимое файла экспорта
    /// </summary>    
    public abstract class ExportCreator
    {
        /// <summary>
        /// Кодировка материалов доверительной сети        
        /// </summary>        
        protected static readonly Encoding ExportEncoding = EncodingHelper.GetInternetworkInfoEncoding();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="storedProcedureName">Название хранимой процедуры</param>
        /// <param name="stringFormat">Формат человеко-читаемой нумерации</param>
        /// <param name="comment">Текст комментария</param>
        protected ExportCreator(string storedProcedureName, string stringFormat, string comment)
        {
            StoredProcedureName = storedProcedureName;
            StringFormat = stringFormat;
            Comment = comment;
        }

        /// <summary>
        /// Создает файлы экспорта
        /// </summary>
        /// <param name="fileName">Имя файла для экспорта</param>        
        public abstract IEnumerable<FileContainer> CreateExportData(string fileName);

        /// <summary>
        /// Текст комментария, который помещается в txt-файл вместе с данными
        /// </summary>        
        protected string Comment { get; private set; }

        /// <summary>
        /// Название хранимой процедуры
        /// </summary>
        protected string StoredProcedureName { get; private set; }
        
        /// <summary>
        /// Формат человеко-читаемой нумерации в справочнике объединений
        /// </summary>
        protected string StringFormat { get; private set; }

        /// <summary>
        /// Every call resolves a new repository that the caller must dispose.
        /// </summary>
        protected IEntityRepository CreateRepository()
        {
            return ServiceLocator.Current.Resolve<IEntityRepository>();
        }

        /// <summary>
        /// Возвращает информацию о лицензии сети
        /// </summary>
        /// <param name="trustedNetworkId">ID доверенной сети</param>        
        protected LicenseInfo GetNetworkLicense(int trustedNetworkId)
        {
            using (IEntityRepository repository = CreateRepository())
            {
                // A network with no license makes First throw InvalidOperationException; with
                // several licenses only the first found is used.
                var licenseForAnyNetworkQuery = new QueryObject(DomainModel.License)
                {
                    Filters = { ["Network.Id"] = trustedNetworkId },
                };

                // OfRealType filters the result to License entities before taking the first one.
                License license =
                    repository.GetEntityObjectsByQuery(licenseForAnyNetworkQuery).OfRealType<License>().First();

                return license.Content;
            }
        }

        /// <summary>
        /// Возвращает название доверенной сети.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети.</param>
        /// <returns>Название сети.</returns>
        protected string GetTrustedNetworkName(int trustedNetworkId)
        {
            using (IEntityRepository repository = CreateRepository())
            {
                DomainModel model = DomainModel.Network;

                // Filtering by Id yields at most one network; an unknown id makes First throw.
                var queryObject = new QueryObject(model)
                {
                    Filters = { ["Id"] = trustedNetworkId },
                };

               var network =  repository.GetEntityObjectsByQuery<Network>(queryObject).First();

               return network.Name;
            }
        }
    }
}
