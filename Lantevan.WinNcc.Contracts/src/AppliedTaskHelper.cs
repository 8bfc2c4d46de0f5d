/*
 * Builds three lookup tables keyed by AppliedTaskNumber once, in the static constructor, and
 * answers queries against them. Names and descriptions come from reflecting over the enum's
 * members for ResourceNameAndDescriptionAttribute, while role parameters and permission levels are
 * filled from fixed literal lists. The tables are only written from the constructor and its two
 * initializer methods, so every public method is a plain read. GetNameByCode, GetDescriptionByCode
 * and GetRoleParameters index directly and throw for a code with no entry; RoleParametersExists
 * guards GetRoleParameters, and GetRolePermissionInfo returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Static class with no instance state; the first access to any member runs the static
    /// constructor, which does the whole reflection pass and both initializer methods before the
    /// call proceeds.
    /// </summary>
    public static class AppliedTaskHelper
    {
        /// <summary>
        /// Display tags for every permission table below: each PermissionLevel takes one of these
        /// four strings first, always paired with the characters '0' (Min), '1' (Mid), '2' (Max)
        /// and '3' (Special). Being const, they are usable inside the static constructor regardless
        /// of field initialization order.
        /// </summary>
        private const string MaxLevelTag = "Максимальный";
        private const string MidLevelTag = "Средний";
        private const string MinLevelTag = "Минимальный";
        private const string SpecialLevelTag = "Специальный";
        /// <summary>
        /// Коллекция с описанием узловых задач
        /// </summary>
        private static readonly Dictionary<AppliedTaskNumber, ResourceNameAndDescriptionAttribute> appliedTaskNames;

        /// <summary>
        /// Коллекция с описанием прав доступа для роли
        /// </summary>
        private static readonly Dictionary<AppliedTaskNumber, RoleParameters> roleParameters;

        /// <summary>
        /// Коллекция с описанием прав для ролей
        /// </summary>
        private static readonly Dictionary<AppliedTaskNumber, RolePermissionInfo> rolePermissions;

        /// <summary>
        /// Инициализирует все необходимые данные
        /// </summary>
        static AppliedTaskHelper()
        {
            // The three tables are independent of one another, so the only ordering rule in this
            // constructor is that each dictionary is created before anything calls Add on it.
            appliedTaskNames = new Dictionary<AppliedTaskNumber, ResourceNameAndDescriptionAttribute>();
            // Keeps only enum fields carrying ResourceNameAndDescriptionAttribute; Enum.Parse
            // turns each field name back into its enum value, and Single takes the one attribute
            // instance, throwing if a member carries more than one. The query is lazy and runs
            // only when the loop below enumerates it.
            var appliedTaskInfos =
                typeof(AppliedTaskNumber).GetFields().Where(x => x.IsDefined(typeof(ResourceNameAndDescriptionAttribute), false)).Select(x =>
                    new
                        {
                            appliedTaskNumber = (AppliedTaskNumber) Enum.Parse(typeof (AppliedTaskNumber), x.Name),
                            attribute =
                                x.GetCustomAttributes(typeof (ResourceNameAndDescriptionAttribute), false).OfType
                                    <ResourceNameAndDescriptionAttribute>().Single()
                        });
            foreach (var appliedTaskInfo in appliedTaskInfos)
            {
                // Dictionary.Add throws on a repeated key, so two enum names sharing one numeric
                // value, both with the attribute, would make the static constructor fail with
                // TypeInitializationException and leave the whole class unusable.
                appliedTaskNames.Add(appliedTaskInfo.appliedTaskNumber,appliedTaskInfo.attribute);
            }

            // InitializeRoleParameters adds straight into this field, so it must be assigned
            // first; reversing these two lines would throw NullReferenceException inside the
            // static constructor.
            roleParameters = new Dictionary<AppliedTaskNumber, RoleParameters>();
            InitializeRoleParameters();
            
            // This table covers only a handful of codes, so GetRolePermissionInfo checks for the
            // key and returns null rather than indexing like GetRoleParameters does.
            rolePermissions = new Dictionary<AppliedTaskNumber, RolePermissionInfo>();
            InitializeRolePermissions();
        }
        
        /// <summary>
        /// Получает описание прикладной задачи по её коду.
        /// </summary>
        public static string GetDescriptionByCode(AppliedTaskNumber code)
        {
            // A code whose enum member lacks ResourceNameAndDescriptionAttribute was never added,
            // so this indexer throws KeyNotFoundException rather than returning null.
            return appliedTaskNames[code].Description;
        }

        /// <summary>
        /// Получает название прикладной задачи по её коду.
        /// </summary>
        public static string GetNameByCode(AppliedTaskNumber code)
        {
            // Same lookup as GetDescriptionByCode, reading the attribute's Name, with the same
            // missing-key exception.
            return appliedTaskNames[code].Name;
        }

        /// <summary>
        /// Проверяет, есть ли права доступа для роли.
        /// </summary>
        public static bool RoleParametersExists(AppliedTaskNumber code)
        {
            // True only for codes added in InitializeRoleParameters; callers holding an arbitrary
            // code should test here before calling GetRoleParameters.
            return roleParameters.ContainsKey(code);
        }

        /// <summary>
        /// Получает права доступа для роли.
        /// </summary>
        public static RoleParameters GetRoleParameters(AppliedTaskNumber code)
        {
            // Throws KeyNotFoundException for any code not listed in InitializeRoleParameters.
            return roleParameters[code];
        }

        /// <summary>
        /// Получает права доступа для роли.
        /// </summary>
        public static RolePermissionInfo GetRolePermissionInfo(AppliedTaskNumber code)
        {
            // Only five codes have entries (BusinessMail, IPLir, IPAddrServer, CryptoService,
            // ClientIOS), so null is the normal result for every other code and callers must
            // handle it.
            return rolePermissions.ContainsKey(code) ? rolePermissions[code] : null;
        }

        
        /// <summary>
        /// Заполняет информацию о ролях
        /// </summary>
        private static void InitializeRoleParameters()
        {
            // One entry per code, with the constructor arguments stored as given and not
            // interpreted in this class. Every entry before CoordinatorHW10VSG uses the
            // two-argument constructor. A repeated code anywhere in this list would make Add throw
            // and break the static constructor.
            roleParameters.Add(AppliedTaskNumber.BusinessMail, new RoleParameters(3, 22));
            // The second constructor argument is nullable; many codes, this one included, pass
            // null instead of a number.
            roleParameters.Add(AppliedTaskNumber.Manager, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.Ncc, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.Dispatcher, new RoleParameters(3, 24));
            roleParameters.Add(AppliedTaskNumber.PolicyManager, new RoleParameters(3, 83));
            roleParameters.Add(AppliedTaskNumber.Mftp, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.WinMail, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.IPLir, new RoleParameters(3, 33));
            // One of three entries whose first argument is 2, with VipNetTerminal and ClientIOS;
            // across the list the first argument is always 1, 2, 3 or 4.
            roleParameters.Add(AppliedTaskNumber.IPAddrServer, new RoleParameters(2, 34));
            roleParameters.Add(AppliedTaskNumber.ExchangeAssymmetricKey, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.FileExchange, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.RC, new RoleParameters(3, 28));
            roleParameters.Add(AppliedTaskNumber.SafeDisk, new RoleParameters(3, 29));
            roleParameters.Add(AppliedTaskNumber.UsedInServiceGoal, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.CryptoService, new RoleParameters(3, 11));
            roleParameters.Add(AppliedTaskNumber.CrlDelivery, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.ViPNetFailover, new RoleParameters(4, 58));
            roleParameters.Add(AppliedTaskNumber.Solaris, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.ClusterSolaris, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.VipNetSdk, new RoleParameters(3, 62));
            roleParameters.Add(AppliedTaskNumber.WebGate, new RoleParameters(3, 71));
            roleParameters.Add(AppliedTaskNumber.CoordinatorKB1000, new RoleParameters(1, 75));
            roleParameters.Add(AppliedTaskNumber.TerminalNavigator, new RoleParameters(3, 65));
            roleParameters.Add(AppliedTaskNumber.TerminalSpectrum, new RoleParameters(3, 66));
            roleParameters.Add(AppliedTaskNumber.TerminalArealService, new RoleParameters(3, 67));
            roleParameters.Add(AppliedTaskNumber.DeviceMagistral, new RoleParameters(3, 68));
            roleParameters.Add(AppliedTaskNumber.VipNetCluster, new RoleParameters(4, 69));
            roleParameters.Add(AppliedTaskNumber.DeviceNavigator, new RoleParameters(3, 73));
            roleParameters.Add(AppliedTaskNumber.DeviceSpectrum, new RoleParameters(3, 74));
            roleParameters.Add(AppliedTaskNumber.PolicyManagerDomainMember, new RoleParameters(3, null));
            roleParameters.Add(AppliedTaskNumber.APMMonnitoring, new RoleParameters(3, 76));
            roleParameters.Add(AppliedTaskNumber.DeviceVideotone, new RoleParameters(3, 77));
            roleParameters.Add(AppliedTaskNumber.PublisherService, new RoleParameters(3, 78));
            roleParameters.Add(AppliedTaskNumber.UfsInterface, new RoleParameters(3, 79));
            roleParameters.Add(AppliedTaskNumber.ServerSga, new RoleParameters(3, 81));
            roleParameters.Add(AppliedTaskNumber.ClientSga, new RoleParameters(3, 82));
            roleParameters.Add(AppliedTaskNumber.ServerTls, new RoleParameters(3, 86));
            roleParameters.Add(AppliedTaskNumber.IttsTsi, new RoleParameters(3, 85));
            roleParameters.Add(AppliedTaskNumber.OrderPaymentSystemIntegration, new RoleParameters(3, 87));
            roleParameters.Add(AppliedTaskNumber.DeviceTsi, new RoleParameters(3, 88));
            roleParameters.Add(AppliedTaskNumber.HW100A, new RoleParameters(1, 89));
            roleParameters.Add(AppliedTaskNumber.HW100B, new RoleParameters(1, 90));
            roleParameters.Add(AppliedTaskNumber.HW100C, new RoleParameters(1, 91));
            roleParameters.Add(AppliedTaskNumber.CryptoFile, new RoleParameters(3, 92));
            roleParameters.Add(AppliedTaskNumber.HW1000, new RoleParameters(1, 93));
            roleParameters.Add(AppliedTaskNumber.HW2000, new RoleParameters(1, 94));
            roleParameters.Add(AppliedTaskNumber.EToken, new RoleParameters(3, 95));
            roleParameters.Add(AppliedTaskNumber.StateWatcher, new RoleParameters(3, 96));
            roleParameters.Add(AppliedTaskNumber.CryptoServiceLinux, new RoleParameters(3, 26));
            roleParameters.Add(AppliedTaskNumber.VipNetTerminal, new RoleParameters(2, 27));
            roleParameters.Add(AppliedTaskNumber.HWVPNM, new RoleParameters(1, 16));
            roleParameters.Add(AppliedTaskNumber.HW100CU, new RoleParameters(1, 15));
            roleParameters.Add(AppliedTaskNumber.HW100AU, new RoleParameters(1, 17));
            roleParameters.Add(AppliedTaskNumber.MonitoringAgent, new RoleParameters(3, 18));
            roleParameters.Add(AppliedTaskNumber.ClientIOS, new RoleParameters(2, 31));
            roleParameters.Add(AppliedTaskNumber.HW100CHB, new RoleParameters(1, 99));
            roleParameters.Add(AppliedTaskNumber.HW110, new RoleParameters(1, 36));
            roleParameters.Add(AppliedTaskNumber.JaltarioMonitoringService, new RoleParameters(1, 61));
            roleParameters.Add(AppliedTaskNumber.ViPNetSecurityGateway, new RoleParameters(1, 42));
            roleParameters.Add(AppliedTaskNumber.CoordinatorKB100, new RoleParameters(1, 59));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHWVA, new RoleParameters(1, 60));
            roleParameters.Add(AppliedTaskNumber.ServerTSP_OCSP, new RoleParameters(1, 55));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW10, new RoleParameters(1, 56));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHWMCM, new RoleParameters(1, 57));
            roleParameters.Add(AppliedTaskNumber.Communication, new RoleParameters(4, null));
            roleParameters.Add(AppliedTaskNumber.ServerDNS, new RoleParameters(1, null));
            roleParameters.Add(AppliedTaskNumber.ServerWINS, new RoleParameters(1, null));
            // The three-argument constructor starts here. In every three-argument call in this
            // list the second argument is null, and the third arguments together use each value
            // from 200 to 243 exactly once, not in listing order.
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW10VSG, new RoleParameters(1, null, 200));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW100Disk1VSG, new RoleParameters(1, null, 201));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW100Advanced, new RoleParameters(1, null, 202));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW1000VSG, new RoleParameters(1, null, 203));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW2000VSG, new RoleParameters(1, null, 204));
            roleParameters.Add(AppliedTaskNumber.CoordinatorVA100, new RoleParameters(1, null, 205));
            roleParameters.Add(AppliedTaskNumber.CoordinatorVA1000, new RoleParameters(1, null, 206));
            roleParameters.Add(AppliedTaskNumber.CoordinatorVA2000, new RoleParameters(1, null, 207));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW100D, new RoleParameters(1, null, 211));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW50A, new RoleParameters(1, null, 212));
            roleParameters.Add(AppliedTaskNumber.CoordinatorHW50B, new RoleParameters(1, null, 213));
            // The first argument varies independently of the constructor form: this three-argument
            // entry uses 3, where most neighbouring ones use 1 or 4.
            roleParameters.Add(AppliedTaskNumber.Communicator, new RoleParameters(3, null, 214));
            roleParameters.Add(AppliedTaskNumber.ViPNetFailover100, new RoleParameters(4, null, 208));
            roleParameters.Add(AppliedTaskNumber.ViPNetFailover1000, new RoleParameters(4, null, 209));
            roleParameters.Add(AppliedTaskNumber.ViPNetFailover2000, new RoleParameters(4, null, 210));
            roleParameters.Add(AppliedTaskNumber.CoordinatorVA500, new RoleParameters(3, null, 215));
            roleParameters.Add(AppliedTaskNumber.ViPNetFailover500, new RoleParameters(4, null, 216));
            roleParameters.Add(AppliedTaskNumber.HW1000C, new RoleParameters(4, null, 217));
            roleParameters.Add(AppliedTaskNumber.HW1000D, new RoleParameters(4, null, 218));
            roleParameters.Add(AppliedTaskNumber.HW5000, new RoleParameters(4, null, 219));
            roleParameters.Add(AppliedTaskNumber.IG10, new RoleParameters(4, null, 220));
            // Both IPSec codes keep the two-argument form with null; AppliedTaskNumberExtension
            // counts licenses for these two codes on a separate path.
            roleParameters.Add(AppliedTaskNumber.IPSecGatewayConnection, new RoleParameters(4, null));
            roleParameters.Add(AppliedTaskNumber.IPSecClientToSite, new RoleParameters(4, null));
            // A two-argument entry with a non-null second value, placed among three-argument ones;
            // position in this list has no effect because the dictionary is keyed only by code.
            roleParameters.Add(AppliedTaskNumber.TtrSpectrum, new RoleParameters(4, 32));
            roleParameters.Add(AppliedTaskNumber.CoordinatorKB2000, new RoleParameters(1, null, 224));
            roleParameters.Add(AppliedTaskNumber.StateWatcherHW1000, new RoleParameters(3, null, 221));
            roleParameters.Add(AppliedTaskNumber.StateWatcherHW2000, new RoleParameters(3, null, 222));
            roleParameters.Add(AppliedTaskNumber.StateWatcherVA, new RoleParameters(3, null, 223));
            roleParameters.Add(AppliedTaskNumber.HW50AU, new RoleParameters(1, null, 225));
            roleParameters.Add(AppliedTaskNumber.HWRPi, new RoleParameters(1, null, 226));
            roleParameters.Add(AppliedTaskNumber.xF100, new RoleParameters(1, null, 227));
            roleParameters.Add(AppliedTaskNumber.xF1000, new RoleParameters(1, null, 228));
            roleParameters.Add(AppliedTaskNumber.xF2000, new RoleParameters(1, null, 229));
            roleParameters.Add(AppliedTaskNumber.xF5000, new RoleParameters(1, null, 230));
            roleParameters.Add(AppliedTaskNumber.ConServer, new RoleParameters(4, null, 231));
            roleParameters.Add(AppliedTaskNumber.CPNs, new RoleParameters(4, null, 232));
            roleParameters.Add(AppliedTaskNumber.IG10A0, new RoleParameters(4, null, 233));
            roleParameters.Add(AppliedTaskNumber.IG10A1, new RoleParameters(4, null, 234));
            roleParameters.Add(AppliedTaskNumber.IG100A0, new RoleParameters(4, null, 235));
            roleParameters.Add(AppliedTaskNumber.IG100A1, new RoleParameters(4, null, 236));
            roleParameters.Add(AppliedTaskNumber.IG10B0, new RoleParameters(4, null, 237));
            roleParameters.Add(AppliedTaskNumber.IG10B1, new RoleParameters(4, null, 238));
            roleParameters.Add(AppliedTaskNumber.IG100B0, new RoleParameters(4, null, 239));
            roleParameters.Add(AppliedTaskNumber.IG100B1, new RoleParameters(4, null, 240));
            roleParameters.Add(AppliedTaskNumber.xFVA, new RoleParameters(1, null, 241));
            roleParameters.Add(AppliedTaskNumber.ClientForLinux, new RoleParameters(1, null, 242));
            // A newly added enum code gets no role parameters until a matching Add call is
            // appended here, and GetRoleParameters throws for it until then.
            roleParameters.Add(AppliedTaskNumber.CoordinatorKB5000, new RoleParameters(1, null, 243));
        }

        /// <summary>
        /// Заполняет информацию о правах для роли
        /// </summary>
        private static void InitializeRolePermissions()
        {
            // Levels are always listed Min, Mid, Max, then Special for four of the five codes.
            // Only the Special level passes true as the fourth argument together with a
            // SpecialSymbol array; the other levels pass false and null.
            rolePermissions.Add(AppliedTaskNumber.BusinessMail,  new RolePermissionInfo(new[] { new PermissionLevel(MinLevelTag, null, '0', false, null), new PermissionLevel(MidLevelTag, null, '1', false, null), new PermissionLevel(MaxLevelTag, null, '2', false, null), new PermissionLevel(SpecialLevelTag, null, '3', true, new[] { new SpecialSymbol("Только входящие", null, 'w'), new SpecialSymbol("Ограничения на формат вложенных файлов", null, 'v'), new SpecialSymbol("Настройки для МинФина", null, '5') }) }));
            // IPLir and IPAddrServer get identical six-symbol Special lists, each built as its own
            // array, so editing one table leaves the other unchanged.
            rolePermissions.Add(AppliedTaskNumber.IPLir, new RolePermissionInfo(new[] { new PermissionLevel(MinLevelTag, null, '0', false, null), new PermissionLevel(MidLevelTag, null, '1', false, null), new PermissionLevel(MaxLevelTag, null, '2', false, null), new PermissionLevel(SpecialLevelTag, null, '3', true, new[] { new SpecialSymbol("Первый(R)", null, 'R'), new SpecialSymbol("Второй(6)", null, '6'), new SpecialSymbol("Третий(3)", null, '3'), new SpecialSymbol("Четвертый(F)", null, 'F'), new SpecialSymbol("Пятый(7)", null, '7'), new SpecialSymbol("Шестой(H)", null, 'H') }) }));
            rolePermissions.Add(AppliedTaskNumber.IPAddrServer, new RolePermissionInfo(new[] { new PermissionLevel(MinLevelTag, null, '0', false, null), new PermissionLevel(MidLevelTag, null, '1', false, null), new PermissionLevel(MaxLevelTag, null, '2', false, null), new PermissionLevel(SpecialLevelTag, null, '3', true, new[] { new SpecialSymbol("Первый(R)", null, 'R'), new SpecialSymbol("Второй(6)", null, '6'), new SpecialSymbol("Третий(3)", null, '3'), new SpecialSymbol("Четвертый(F)", null, 'F'), new SpecialSymbol("Пятый(7)", null, '7'), new SpecialSymbol("Шестой(H)", null, 'H') }) }));
            // CryptoService's Special level uses only the first three of those symbols, R, 6 and
            // 3, in the same order.
            rolePermissions.Add(AppliedTaskNumber.CryptoService, new RolePermissionInfo(new[] { new PermissionLevel(MinLevelTag, null, '0', false, null), new PermissionLevel(MidLevelTag, null, '1', false, null), new PermissionLevel(MaxLevelTag, null, '2', false, null), new PermissionLevel(SpecialLevelTag, null, '3', true, new[] { new SpecialSymbol("Первый(R)", null, 'R'), new SpecialSymbol("Второй(6)", null, '6'), new SpecialSymbol("Третий(3)", null, '3') }) }));
            // ClientIOS has no Special level, so its table ends at Max with '2'.
            rolePermissions.Add(AppliedTaskNumber.ClientIOS, new RolePermissionInfo(new[] { new PermissionLevel(MinLevelTag, null, '0', false, null), new PermissionLevel(MidLevelTag, null, '1', false, null), new PermissionLevel(MaxLevelTag, null, '2', false, null) }));
        }
    }
}
