namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Класс отвечает за маппинг сущности <see cref="WinsAddress"/>.
    /// </summary>
    public class WinsAddressMap : global::NHibernate.Mapping.ByCode.Conformist.SubclassMapping<WinsAddress>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public WinsAddressMap()
        {
            // This subclass is stored in the parent table and is told apart by the discriminator
            // value WINS, so changing the string orphans existing rows.
            this.DiscriminatorValue("WINS");
        }
    }
}
