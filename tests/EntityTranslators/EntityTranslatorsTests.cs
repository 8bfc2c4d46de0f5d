namespace Lantevan.WinNcc.Tests.EntityTranslators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EntityTranslators;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Tests.Directories;
    using Unity;
    using Xunit;

    /// <summary>
    /// Трансляторы, найденные в контейнере по типу объекта (как их ищет сервер), переводят сущности в DTO и DTO в сущности.
    /// </summary>
    public class EntityTranslatorsTests
    {
        private readonly List<string> calls = new List<string>();

        private readonly NetworkGroup first;

        private readonly NetworkGroup second;

        /// <summary>
        /// This registers the tables EntityIdGenerator uses for the entity types built here. It
        /// runs once, before the first instance is created.
        /// </summary>
        static EntityTranslatorsTests()
        {
            EntityIdGenerator.Register<NetworkObject>("[Ncc].[NetworkObject]");
            EntityIdGenerator.Register<Network>("[Ncc].[Network]");
            EntityIdGenerator.Register<NetworkGroupsLink>("[Ncc].[NetworkGroup_NetworkGroup_Link]");
            EntityIdGenerator.Register<SystemUser>("[Aux].[SystemUser]");
        }

        /// <summary>
        /// Each test gets a new instance, so the groups are new and calls starts empty.
        /// </summary>
        public EntityTranslatorsTests()
        {
            var network = new Network();
            first = new NetworkGroup(network);
            second = new NetworkGroup(network);
        }

        [Fact]
        public void EntitiesBecomeDtosThroughTheTranslatorFoundForTheirType()
        {
            var container = Container();
            var user = new SystemUser("operator", Encoding.ASCII.GetBytes("secret")) { Description = "Дежурный" };
            var link = new NetworkGroupsLink(second, first);

            var userDto = (SystemUserDto)container.CreateTranslator2(DomainModel.SystemUser).ConvertEntityObjectToDto(user);
            var linkDto = (NetworkGroupsLinkDto)container.CreateTranslator2(typeof(NetworkGroupsLink)).ConvertEntityObjectToDto(link);

            Assert.Equal(new object[] { user.Id, "operator", "Дежурный", true }, new object[] { userDto.Id, userDto.Name, userDto.Description, userDto.ShouldChangePasswordAfterAuthorisation });
            Assert.Equal(new[] { link.Id, Math.Min(first.Id, second.Id), Math.Max(first.Id, second.Id) }, new[] { linkDto.Id, linkDto.FirstNetworkGroupId, linkDto.SecondNetworkGroupId });
            // A type with no registered translator gives null, but string is refused with
            // ArgumentException.
            Assert.Null(container.CreateTranslator2(typeof(ExportDto)));
            Assert.Throws<ArgumentException>(() => container.CreateTranslator2(typeof(string)));
        }

        [Fact]
        public void NewLinkIsBuiltFromItsDtoAndSaved()
        {
            var dto = new NetworkGroupsLinkDto { ActionType = ActionType.Add, FirstNetworkGroupId = second.Id, SecondNetworkGroupId = first.Id };

            var link = (NetworkGroupsLink)Container().CreateTranslator2(typeof(NetworkGroupsLinkDto)).ConvertDtoToEntityObject(dto);

            Assert.Equal(new[] { Math.Min(first.Id, second.Id), Math.Max(first.Id, second.Id) }, new[] { link.NetworkGroup1ID, link.NetworkGroup2ID });
            // The two lookups are the two group ids from the DTO, then the new link is added and
            // saved.
            Assert.Equal(new[] { "GetById", "GetById", "Add", "Save" }, calls);
        }

        [Theory]
        [InlineData(0, ActionType.Modify, typeof(ArgumentException))]
        [InlineData(7, ActionType.Add, typeof(WinNccException))]
        [InlineData(7, ActionType.Modify, typeof(UpdatingConflictException))]
        public void RefusesAWrongActionForTheIdAndAStaleChangeStamp(int id, ActionType action, Type error)
        {
            var stored = new NetworkGroupsLink(first, second);
            // The stored stamp is set to {1, 2} and the DTO carries {1, 3}, so a Modify of id 7
            // meets a stale stamp. Id 0 with Modify and id 7 with Add are refused for the id
            // itself.
            typeof(DomainObject).GetProperty("ChangeStamp").SetValue(stored, new byte[] { 1, 2 });
            var translator = Container(stored).CreateTranslator2(typeof(NetworkGroupsLinkDto));

            var dto = new NetworkGroupsLinkDto { Id = id, ActionType = action, ChangeStamp = new byte[] { 1, 3 } };

            Assert.IsType(error, Record.Exception(() => translator.ConvertDtoToEntityObject(dto)));
            // None of the refused conversions may reach Save.
            Assert.DoesNotContain("Save", calls);
            Assert.Throws<ArgumentException>(() => translator.ConvertDtoToEntityObject(new ExportDto { Id = 7 }));
        }

        private IUnityContainer Container(NetworkGroupsLink stored = null)
        {
            var container = new UnityContainer();
            // The fake records every call name. GetById returns the stored link when one is given,
            // otherwise the group whose Id equals the first argument.
            container.RegisterInstance(Fake.Of<IEntityRepository>((call, args) =>
            {
                calls.Add(call.MethodName);
                return call.MethodName != "GetById" ? null
                    : (object)stored ?? new[] { first, second }.First(group => group.Id == (int)args[0]);
            }));
            container.RegisterInstance(Fake.Of<ILicenseContainer>((call, args) => null));
            // The translator is registered under both type names, so it is found for the DTO as
            // well as for the entity.
            foreach (var name in new[] { "NetworkGroupsLinkDto", "NetworkGroupsLink" })
            {
                container.RegisterType(typeof(IBaseTranslator2), typeof(NetworkGroupsLinkTranslator), name);
            }

            container.RegisterType(typeof(IBaseTranslator2), typeof(SystemUserTranslator), "SystemUser");
            return container;
        }
    }
}
