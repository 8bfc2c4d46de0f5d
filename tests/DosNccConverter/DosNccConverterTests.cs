namespace Lantevan.WinNcc.Tests.DosNccConverter
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.License;
    using Lantevan.WinNcc.DosNccConverter;
    using Lantevan.WinNcc.DosNccConverter.DosRecords;
    using Lantevan.WinNcc.DosNccConverter.DosNccParadoxReader;
    using Lantevan.WinNcc.DosNccConverter.ParadoxReader;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Licensing;
    using Xunit;

    public class DosNccConverterTests : IDisposable
    {
        private static readonly Encoding Dos = Encoding.GetEncoding(866);

        private readonly string folder = Path.Combine(Path.GetTempPath(), "dosncc-" + Guid.NewGuid().ToString("N"));

        public DosNccConverterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ParadoxTableIsReadIntoRecordsInBlockChainOrder()
        {
            // Paradox 3.5 header (field descriptors at 0x58, 79-byte table name); blocks chained 2 -> 1, block 3 is free.
            var fields = new[] { Field("Name", ParadoxFieldTypes.Alpha, 10), Field("Count", ParadoxFieldTypes.Short, 2), Field("Id", ParadoxFieldTypes.Long, 4),
                                 Field("On", ParadoxFieldTypes.Logical, 1), Field("Sum", ParadoxFieldTypes.Number, 8) };
            WriteTable("NODENAME", 4, fields, 2, new[]
            {
                new[] { Record(Alpha("Третий", 10), Short(-3), Long(300), Logical(false), Number(-0.5)) },
                new[] { Record(Alpha("Первый", 10), Short(1), Long(-100), Logical(true), Number(1.25)), Record(new byte[25]) },
                new[] { Record(Alpha("Удален", 10), Short(9), Long(9), Logical(true), Number(9)) },
            }, new ushort[] { 0, 1, 0 });

            using (var table = new ParadoxTable(folder, "NODENAME"))
            using (var reader = new ParadoxDataReader(table, table.Enumerate()))
            {
                Assert.Equal(new[] { "Name", "Count", "Id", "On", "Sum" }, Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
                Assert.Equal(2, reader.GetOrdinal("ID"));
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }

                Assert.Equal(3, rows.Count);
                Assert.Equal(new object[] { "Первый", (short)1, -100, true, 1.25 }, rows[0]);
                Assert.All(rows[1], value => Assert.Equal(DBNull.Value, value));
                Assert.Equal(new object[] { "Третий", (short)-3, 300, false, -0.5 }, rows[2]);
                Assert.Throws<IndexOutOfRangeException>(() => reader.GetOrdinal("Missing"));
            }
        }

        [Fact]
        public void OwnNetworkLinksAreReadFromUserCrosWithNetworkNumber()
        {
            // Paradox 4 header (code page at 0x6A, field descriptors at 0x78).
            var fields = new[] { Field("Id_UG1", ParadoxFieldTypes.Alpha, 8), Field("Id_UG2", ParadoxFieldTypes.Alpha, 8) };
            WriteTable("USERCROS", 9, fields, 1, new[]
            {
                new[] { Record(Alpha("1A", 8), Alpha("0002", 8)), Record(Alpha("0003000B", 8), Alpha("00010004", 8)), Record(Alpha("0005", 8), new byte[8]) },
            }, new ushort[] { 0 });

            var rows = new List<string[]>();
            using (var reader = new UserCrossParadoxDataReader(folder, "0001"))
            {
                Assert.Equal(new[] { "ID_UG_1", "ID_UG_2", "IsTrustedLink" }, Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
                while (reader.Read())
                {
                    rows.Add(new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) });
                }
            }

            Assert.Equal(new[] { new[] { "0001001A", "00010002", "0" }, new[] { "0003000B", "00010004", "0" } }, rows);
        }

        [Theory]
        [InlineData("CHANNELS.TXT", "1   2   3   4", "FirstNetworkNumber=1 FirstCoordinatorkNumber=2 SecondNetworkNumber=3 SecondCoordinatorNumber=4")]
        [InlineData("ALIAS.TXT", "233752F0    172.29.15.1 ", "Id_Abn=233752F0 Alias=172.29.15.1")]
        [InlineData("TUNNEL.REG", "0001000A0  25", "Id_NO=0001000A Count=25")]
        public void DosTextFileLinesAreParsedIntoImportColumns(string fileName, string line, string expected)
        {
            var attribute = typeof(DataLoaderFromFiles).GetCustomAttributes(typeof(DataLoaderFromFilesAttribute), false)
                .Cast<DataLoaderFromFilesAttribute>().Single(a => a.FileName == fileName);

            var rows = Parse(attribute.RegexPatternString, null, "garbage\r\n" + line + "\r\n\r\n" + line);

            Assert.Equal(new[] { expected }, rows);
        }

        [Fact]
        public void LinkFileLinesGetTheirLinkStatusAppended()
        {
            var rows = Parse(@"(?<ID_UG_1>[0-9a-fA-F]{8})\s+(?<ID_UG_2>[0-9a-fA-F]{8})\s+(?<IsTrustedLink>[0-1]{1})", s => s + " 1", "0001000A 0002000B\r\n0001000A\r\n");

            Assert.Equal(new[] { "ID_UG_1=0001000A ID_UG_2=0002000B IsTrustedLink=1" }, rows);
        }

        [Fact]
        public void ExtNetLinesBecomeMftpAndSmtpAddressRecordsOfTheirNodes()
        {
            var file = new MemoryStream(Encoding.UTF8.GetBytes("000100020003 6 10.0.0.1;10.0.0.2\r\nnot an address line\r\n00010002000A 7 mail@example.org\r\n"));
            var converter = new ExtNetConverter(null, null, new LocalCache(), file);
            var messages = new List<MessageEventArgs>();
            converter.ConvertorMessageGenerated += (sender, e) => messages.Add(e);

            converter.DoWork();

            // Без БД узел не находится: каждая распознанная строка дает сообщение о своем адресе и типе.
            Assert.Equal(2, messages.Count);
            Assert.Contains("MFTP", messages[0].Message);
            Assert.Contains("000100020003", messages[0].Message);
            Assert.Contains("SMTP", messages[1].Message);
            Assert.Contains("00010002000A", messages[1].Message);
        }

        [Fact]
        public void NameWhoseReplacedFormIsTakenGetsTheNextFreeName()
        {
            var taken = new HashSet<string> { "A_B" };

            Assert.Equal("A_B(1)", ObjectNameConvertor.CreateValidNameForNetworkObject("A*B", taken, 50));
        }

        [Fact]
        public void IpLirLinesAreGroupedByNodeAddressUpToTheFirstBlankLine()
        {
            // Один адрес в двух строках, строка из двух полей, строка после пустой: остаются два узла.
            var file = new MemoryStream(Encoding.GetEncoding(1251).GetBytes(
                "0001000A0003 1 K0:a\r\n0001000A0003 2 K1:b\r\n00020001 short\r\n00020005 1 x\r\n\r\n00030001 1 y\r\n"));
            var converter = new IpLirConverter(null, null, new LocalCache(), file);
            var log = new NLog.Targets.MemoryTarget { Layout = "${stacktrace}" };
            var saved = NLog.LogManager.Configuration;
            NLog.Config.SimpleConfigurator.ConfigureForTargetLogging(log, NLog.LogLevel.Error);
            try
            {
                // Узла нет: каждый узел дает в журнал одну ошибку (без БД репозиторий не создается, с БД узел не найден).
                converter.DoWork();
            }
            finally
            {
                NLog.LogManager.Configuration = saved;
            }

            Assert.Equal(2, log.Logs.Count(l => l.Contains("IpLirConverter.ProcessNetworkNode") && !l.Contains("GetNodeByNetworkAddress")));
        }

        [Fact]
        public void ChangedLicenseFileIsRefused()
        {
            var license = new LicenseInfo(LicenseVersion.Reg);
            license.NetworkInformation.NetworkNumber = 0x1A0;
            license.NetworkInformation.LicenseOwnerName = "Сеть 416";
            var stream = new MemoryStream();
            new LicenseFileGeneratorFactory().GetLicenseFileGenerator(LicenseVersion.Reg).GenerateLantevanLicense(license, stream);
            var path = Path.Combine(folder, "lantevan.reg");
            File.WriteAllBytes(path, Dos.GetBytes(Dos.GetString(stream.ToArray()).Replace("416", "417")));
            var step = new CheckInputStep(null, folder, new LicenseRegFileParser());

            Assert.Throws<Exception>(() => step.DoWork());
        }

        [Fact]
        public void FolderWithoutDosNccDatabaseIsRefused()
        {
            Directory.CreateDirectory(Path.Combine(folder, "DB"));
            Directory.CreateDirectory(Path.Combine(folder, "IMPORT"));

            Assert.Throws<DosConverterException>(() => new DbConverter("metadata=x;provider=System.Data.SqlClient;provider connection string=\"\"", folder));
        }

        [Fact]
        public void DosNccTablesLoadIntoTheImportTablesAndTheStepStopsAtTheLicence()
        {
            // The mandatory DOS NCC tables (Paradox 3.5) and the task parameters; one node, one user, one task.
            WriteTable("NodeName", 4, new[] { Field("Name", ParadoxFieldTypes.Alpha, 10), Field("On", ParadoxFieldTypes.Alpha, 1), Field("Type", ParadoxFieldTypes.Alpha, 1),
                Field("N_Address_8", ParadoxFieldTypes.Alpha, 16), Field("Ident_2", ParadoxFieldTypes.Alpha, 8) }, 1,
                new[] { new[] { Record(Alpha("Коорд 1", 10), Alpha("1", 1), Alpha("S", 1), Alpha("0000000100010000", 16), Alpha("00010001", 8)) } }, new ushort[] { 0 });
            WriteTable("UserList", 4, new[] { Field("Id_Abn", ParadoxFieldTypes.Alpha, 8), Field("Id_UG", ParadoxFieldTypes.Alpha, 8), Field("Id_NO", ParadoxFieldTypes.Alpha, 8),
                Field("Main", ParadoxFieldTypes.Alpha, 1), Field("Open", ParadoxFieldTypes.Alpha, 1) }, 1,
                new[] { new[] { Record(Alpha("00010021", 8), Alpha("00010021", 8), Alpha("00010001", 8), Alpha("1", 1), Alpha("1", 1)) } }, new ushort[] { 0 });
            WriteTable("ABONAME", 4, new[] { Field("Id_Abn", ParadoxFieldTypes.Alpha, 8), Field("Name_Abn", ParadoxFieldTypes.Alpha, 10) }, 1,
                new[] { new[] { Record(Alpha("00010021", 8), Alpha("Абонент", 10)) } }, new ushort[] { 0 });
            WriteTable("UserName", 4, new[] { Field("Name_UG", ParadoxFieldTypes.Alpha, 10), Field("Id_UG", ParadoxFieldTypes.Alpha, 8), Field("Id_NO", ParadoxFieldTypes.Alpha, 8),
                Field("Type_NO", ParadoxFieldTypes.Alpha, 1) }, 1,
                new[] { new[] { Record(Alpha("Абонент", 10), Alpha("00010021", 8), Alpha("00010001", 8), Alpha("S", 1)) } }, new ushort[] { 0 });
            WriteTable("BanClir", 4, new[] { Field("Id_App", ParadoxFieldTypes.Alpha, 4), Field("Id_NO", ParadoxFieldTypes.Alpha, 8), Field("BankType", ParadoxFieldTypes.Alpha, 1) }, 1,
                new[] { new[] { Record(Alpha("0017", 4), Alpha("00010001", 8), Alpha("A", 1)) } }, new ushort[] { 0 });
            WriteTable("APPPARAM", 4, new[] { Field("App_ID", ParadoxFieldTypes.Alpha, 4), Field("Node_ID", ParadoxFieldTypes.Alpha, 8), Field("Param1", ParadoxFieldTypes.Alpha, 10) }, 1,
                new[] { new[] { Record(Alpha("0017", 4), Alpha("00010001", 8), Alpha("10.0.0.1", 10)) } }, new ushort[] { 0 });
            WriteTable("NodeGrp", 4, new[] { Field("IdGroup", ParadoxFieldTypes.Alpha, 8), Field("IdElement", ParadoxFieldTypes.Alpha, 8), Field("TypElement", ParadoxFieldTypes.Alpha, 1) }, 1,
                new[] { new byte[0][] }, new ushort[] { 0 });
            WriteTable("SRV_CLNT", 4, new[] { Field("ID_SRV", ParadoxFieldTypes.Alpha, 8), Field("ID_CLNT", ParadoxFieldTypes.Alpha, 8), Field("App_ID", ParadoxFieldTypes.Alpha, 4) }, 1,
                new[] { new byte[0][] }, new ushort[] { 0 });
            var db = TestDatabase.ConnectionString;
            var step = new TempDataLoadingStep("metadata=res://*/WinNccModel.csdl;provider=System.Data.SqlClient;provider connection string=\"" + db + "\"", folder, new LicenseContainer());
            var messages = new List<MessageEventArgs>();
            step.ConvertorMessageGenerated += (sender, e) => messages.Add(e);
            try
            {
                step.DoWork();

                // No licence here: the step stops after the tables, before the links of the own network.
                Assert.False(step.ShouldContinue());
                Assert.Equal(ConverterMessageType.Error, Assert.Single(messages).MessageType);
                var tasks = Read(db, "EXEC [Import].[usp_GetAppliedTasksFromImport]", "app_id", "node_id", "BankType", "Param1", "Param2");
                Assert.Equal(new[] { "0017|00010001|A|10.0.0.1|" }, tasks);
                Assert.Equal(new[] { "Коорд 1|1|S|0000000100010000|00010001" }, Read(db, "SELECT * FROM [Import].NODENAME WHERE [On] = '1' And Type = 'S'", "Name", "On", "Type", "N_Address_8", "Ident_2"));
                Assert.Equal(new[] { "00010021|Абонент" }, Read(db, "SELECT * FROM [Import].Aboname", "Id_Abn", "Name_Abn"));
            }
            finally
            {
                Read(db, "EXEC [Import].CleanImportTables");
            }

            Assert.Empty(Read(db, "SELECT * FROM [Import].UserList", "Id_Abn"));
        }

        [Fact]
        public void LinkWhoseGivenNodeIsNotFoundStillLinksItsUsers()
        {
            using (var db = new Tests.Edm.EdmDatabase())
            {
                int network = db.Network(true);
                int first = db.User(network, "first", 0x21);
                db.User(network, "second", 0x22);
                Tests.Edm.EdmDatabase.StartIdGenerator();
                var cache = new LocalCache();
                using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
                {
                    cache.InitializeNetworks(new Dictionary<int, Network> { { network, (Network)new EntityRepository(unitOfWork).GetById<Network>(network).Clone() } });
                }

                var converter = new AllowedLinksConverter(TestDatabase.ConnectionString, null, new LicenseContainer(), cache);
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                typeof(LinksConverterBase).GetMethod("InitializeLockManager", flags).Invoke(converter, null);
                var link = Activator.CreateInstance(typeof(LinksConverterBase).GetNestedType("LinkInfo", System.Reflection.BindingFlags.NonPublic));
                Func<int, DosNetworkObjectAddress> address = id => new DosNetworkObjectAddress(string.Format("{0:X4}{1:X4}", network, id));
                foreach (var value in new[] { Tuple.Create("FirstCollectiveTypeNumber", 0x21), Tuple.Create("FirstUserNumber", first % 1000), Tuple.Create("FirstNetworkNodeIdentifier", 0xFFF),
                                              Tuple.Create("SecondCollectiveTypeNumber", 0x22), Tuple.Create("SecondUserNumber", (first + 1) % 1000), Tuple.Create("SecondNetworkNodeIdentifier", 0xFFE) })
                {
                    link.GetType().GetProperty(value.Item1).SetValue(link, address(value.Item2));
                }

                link.GetType().GetProperty("LinkStatus").SetValue(link, 3);

                // No node of those identifiers, none switched off: only the node link is left out.
                Assert.True((bool)typeof(LinksConverterBase).GetMethod("CreateLink", flags).Invoke(converter, new[] { link, true }));
                Assert.Equal(1, db.Scalar("select count(*) from ncc.user_user_link where user1id = @p0 or user2id = @p0", first));
            }
        }

        private static List<string> Read(string db, string sql, params string[] columns)
        {
            var rows = new List<string>();
            using (var connection = new SqlConnection(db))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(string.Join("|", columns.Select(c => reader.IsDBNull(reader.GetOrdinal(c)) ? string.Empty : reader.GetString(reader.GetOrdinal(c)))));
                    }
                }
            }

            return rows;
        }

        private static List<string> Parse(string pattern, Func<string, string> convertLine, string content)
        {
            var table = new ProbeLoader(pattern, convertLine).Read(new MemoryStream(Dos.GetBytes(content)));
            return table.Rows.Cast<DataRow>()
                .Select(row => string.Join(" ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + "=" + row[c]))).ToList();
        }

        private static Tuple<string, ParadoxFieldTypes, byte> Field(string name, ParadoxFieldTypes type, byte size)
        {
            return Tuple.Create(name, type, size);
        }

        private static byte[] Record(params byte[][] values)
        {
            return values.SelectMany(v => v).ToArray();
        }

        private static byte[] Alpha(string value, int size)
        {
            var bytes = new byte[size];
            Dos.GetBytes(value).CopyTo(bytes, 0);
            return bytes;
        }

        private static byte[] Short(short value)
        {
            return new[] { (byte)((value >> 8) ^ 0x80), (byte)value };
        }

        private static byte[] Long(int value)
        {
            return new[] { (byte)((value >> 24) ^ 0x80), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static byte[] Logical(bool value)
        {
            return new[] { (byte)(value ? 0x81 : 0x80) };
        }

        private static byte[] Number(double value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            return value >= 0 ? bytes.Select((b, i) => i == 0 ? (byte)(b | 0x80) : b).ToArray() : bytes.Select(b => (byte)~b).ToArray();
        }

        /// <summary>
        /// Пишет таблицу Paradox: заголовок 0x800 байт, блоки по 1 КБ; blocks[i] - записи блока i+1, next[i] - следующий блок.
        /// </summary>
        private void WriteTable(string name, byte version, Tuple<string, ParadoxFieldTypes, byte>[] fields, ushort firstBlock, byte[][][] blocks, ushort[] next)
        {
            int recordSize = fields.Sum(f => f.Item3);
            var data = new byte[0x800 + blocks.Length * 0x400];
            var writer = new BinaryWriter(new MemoryStream(data));
            writer.Write((ushort)recordSize);
            writer.Write((ushort)0x800);
            writer.Write((byte)ParadoxFileType.DbFileNotIndexed);
            writer.Write((byte)1);
            writer.Write(blocks.Sum(b => b.Length));
            writer.Seek(0x0C, SeekOrigin.Begin);
            writer.Write((ushort)blocks.Length);
            writer.Write(firstBlock);
            writer.Seek(0x21, SeekOrigin.Begin);
            writer.Write((ushort)fields.Length);
            writer.Seek(0x39, SeekOrigin.Begin);
            writer.Write(version);
            if (version >= 5)
            {
                writer.Seek(0x6A, SeekOrigin.Begin);
                writer.Write((ushort)866);
            }

            writer.Seek(version >= 5 ? 0x78 : 0x58, SeekOrigin.Begin);
            foreach (var field in fields)
            {
                writer.Write((byte)field.Item2);
                writer.Write(field.Item3);
            }

            writer.Seek(4 + 4 * fields.Length + 79, SeekOrigin.Current);
            foreach (var field in fields)
            {
                writer.Write(Dos.GetBytes(field.Item1 + "\0"));
            }

            for (int i = 0; i < blocks.Length; i++)
            {
                writer.Seek(0x800 + i * 0x400, SeekOrigin.Begin);
                writer.Write(next[i]);
                writer.Write((ushort)0);
                writer.Write((short)((blocks[i].Length - 1) * recordSize));
                foreach (var record in blocks[i])
                {
                    writer.Write(record);
                }
            }

            File.WriteAllBytes(Path.Combine(folder, name + ".db"), data);
        }

        /// <summary>
        /// Читает файл загрузчиком до записи в БД: подключение без строки не открывается.
        /// </summary>
        private sealed class ProbeLoader : DataLoaderFromFiles
        {
            public ProbeLoader(string pattern, Func<string, string> convertLine)
                : base(pattern, null, convertLine)
            {
            }

            public DataTable Read(Stream stream)
            {
                var table = CreateDataTable();
                Assert.Throws<InvalidOperationException>(() => WriteExportToDb(table, stream, new SqlConnection()));
                return table;
            }
        }
    }
}
