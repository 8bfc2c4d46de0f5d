using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Edm.Extensions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Репозиторий объектов, описывающих границы подразделения.
    /// </summary>
    public class DivisionRepository : Repository<Division>
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DivisionRepository"/>.
        /// </summary>
        /// <param name="unitOfWork">Рабочий блок, в рамках которого будет осуществляться работа с получаемыми данными.</param>
        public DivisionRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Возвращает список регистраций пользователей в подразделениях.
        /// </summary>
        /// <returns>Последовательность объектов типа <see cref="UserDivisionRegistration"/></returns>
        public IEnumerable<UserDivisionRegistration> GetAllUserDivisionRegistrations()
        {
            // The result is returned as IQueryable-backed, so filters applied by callers can be
            // translated into the query.
            return UnitOfWork.Query<UserDivisionRegistration>();
        }

        /// <summary>
        /// Возвращает подразделение по названию подразделения и идентификатору сети.
        /// </summary>
        /// <param name="divisionName">Имя подразделения</param>
        /// <param name="networkIdentifier">Идентификатор сети, в которой оно уже зарегистрировано.</param>
        /// <returns>Объект, описывающий границы подразделения.</returns>
        public Division GetDivisionByName(string divisionName, int networkIdentifier)
        {
            // The name match is exact on the .NET side; case sensitivity depends on the database
            // collation. When more than one row matches, the first is returned.
            return Query().FirstOrDefault(x =>
                x.Network.Id == networkIdentifier &&
                x.Name == divisionName);
        }

        /// <summary>
        /// Возвращает регистрацию для пользователя с идентификатором userIdentifier на подразделение с идентификатором divisionIdentifier.
        /// </summary>
        /// <param name="divisionIdentifier">Идентификатор подразделения.</param>
        /// <param name="userIdentifier">Идентификатор пользователя.</param>
        /// <returns>Объект типа <see cref="UserDivisionRegistration"/>, или, при отсутствии регистрации, <c>null</c>.</returns>
        public UserDivisionRegistration GetUserDivisionRegistration(int divisionIdentifier, int userIdentifier)
        {
            var userDivisionRegistrations = GetAllUserDivisionRegistrations();
            // The filter runs on the sequence returned by the unit of work, so it is translated
            // into the query only if that sequence is queryable.
            return userDivisionRegistrations
                .FirstOrDefault(x => x.Division.Id == divisionIdentifier && x.User.Id == userIdentifier);
        }

        /// <summary>
        /// Получает список регистраций пользователя.
        /// </summary>
        /// <param name="userIdentifier">Идентификатор пользователя.</param>
        /// <returns>Последовательность записей <see cref="UserDivisionRegistration"/>.</returns>
        public IEnumerable<UserDivisionRegistration> GetUserDivisionRegistrationsByUserId(int userIdentifier)
        {
            var divisionRegistrations = GetAllUserDivisionRegistrations();
            // Execution is deferred; nothing runs until the result is enumerated.
            return divisionRegistrations.Where(x => x.User.Id == userIdentifier);
        }

        /// <summary>
        /// Возвращает список связей, имеющих в качестве объекта назначения заданного пользователя,
        /// и принадлежащих подразделениям доверяемой сети.
        /// </summary>
        /// <param name="userId">Целое число, содержащее идентификатор пользователя,
        /// для которого надо вернуть список связей.</param>
        /// <param name="trustedNetworkId">Целое число, содержащее идентификатор доверяемой сети,
        /// в которой находится пользователь с идентификатором userId.</param>
        /// <returns>Список связей, удовлетворяющих заданным условиям.</returns>
        public IList<Division> GetUserLinksWithDivisionsInTrustedNetwork(int userId, int trustedNetworkId)
        {
            // The stored procedure's rows must map onto Division entities.
            return this.UnitOfWork.CreateSqlQuery(@"exec [Ncc].[usp_GetUserLinksWithDivisionsInTrustedNetwork] @UserId = :UserId, @TrustedNetworkId= :TrustedNetworkId")
                              .SetParameter("UserId", userId)
                              .SetParameter("TrustedNetworkId", trustedNetworkId)
                              .List<Division>();
        }

        /// <summary>
        /// Возвращает список подразделений пользователя.
        /// </summary>
        /// <param name="userIdentifier">Идентификатор пользователя.</param>
        /// <returns>Последовательность записей <see cref="Division"/>.</returns>
        public IEnumerable<Division> SelectDivisionsFromUserDivisionRegistrations(int userIdentifier)
        {
            var divisionRegistrations = GetUserDivisionRegistrationsByUserId(userIdentifier);
            // A user registered in the same division more than once yields that division more than
            // once.
            return divisionRegistrations.Select(x => x.Division);
        }
    }
}
