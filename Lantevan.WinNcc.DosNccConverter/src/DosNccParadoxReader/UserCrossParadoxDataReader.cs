namespace Lantevan.WinNcc.DosNccConverter.DosNccParadoxReader
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.DosNccConverter.ParadoxReader;

    /// <summary>
    /// Читатель связей между ТК своей сети из таблицы USERCROS.DB в столбцах таблицы [Import].[UserCros]
    /// (ID_UG_1, ID_UG_2, IsTrustedLink): первые два поля записи - идентификаторы связанных ТК.
    /// </summary>
    public class UserCrossParadoxDataReader : ParadoxDataReader
    {
        private static readonly string[] ColumnNames = { "ID_UG_1", "ID_UG_2", "IsTrustedLink" };

        /// <summary>
        /// Номер своей сети (4 hex-цифры), дополняющий идентификаторы ТК без номера сети.
        /// </summary>
        private readonly string vss;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UserCrossParadoxDataReader"/>.
        /// </summary>
        /// <param name="dbPath">Папка БД ДОС.</param>
        /// <param name="vss">Номер своей сети в виде 4 hex-цифр.</param>
        public UserCrossParadoxDataReader(string dbPath, string vss)
            : this(new ParadoxTable(dbPath, "USERCROS"), vss)
        {
        }

        private UserCrossParadoxDataReader(ParadoxTable table, string vss)
            : base(table, ReadRecords(table))
        {
            this.vss = vss;
        }

        protected override string[] Names => ColumnNames;

        /// <summary>
        /// Связи своей сети не относятся к ВСС: IsTrustedLink = 0.
        /// </summary>
        protected override object[] CurrentValues
        {
            get
            {
                var values = base.CurrentValues;
                return new object[] { this.GetIdentifier(values[0]), this.GetIdentifier(values[1]), "0" };
            }
        }

        public override Type GetFieldType(int i) => typeof(string);

        /// <summary>
        /// Записи читаются целиком (блоки остаются в памяти), после чего файл таблицы закрывается.
        /// </summary>
        private static List<ParadoxRecord> ReadRecords(ParadoxTable table)
        {
            using (table)
            {
                return table.Enumerate(record => record.DataValues.Length > 1 && record.DataValues[0] != null && record.DataValues[1] != null).ToList();
            }
        }

        private string GetIdentifier(object value)
        {
            var identifier = value.ToString().Trim();
            return identifier.Length < 8 ? this.vss + identifier.PadLeft(4, '0') : identifier;
        }
    }
}
