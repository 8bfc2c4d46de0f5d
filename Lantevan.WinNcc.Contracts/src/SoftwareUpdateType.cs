using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Типы обновлений.
    /// </summary>
    [DataContract(Namespace = Terms.WinNccNamespace)]
    public enum SoftwareUpdateType
    {
        #region Netdriv

        /// <summary>
        /// Неопределено.
        /// </summary>
        [ResourceDescription("NotSet")]
        [EnumMember]
        None = 0,

        /// <summary>
        /// Обновление для ПАК "ViPNet Client с реверсным межсетевым экраном"
        /// </summary>
        [ResourceDescription("ClientWithReverseFW")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.IPLir, AppliedTaskNumber.BusinessMail }, false)]
        [SoftwareUpdateNameForSend("driv_fsa.lzh")]
        [EnumMember]
        ClientWithReverseFW = 1,

        /// <summary>
        /// Обновление для ПАК "ViPNet Client без реверсного межсетевого экрана"
        /// </summary>
        [ResourceDescription("ClientWithoutReverseFW")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.IPLir }, false)]
        [SoftwareUpdateNameForSend("driv_fsn.lzh")]
        [EnumMember]
        ClientWithoutReverseFW = 2,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator с реверсным межсетевым экраном"
        /// </summary>
        [ResourceDescription("CoordinatorWithReverseFW")]
        [SoftwareUpdateTypeGroup(SoftwareUpdateNetworkNodeType.Coordinator, false, AppliedTaskGroup.HW100, AppliedTaskGroup.HW1000)]
        [SoftwareUpdateNameForSend("driv_csa.lzh")]
        [EnumMember]
        CoordinatorWithReverseFW = 3,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator без реверсного межсетевого экрана"
        /// </summary>
        [ResourceDescription("CoordinatorWithoutReverseFW")]
        [SoftwareUpdateTypeGroup(SoftwareUpdateNetworkNodeType.Coordinator, false, AppliedTaskGroup.HW100, AppliedTaskGroup.HW1000)]
        [SoftwareUpdateNameForSend("driv_csn.lzh")]
        [EnumMember]
        CoordinatorWithoutReverseFW = 4,

        /// <summary>
        /// Крипто-сервис.
        /// </summary>
        [ResourceDescription("CryptoService")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Any, true, new[] { AppliedTaskNumber.CryptoService }, false)]
        [SoftwareUpdateNameForSend("clite_a.lzh")]
        [EnumMember]
        CryptoService = 5,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator под управлением ОС Linux"
        /// </summary>
        [ResourceDescription("CoordinatorLinux")]
        [SoftwareUpdateTypeGroup(SoftwareUpdateNetworkNodeType.Coordinator, false, AppliedTaskGroup.HW100, AppliedTaskGroup.HW1000)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinux = 6,

        /// <summary>
        /// Обновление для серии ПАК "ViPNet Coordinator HW1000"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHW1000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.HW1000, AppliedTaskNumber.HW1000C, AppliedTaskNumber.HW1000D, AppliedTaskNumber.CoordinatorHW1000VSG }, false)]
        [PlatformInFile("^hw1000$")]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        HW1000 = 8,

        /// <summary>
        /// Обновление для серии ПАК "ViPNet Coordinator HW100"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHW100")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.HW100A, AppliedTaskNumber.HW100B, AppliedTaskNumber.HW100C, AppliedTaskNumber.HW100CU,
            AppliedTaskNumber.HW100AU, AppliedTaskNumber.HW100CHB, AppliedTaskNumber.HW110, AppliedTaskNumber.CoordinatorHW100Advanced, AppliedTaskNumber.CoordinatorHW100D }, false)]
        [PlatformInFile("^hw100$")]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        HW100 = 9,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWvpnm"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHWVPNM")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.HWVPNM }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        HWVPNM = 10,

        /// <summary>
        /// Обновление для ПАК "ViPNet Client под управлением ОС iOS"
        /// </summary>
        [ResourceDescription("ClientIOS")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.ClientIOS }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        IOS = 11,

        /// <summary>
        /// Обновление для ПАК "ViPNet Client под управлением ОС Android"
        /// </summary>
        [ResourceDescription("ClientAndroid")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.ClientIOS }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        Android = 12,

        /// <summary>
        /// Обновление для ПО "ViPNet Terminal. Подготовка к работе"
        /// </summary>
        [ResourceDescription("ViPNetTerminalPrepare")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.VipNetTerminal }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        ViPNetTerminalPrepare = 13,
        #endregion
        /// <summary>
        /// Обновление для ПО "ViPNet Terminal"
        /// </summary>
        [ResourceDescription("ViPNetTerminal")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.VipNetTerminal }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        ViPNetTerminal = 14,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWC10"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHW10")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorHW10 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHW10 = 15,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HW2000"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHW2000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.HW2000, AppliedTaskNumber.CoordinatorHW2000VSG }, false)]
        [PlatformInFile("^hw2000$")]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHW2000 = 16,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWVA"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHWVA")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorHWVA }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHWVA = 17,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWMCM"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHWMCM")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorHWMCM }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHWMCM = 18,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator VSG"
        /// </summary>
        [ResourceDescription("CoordinatorVSG")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.ViPNetSecurityGateway }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorVSG = 19,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator VSG ARM"
        /// </summary>
        [ResourceDescription("CoordinatorVSGARM")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.ViPNetSecurityGateway }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorVSGARM = 20,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWKB100"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHWKB100")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorKB100 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHWKB100 = 21,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWKB1000"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHWKB1000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorKB1000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHWKB1000 = 22,
        
        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator КБ 2000"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHWK2000")]
        [SoftwareUpdateTypeBase(SoftwareUpdateNetworkNodeType.Coordinator, true)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorLinuxHWKB2000 = 23,
        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator VA"
        /// </summary>
        [ResourceDescription("CoordinatorVa")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true,
            new[]
            {
                AppliedTaskNumber.CoordinatorVA100,
                AppliedTaskNumber.CoordinatorVA500,
                AppliedTaskNumber.CoordinatorVA1000,
                AppliedTaskNumber.CoordinatorVA2000
            },
            false)]
        [PlatformInFile("^va$")]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorVA = 24,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HW50"
        /// </summary>
        [ResourceDescription("CoordinatorLinuxHW50")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true,
            new[]
            {
                AppliedTaskNumber.CoordinatorHW50A,
                AppliedTaskNumber.CoordinatorHW50B,
                AppliedTaskNumber.CoordinatorHW100Disk1VSG,
                AppliedTaskNumber.HW50AU
            },
            false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        HW50 = 25,

        /// <summary>
        /// ViPNet Business Mail
        /// </summary>
        [ResourceDescription("BusinessMailSoftwareUpdateType")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.BusinessMail }, false)]
        [SoftwareUpdateNameForSend("mail.lzh")]
        [EnumMember]
        BusinessMail = 26,

        /// <summary>
        /// "ViPNet Coordinator HW5000"
        /// </summary>
        [ResourceDescription("CoordinatorHW5000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.HW5000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorHW5000 = 27,

        /// <summary>
        /// "ViPNet Coordinator IG1.0"
        /// </summary>
        [ResourceDescription("CoordinatorIG10")]
        [PlatformInFile("^IG10$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true,
            new[]
            {
                AppliedTaskNumber.IG10,
                AppliedTaskNumber.IG10A0,
                AppliedTaskNumber.IG10B0,
                AppliedTaskNumber.IG10A1,
                AppliedTaskNumber.IG10B1
            },
            false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorIG10 = 28,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator КБ 2000"
        /// </summary>
        [ResourceDescription("CoordinatorKB2000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorKB2000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorKB2000 = 29,

        /// <summary>
        /// Обновление для ViPNet Статус.Наблюдатель SHW1000
        /// </summary>
        [ResourceDescription("StatewatcherSHW1000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.StateWatcherHW1000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        StatewatcherSHW1000 = 30,

        /// <summary>
        /// Обновление для ViPNet Статус.Наблюдатель SHW2000
        /// </summary>
        [ResourceDescription("StatewatcherSHW2000")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.StateWatcherHW2000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        StatewatcherSHW2000 = 31,

        /// <summary>
        /// ViPNet Статус.Наблюдатель VA
        /// </summary>
        [ResourceDescription("StatewatcherVA")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.StateWatcherVA }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        StatewatcherVA = 32,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator HWRPi"
        /// </summary>
        [ResourceDescription("HWRPi")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.HWRPi }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorHWRPi = 33,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 100"
        /// </summary>
        [ResourceDescription("xF100")]
        [PlatformInFile("^XF100$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF100 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF100 = 34,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 1000"
        /// </summary>
        [ResourceDescription("xF1000")]
        [PlatformInFile("^XF1000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF1000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF1000 = 35,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 2000"
        /// </summary>
        [ResourceDescription("xF2000")]
        [PlatformInFile("^XF2000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF2000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF2000 = 36,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 5000"
        /// </summary>
        [ResourceDescription("xF5000")]
        [PlatformInFile("^XF5000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF5000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF5000 = 37,

        #region DPI

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 100 DPI"
        /// </summary>
        [ResourceDescription("xF100DPI")]
        [PlatformInFile("^XF100$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF100 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF100DPI = 38,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 1000 DPI"
        /// </summary>
        [ResourceDescription("xF1000DPI")]
        [PlatformInFile("^XF1000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF1000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF1000DPI = 39,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 2000 DPI"
        /// </summary>
        [ResourceDescription("xF2000DPI")]
        [PlatformInFile("^XF2000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF2000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF2000DPI = 40,

        /// <summary>
        /// Обновление для ПАК "ViPNet xFirewall 5000 DPI"
        /// </summary>
        [ResourceDescription("xF5000DPI")]
        [PlatformInFile("^XF5000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xF5000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xF5000DPI = 41,

        #endregion

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator IG100"
        /// </summary>
        [ResourceDescription("CoordinatorIG100")]
        [PlatformInFile("^IG100$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, 
            new[]
            {
                AppliedTaskNumber.IG100A0,
                AppliedTaskNumber.IG100B0,
                AppliedTaskNumber.IG100A1,
                AppliedTaskNumber.IG100B1
            },
            false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorIG100 = 42,

        /// <summary>
        /// "ViPNet xFirewall VA"
        /// </summary>
        [ResourceDescription("xFVA")]
        [PlatformInFile("^XFVA$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xFVA }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xFVA = 43,

        /// <summary>
        /// "ViPNet xFirewall VA DPI"
        /// </summary>
        [ResourceDescription("xFVADPI")]
        [PlatformInFile("^XFVA$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Endpoint, true, new[] { AppliedTaskNumber.xFVA }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [HasDpi]
        [EnumMember]
        xFVADPI = 44,

        /// <summary>
        /// "ViPNet Client для Linux"
        /// </summary>
        [ResourceDescription("ClientForLinux")]
        [PlatformInFile("^client-linux$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.ClientForLinux }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        ClientForLinux = 45,

        /// <summary>
        /// Обновление для ПАК "ViPNet Connect для Android"
        /// </summary>
        [ResourceDescription("ConnectForAndroid")]
        [PlatformInFile("^connect_android$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.ClientIOS, AppliedTaskNumber.Communicator }, true)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        ConnectForAndroid = 46,

        /// <summary>
        /// Обновление для ПАК "ViPNet Connect для Windows"
        /// </summary>
        [ResourceDescription("ConnectForWindows")]
        [PlatformInFile("^connect_windows$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Workstation, true, new[] { AppliedTaskNumber.IPLir, AppliedTaskNumber.Communicator }, true)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        ConnectForWindows = 47,

        /// <summary>
        /// Обновление для ПАК "ViPNet Coordinator KB5000"
        /// </summary>
        [ResourceDescription("CoordinatorKB5000")]
        [PlatformInFile("^KB5000$")]
        [SoftwareUpdateTypeTask(SoftwareUpdateNetworkNodeType.Coordinator, true, new[] { AppliedTaskNumber.CoordinatorKB5000 }, false)]
        [SoftwareUpdateNameForSend("driv.lzh")]
        [EnumMember]
        CoordinatorKB5000 = 48,
    }
}
