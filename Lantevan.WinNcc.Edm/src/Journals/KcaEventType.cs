namespace Lantevan.WinNcc.Edm.Journals
{
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;


    /// <summary>
    /// Тип события KCA
    /// </summary>
    [DataContract]
    [EdmEnumType(NamespaceName = "ViPNetJournalsModel", Name = "KcaEventType")]
    public enum KcaEventType
    {
        /// <summary>
        /// Событие, возникающее при восстановлении базы данных
        /// </summary>
        [EnumMember]
        RestoreDB = 1
    }
}
