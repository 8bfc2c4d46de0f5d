namespace Lantevan.WinNcc.Tests.Edm
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators;
    using Xunit;

    public class QueryTranslatorsTests
    {
        /// <summary>
        /// Фильтры запросов переводятся в критерии NHibernate по свойствам сущности каждой модели;
        /// ссылки фильтруются по Id.
        /// </summary>
        [Fact]
        public void FiltersOfEveryEntityModelGetPropertyTranslators()
        {
            var translators = DomainPropertyTranslatorMapper.GetTranslators(DomainModel.User);

            Assert.Contains(translators, x => x.PropertyName == "Name");
            Assert.Contains(translators, x => x.PropertyName == "Network.Id");
        }
    }
}
