using System.Data;
using Stubs.SqlServer;
using System.IO;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Представляет методы, управляющие процессами загрузки данных из файла лицензий.
    /// </summary>
    public class LicenseFileLoader : DataLoaderFromImportFiles
    {
        #region Constructor 

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LicenseFileLoader"/>.
        /// </summary>
        /// <param name="isFileNecessary">Содержит информацию, необходимо ли присутствие файла лицензий для работы приложений.
        /// </param>
        public LicenseFileLoader(bool isFileNecessary)
            : base(string.Empty, string.Empty, isFileNecessary)
        {
        }

        #endregion

        #region DataLoaderFromImportFiles implementation

        /// <summary>
        /// Преобразует входной файл в формат, поддерживаемый для загрузки в базу данных.
        /// </summary>
        /// <param name="connection">Используемое подключение к базе данных.</param>
        /// <param name="fileStream">Поток файла лицензий, который преобразуется.</param>
        public override void Convert(SqlConnection connection, Stream fileStream)
        {
            // Length sizes the buffer, so the stream must support seeking, and the whole file is
            // held in memory as one array.
            byte[] binaryValue = new byte[fileStream.Length];
            fileStream.Read(binaryValue, 0, (int)fileStream.Length);

            // With no column list, the values bind by table column order: name first, then the
            // binary content.
            using (SqlCommand command = new SqlCommand("INSERT INTO  [Import].[LicenseFiles] VALUES (@name,@binaryValue)", connection))
            {
                // The connection is opened and closed here, so it must be passed in closed.
                connection.Open();
                command.Parameters.Add("@binaryValue", SqlDbType.VarBinary, binaryValue.Length).Value = binaryValue;
                // Every call inserts another row under this fixed name.
                command.Parameters.Add("@name", SqlDbType.NVarChar, 13).Value = "LANTEVAN.REG";

                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        #endregion
    }
}
