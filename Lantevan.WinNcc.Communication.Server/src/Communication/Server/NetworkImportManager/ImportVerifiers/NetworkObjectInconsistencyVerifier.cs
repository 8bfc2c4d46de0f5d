using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
    /// <summary>
    /// Проверка на несогласованные объекты.
    /// </summary>
    public class NetworkObjectInconsistencyVerifier : BaseInconsistencyVerifier
    {
        /// <summary>
        /// Fields с названием IdNo.
        /// </summary>
        private static readonly string IdNo = "Id_NO";

        /// <summary>
        /// Fields с названием Ident2.
        /// </summary>
        private static readonly string Ident2 = "Ident_2";

        /// <summary>
        /// Id Абонента.
        /// </summary>
        private const string IdAbn = "Id_Abn";

        /// <summary>
        /// Id UG.
        /// </summary>
        private const string IdUg = "Id_UG";

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="parsedImportFileContainer">Контейнер с распарсенным файлом.</param>
        public NetworkObjectInconsistencyVerifier(ParsedImportFileContainer parsedImportFileContainer)
            : base(parsedImportFileContainer)
        {
        }

        /// <summary>
        /// Регуляное выражение.
        /// </summary>
        private readonly Regex regex = new Regex("(?s)N\\s+(?<NetNumber>\\d+).*?L\\s+(?<ServerId>\\d+)", RegexOptions.Compiled);

        /// <summary>
        /// Выполнить проверку на несогласованные объекты.
        /// </summary>
        /// <returns>Список описаний ошибок.</returns>
        public override IEnumerable<ImportErrorDescription> Verify()
        {
            List<ImportErrorDescription> result = new List<ImportErrorDescription>();

            // список абонентов.
            List<Dictionary<string, string>> userList = GetLinesFromFile(ImportFileType.UserList);

            // список объединений.
            List<Dictionary<string, string>> divisionList = GetLinesFromFile(ImportFileType.UserName);

            // файл имён абонентов.
            List<Dictionary<string, string>> aboname = GetLinesFromFile(ImportFileType.Aboname);

            // список сетевых номеров.
            Dictionary<string, string>[] networkNodes =
                GetLinesFromFile(ImportFileType.NetworkNode).Where(item => !item["Type"].Equals("G")).ToArray();

            // файл справочника запрещенных к вызову номеров.
            List<Dictionary<string, string>> banClir = GetLinesFromFile(ImportFileType.BanClir);

            // Records are grouped by Id_UG. A group with one record is treated as a single user,
            // and a group with more than one is treated as a division.
            List<IGrouping<string, Dictionary<string, string>>> groupedUsers =
                userList.GroupBy(record => record[IdUg]).ToList();

            // не однозначные абоненты.
            List<string> ambiguityUsers =
                groupedUsers.Where(record => record.Count() == 1).Select(record => record.First()[IdAbn]).ToList();

            // не однозначные объединения
            List<string> ambiguityDivisions =
                groupedUsers.Where(record => record.Count() > 1).Select(record => record.Key).ToList();

            // абоненты без имен.
            List<string> errorUsers = GetErrorUsers(userList, aboname);

            // объединения без имен.
            List<string> errorDivisions = GetErrorDivisions(ambiguityDivisions, divisionList);

            // сетевые номера без имен.
            List<string> errorNetworkNodes = GetErrorNetworkNodes(userList, networkNodes, banClir);

            // абоненты объединений с ошибкой.
            IEnumerable<string> usersOfErrorDivisions = GetUsersOfDivisions(groupedUsers, errorDivisions);

            // абоненты корректных объединений.
            IEnumerable<string> validDivisions = GetUsersOfDivisions(
                groupedUsers,
                ambiguityDivisions.Except(errorDivisions));

            // Users that already have their own error, and users that sit alone in their Id_UG
            // group, are removed from both division-based sets. This keeps them from being counted
            // twice.
            usersOfErrorDivisions = usersOfErrorDivisions.Except(errorUsers).Except(ambiguityUsers);
            validDivisions = validDivisions.Except(errorUsers).Except(ambiguityUsers);

            // A user that belongs to both a failing division and a valid one is not reported
            // through the division.
            usersOfErrorDivisions = usersOfErrorDivisions.Except(validDivisions);
            errorUsers.AddRange(usersOfErrorDivisions);

            // These flags are taken before any propagation. Users added by the network-node step
            // below therefore do not on their own trigger the user step, and the same holds for
            // the other steps. The lists themselves still carry the added entries into later
            // steps.
            bool isNetworkNodesErrorsExists = errorNetworkNodes.Any();
            bool isUserErrorsExists = errorUsers.Any();
            bool isDivisionErrorsExists = errorDivisions.Any();

            if (isNetworkNodesErrorsExists)
            {
                // абоненты, использующие сетевой номер с ошибкой.
                errorUsers.AddRange(GetUsersRegistredOnOneNetworkNode(errorNetworkNodes, userList));

                // объединения, использующие сетевой номер с ошибкой.
                errorDivisions.AddRange(GetDivisionsRegistredOnOneNetworkNode(errorNetworkNodes, userList));
            }

            if (isUserErrorsExists)
            {
                // сетевые номера, используемые абонентами с ошибкой.
                errorNetworkNodes.AddRange(GetNetworkNodesRegistredOnOneUser(userList, errorUsers));
            }

            if (isDivisionErrorsExists)
            {
                // сетевые номера, используемые объединениями с ошибкой.
                errorNetworkNodes.AddRange(GetNetworkNodesRegistredOnOneDivision(userList, errorDivisions));
            }

            string nccInnerNetworkId = GetNccInnerNetworkId(banClir);

            string gtwayInnerNetworkId =
                GetGatewayInnerNetworkId(GetParsedImportFile(ImportFileType.Gateway));

            // Exclusion runs after all propagation, so the server's and the gateway's ids are
            // dropped even when a later step added them. An empty id means the id was not found,
            // and then nothing is excluded.
            if (nccInnerNetworkId != string.Empty)
            {
                RemoveInvalidData(nccInnerNetworkId, userList, errorNetworkNodes, errorUsers);
            }

            if (gtwayInnerNetworkId != string.Empty)
            {
                RemoveInvalidData(gtwayInnerNetworkId, userList, errorNetworkNodes, errorUsers);
            }

            MakeInconsistentUserInfo(result, errorUsers, aboname);

            MakeInconsistentNodeInfo(result, errorNetworkNodes, networkNodes);

            MakeInconsistentDivisionInfo(result, errorDivisions, divisionList);

            return result;
        }

        /// <summary>
        /// Получение всех ошибочных пользователей.
        /// </summary>
        /// <param name="userList">Список пользователей.</param>
        /// <param name="aboname">Список абонентов.</param>
        /// <returns>Список ошибочных пользователей.</returns>
        private List<string> GetErrorUsers(List<Dictionary<string, string>> userList, List<Dictionary<string, string>> aboname)
        {
            // Sets give constant-time lookups. The Distinct before them is redundant but harmless.
            var abonameIdAbn =
                new HashSet<string>(aboname.Select(x => x[IdAbn]).Distinct());

            var userListIdAbn =
                new HashSet<string>(userList.Select(x => x[IdAbn]).Distinct());

            // Together with the next line this is the symmetric difference. An Id_Abn is faulty if
            // it appears in the user list but not in the names file, or the other way round.
            IEnumerable<string> firstDiffSecond = userListIdAbn.Where(ulIdAbn => !abonameIdAbn.Contains(ulIdAbn));
            IEnumerable<string> secondDiffFirst = abonameIdAbn.Where(abIdAbn => !userListIdAbn.Contains(abIdAbn));

            return firstDiffSecond.Union(secondDiffFirst).ToList();
        }

        /// <summary>
        /// Получение всех объединений, зарегистрированных на сетевом номере с ошибкой.
        /// </summary>
        /// <param name="errorNetworkNodes">Сетевой номер с ошибкой.</param>
        /// <param name="userList">Список пользователей.</param>
        /// <returns>Список объединений.</returns>
        private IEnumerable<string> GetDivisionsRegistredOnOneNetworkNode(
            IEnumerable<string> errorNetworkNodes,
            IEnumerable<Dictionary<string, string>> userList)
        {
            // This keeps divisions with more than one user record where all records share exactly
            // one Id_NO. Such a division lives entirely on that node.
            IEnumerable<KeyValuePair<string, IEnumerable<string>>> divisionsPair = userList
            .GroupBy(ul => ul[IdUg])
            .Where(group => group.Count() > 1)
            .ToDictionary(
                group => group.Key,
                group => group.ToList().Select(element => element[IdNo]).Distinct())
            .Where(item => item.Value.Count() == 1);

            // A division is reported only when its single node is among the faulty ones.
            return divisionsPair.Where(item => errorNetworkNodes.Contains(item.Value.First())).Select(item => item.Key);
        }

        /// <summary>
        /// Получение объединений с ошибкой.
        /// </summary>
        /// <param name="divisions">Список имен объединений.</param>
        /// <param name="userName">Список названий объединений.</param>        
        /// <returns>Список объединений с ошибкой.</returns>
        private List<string> GetErrorDivisions(IEnumerable<string> divisions, IEnumerable<Dictionary<string, string>> userName)
        {
            // The join keeps every division that has at least one row in the division list. A
            // division repeated in that list can appear more than once here.
            List<string> divisionsName =
                divisions.Join(userName, ul => ul, un => un[IdUg], (ul, un) => ul).ToList();
            // A division with no row in the division list has no name and is reported. Distinct
            // removes repeats.
            List<string> result =
                divisions.Where(division => !divisionsName.Contains(division)).Distinct().ToList();
            return result;
        }

        /// <summary>
        /// Получение сетевых номеров с ошибкой.
        /// </summary>
        /// <param name="userList">Список пользователей.</param>
        /// <param name="networkNodes">Список сетевых номеров.</param>
        /// <param name="banClir">Список файла спраочника запрещенных к вызову номеров.</param>
        /// <returns>Список сетевых номеров с ошибкой.</returns>
        private List<string> GetErrorNetworkNodes(
            IEnumerable<Dictionary<string, string>> userList,
            IEnumerable<Dictionary<string, string>> networkNodes,
            IEnumerable<Dictionary<string, string>> banClir)
        {
            var banClirIdNo =
                new HashSet<string>(banClir.Select(x => x[IdNo]).Distinct());

            var networkNodesIdent2 =
                new HashSet<string>(networkNodes.Select(x => x[Ident2]).Distinct());

            var userListIdNo =
                 new HashSet<string>(userList.Select(x => x[IdNo]).Distinct());

            // An Id_NO from the user list fails unless it is also in the node list and in the ban
            // file. A node Ident_2 fails unless it is also in the user list and in the ban file.
            IEnumerable<string> enumerable =
                userListIdNo.Where(ulIdNo => !networkNodesIdent2.Contains(ulIdNo) || !banClirIdNo.Contains(ulIdNo)).Union(
                    networkNodesIdent2.Where(nnIdent2 => !userListIdNo.Contains(nnIdent2) || !banClirIdNo.Contains(nnIdent2)));

            return new List<string>(enumerable);
        }

        /// <summary>
        /// Получить внутренний идентификатор сети для шлюза.
        /// </summary>
        /// <param name="gtwayFile">Распарсенный файл gtway.data.</param>
        /// <returns>Строка с внутренним идентификатором сети для шлюза.</returns>
        /// <remarks>Первые четрые символа - N gateway. Последние четыре - L gateway.</remarks> 
        private string GetGatewayInnerNetworkId(ParsedImportFile gtwayFile)
        {
            // A missing gateway file means there is no gateway id to exclude.
            if (gtwayFile == null)
            {
                return string.Empty;
            }

            // With (?s) the dot also matches newlines. The pattern takes the first "N <digits>"
            // and then the nearest "L <digits>" after it, even across lines.
            Match universalMatch = regex.Match(gtwayFile.GetStreamContent());
            if (!universalMatch.Success)
            {
                return string.Empty;
            }

            int networkNumber;
            int.TryParse(universalMatch.Groups["NetNumber"].Value, out networkNumber);
            int gatewayID;
            int.TryParse(universalMatch.Groups["ServerId"].Value, out gatewayID);
            // The two numbers are written as zero-padded four-digit uppercase hex and joined, so N
            // 12 and L 3 give "000C0003". A group that fails to parse becomes 0, and a value above
            // 0xFFFF gives more than four digits. In either case the id will not match a node.
            return string.Format("{0:X4}{1:X4}", networkNumber, gatewayID);
        }

        /// <summary>
        /// получить внутренний идентификатор сети для сервера NCC.
        /// </summary>
        /// <param name="banClirFile">Распарсенный файл ban_clir.data.</param>
        /// <returns>Строка с внутренним идентификатором сети для сервера NCC.</returns>
        private string GetNccInnerNetworkId(IEnumerable<Dictionary<string, string>> banClirFile)
        {
            // This takes the first ban-file record with Id_App "0004", and its Id_NO is used as
            // the server's id. If no record has that Id_App, the result is empty and no exclusion
            // happens.
            Dictionary<string, string> result = banClirFile.FirstOrDefault(item => string.Equals(item["Id_App"], "0004"));
            if (result == null)
            {
                return string.Empty;
            }

            return result[IdNo];
        }

        /// <summary>
        /// Полкчение сетевых номеров зарегистрированных на объединении с ошибкой.
        /// </summary>
        /// <param name="userList">Список пользователей.</param>
        /// <param name="errorDivisions">Объединене с ошибкой.</param>
        /// <returns>Список сетевых номеров.</returns>
        private IEnumerable<string> GetNetworkNodesRegistredOnOneDivision(
            IEnumerable<Dictionary<string, string>> userList,
            IEnumerable<string> errorDivisions)
        {
            // This keeps only the Id_NO values carried by exactly one user record, so a node
            // shared by several records is never blamed on one division.
            IEnumerable<Dictionary<string, string>> networkNodes =
                userList.GroupBy(ul => ul[IdNo])
                .Where(group => group.Count() == 1)
                .SelectMany(group => group.ToList());

            return networkNodes.Where(node => errorDivisions.Any(division => string.Equals(node[IdUg], division))).Select(node => node[IdNo]);
        }

        /// <summary>
        /// Получить оставшиеся сетевые номера зарегистрированные на абоненте с ошибкой.
        /// </summary>
        /// <param name="userList">Список пользователей.</param>
        /// <param name="errorUsers">Абонент с ошибкой.</param>
        /// <returns>Список сетевых номеров.</returns>
        private IEnumerable<string> GetNetworkNodesRegistredOnOneUser(
            IEnumerable<Dictionary<string, string>> userList,
            IEnumerable<string> errorUsers)
        {
            // This uses the same single-record filter. A node shared by several users is not
            // reported because of one faulty user.
            IEnumerable<Dictionary<string, string>> networkNodes =
                userList.GroupBy(ul => ul[IdNo])
                .Where(group => group.Count() == 1)
                .SelectMany(group => group.ToList());

            return networkNodes.Where(node => errorUsers.Any(user => string.Equals(node[IdAbn], user))).Select(node => node[IdNo]);
        }

        /// <summary>
        /// Получить абонентов, принадлежащих объединению.
        /// </summary>
        /// <param name="groupedUsers">Абоненты сгруппированные по объединениям.</param>
        /// <param name="divisions">Список объединений.</param>
        /// <returns>Список абонентов.</returns>
        private IEnumerable<string> GetUsersOfDivisions(
            IEnumerable<IGrouping<string, Dictionary<string, string>>> groupedUsers,
            IEnumerable<string> divisions)
        {
            // Divisions are matched by exact, case-sensitive key. A division absent from the
            // grouping contributes no users.
            IEnumerable<Dictionary<string, string>> users =
                groupedUsers
                .Where(record => divisions.Any(division => string.Equals(division, record.Key)))
                .SelectMany(record => record.ToList());

            return users.Select(item => item[IdAbn]).Distinct().ToList();
        }

        /// <summary>
        /// Получить всех абонентов зарегистрированных на сетевом номере с ошибкой.
        /// </summary>
        /// <param name="errorNetworkNodes">Сетевые номера с ошибкой.</param>
        /// <param name="userList">Список пользователей.</param>
        /// <returns>Список абонентов.</returns>
        private IEnumerable<string> GetUsersRegistredOnOneNetworkNode(
            IEnumerable<string> errorNetworkNodes,
            IEnumerable<Dictionary<string, string>> userList)
        {
            // Only an Id_Abn with exactly one record counts. ToList fixes the filtered set before
            // the node match below.
            IEnumerable<Dictionary<string, string>> users =
                userList.GroupBy(ul => ul[IdAbn])
                .Where(group => group.Count() == 1)
                .SelectMany(group => group.ToList()).ToList();

            // The result is lazy and is enumerated each time the caller walks it.
            return users.Where(user => errorNetworkNodes.Any(node => string.Equals(user[IdNo], node))).Select(user => user[IdAbn]);
        }

        /// <summary>
        /// Сформировать список ошибочных объединений.
        /// </summary>
        /// <param name="result">Результат.</param>
        /// <param name="invalidDivisions">Список объединений с ошибкой.</param>
        /// <param name="userName">Список названий объединений.</param>
        private void MakeInconsistentDivisionInfo(List<ImportErrorDescription> result, IEnumerable<string> invalidDivisions, List<Dictionary<string, string>> userName)
        {
            // Several passes may add the same id, so each id is reported once. When no name row
            // exists, the entry carries only the identifier, with no Name key.
            foreach (string invalidDivision in invalidDivisions.Distinct())
            {
                string divisionName =
                    userName.Where(un => string.Equals(un[IdUg], invalidDivision)).Select(an => an["Name_UG"]).FirstOrDefault();
                var dict = new Dictionary<string, string> { { "CollectiveTypeIdentifier", invalidDivision } };
                if (divisionName != null)
                {
                    dict.Add("Name", divisionName);
                }

                result.Add(new ImportErrorDescription(ImportErrorType.InconsistentDivisionInfo, DomainModel.Division) { ObjectData = dict });
            }
        }

        /// <summary>
        /// Сформировать список ошибочных сетевых номеров.
        /// </summary>
        /// <param name="result">Результат.</param>
        /// <param name="invalidNetworkNodes">Список ошибочных сетевых номеров.</param>
        /// <param name="networkNodes">Распарсенный файл.</param>
        private void MakeInconsistentNodeInfo(List<ImportErrorDescription> result, IEnumerable<string> invalidNetworkNodes, IEnumerable<Dictionary<string, string>> networkNodes)
        {
            // Nodes are named from the node list by Ident_2. Rows of Type "G" were filtered out
            // earlier, so they never supply a name.
            foreach (string invalidNetworkNode in invalidNetworkNodes.Distinct())
            {
                string nodeName =
                    networkNodes.Where(nn => string.Equals(nn[Ident2], invalidNetworkNode)).Select(an => an["Name"]).FirstOrDefault();
                var dict = new Dictionary<string, string> { { "InnerNetworkIdentifier", invalidNetworkNode } };
                if (nodeName != null)
                {
                    dict.Add("Name", nodeName);
                }

                result.Add(new ImportErrorDescription(ImportErrorType.InconsistentNodeInfo, DomainModel.NetworkNode) { ObjectData = dict });
            }
        }

        /// <summary>
        /// Сформировать список ошибочных абонентов.
        /// </summary>
        /// <param name="result">Результат.</param>
        /// <param name="invalidUsers">Список ошибочных абонентов.</param>
        /// <param name="aboname">Распарсенный файл.</param>
        private void MakeInconsistentUserInfo(List<ImportErrorDescription> result, IEnumerable<string> invalidUsers, IEnumerable<Dictionary<string, string>> aboname)
        {
            // The user id goes under "InnerNetworkIdentifier", the same key used for nodes. The
            // name is the first matching Name_Abn, if any.
            foreach (string invalidUser in invalidUsers.Distinct())
            {
                string userName =
                    aboname.Where(an => string.Equals(an[IdAbn], invalidUser)).Select(an => an["Name_Abn"]).FirstOrDefault();               
                var dict = new Dictionary<string, string> { { "InnerNetworkIdentifier", invalidUser } };
                if (userName != null)
                {
                    dict.Add("Name", userName);
                }

                result.Add(new ImportErrorDescription(ImportErrorType.InconsistentUserInfo, DomainModel.User) { ObjectData = dict });
            }
        }

        /// <summary>
        /// Удалить ошибки сетевого номера сервера NCC или шлюза.
        /// </summary>
        /// <param name="innerNetworkId">Внутренний идентификатор сеи сервера NCC или шлюза.</param>
        /// <param name="userList">Список пользователей.</param>
        /// <param name="invalidNetworkNodes">Список сетевых номеров содержащих ошибки.</param>
        /// <param name="invalidUsers">Список пользователей содержащих ошибки.</param>
        private void RemoveInvalidData(string innerNetworkId, IEnumerable<Dictionary<string, string>> userList, ICollection<string> invalidNetworkNodes, ICollection<string> invalidUsers)
        {
            // Only the node's own entry is removed here. Users are removed only when their Id_Abn
            // has a single record whose Id_NO equals this id.
            while (invalidNetworkNodes.Remove(innerNetworkId))
            {
            }
            IEnumerable<string> users = GetUsersRegistredOnOneNetworkNode(new[] { innerNetworkId }, userList);
            if (users != null)
            {
                foreach (string user in users)
                {
                    while (invalidUsers.Remove(user))
                    {
                    }
                }
            }
        }
    }
}
