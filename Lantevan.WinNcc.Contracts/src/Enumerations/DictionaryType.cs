namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// тип справочника
    public enum DictionaryType
    {
        /// Неизвестный тип
        Unknown = 0,
        /// AdminPlatform.ApnEsm.ini
        Apn = 1,
        /// AdminPlatform.ApuEsm.ini
        Apu = 2,
        /// AdminPlatform.ApaEsm.ini
        Apa = 3,
        /// AdminPlatform.ApcEsm.ini
        Apc = 4,
        /// AdminPlatform.AplEsm.ini
        Apl = 5,
        /// AdminPlatform.ApsEsm.ini
        Aps = 6,
        /// AdminPlatform.EsmNodeMap.ini
        NodeMap = 7,
        /// AdminPlatform.EsmNodeXNW.ini
        NodeXnw = 8,
        /// AdminPlatform.EsmNodeTun.ini
        NodeTun = 9,
        /// AdminPlatform.ApnCrg.ini
        ApnCrg = 10,
        /// AdminPlatform.EsmExtNet.ini
        ExtNet = 11,
        /// AdminPlatform.EsmIplirAddr.ini
        IplirAddr = 12,
        /// AdminPlatform.EsmLantevanRe.ini
        LantevanRe = 13,
        /// AdminPlatform.EsmNMatrix.ini
        NMatrix = 14,
        /// AdminPlatform.EsmNodeName.ini
        NodeName = 15,
        /// AdminPlatform.ApiEsm.ini
        Api = 16,
        /// Config.xml
        ConfigXml = 17,
        /// AdminPlatform.EsmDns.ini
        Dns = 18,
        /// ETHNEIGHBOURS.DRAMETEC.XML
        drametecXml = 19,
        /// <summary>
        /// Обновление ПО и КЦ.
        /// </summary>
        Update = 20,
        /// <summary>
        /// Файлы, которые покрывает контрольная сумма APNxxxx.CRG.
        /// </summary>
        DoguTxt = 21,
        DoguprTxt = 22,
        InforaTxt = 23,
        AlnktxtTxt = 24,
        SetobjTxt = 25
    }
}
