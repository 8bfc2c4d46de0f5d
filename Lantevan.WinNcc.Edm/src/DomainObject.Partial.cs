namespace Lantevan.WinNcc.Edm
{
    public class DomainObject : EntityKeyObject
    {
        /// <summary>
        /// Поле для оптимистичных блокировок.
        /// </summary>
        public virtual byte[] ChangeStamp { get; protected internal set; }
    }
}
