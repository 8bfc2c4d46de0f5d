/*
 * Translates between DivisionDto and Division in both directions. New divisions come from the
 * injected factory, which is given the DTO's name, description and the network found by NetworkId,
 * and they are added to the repository. On update, only the base fields and Description are
 * copied. The translator disposes the factory when it is itself disposed.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    #region

    using System;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;

    #endregion

    /// <summary>Транслятор для структурного подразделения</summary>
    [Translator(typeof(DivisionDto), typeof(Division))]
    public class DivisionTranslator : LinkableNetworkObjectTranslator<Division, DivisionDto>
    {
        /// <summary>
        /// Used only to build new divisions; its lifetime is tied to this translator through
        /// Dispose.
        /// </summary>
        private readonly DivisionFactory divisionFactory;

        /// <summary>Создает транслятор для типа <see cref="Division"/></summary>
        /// <param name="repository">Репозиторий</param>
        /// <param name="divisionFactory">Фабрика структурных подразделений</param>
        /// <param name="licenseContainer">Лицензионный контейнер</param>
        public DivisionTranslator(
            IEntityRepository repository,
            DivisionFactory divisionFactory,
            ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
            // Rejects a missing factory at construction rather than on the first create.
            if (divisionFactory == null)
            {
                throw new ArgumentNullException("divisionFactory");
            }

            this.divisionFactory = divisionFactory;
        }

        public override void Dispose()
        {
            // Base resources are released first, then the factory.
            base.Dispose();
            divisionFactory.Dispose();
        }

        protected override Division CreateNewEntity(DivisionDto dto)
        {
            // The network is resolved from dto.NetworkId, and the new division is added to the
            // repository before it is returned to the caller.
            var division = divisionFactory.Create(dto.Name, this.GetNetwork(dto.NetworkId), dto.Description);
            this.Repository.Add(division);
            return division;
        }

        protected override void FillDataFromDtoToEntity(DivisionDto dto, Division entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);

            /* В группу АРМ нельзя добавить подразделение, поэтому нет смысла менять его сетевую принадлежность */
            entity.Description = dto.Description;
        }

        protected override void FillDataFromEntityToDto(Division entity, DivisionDto dto)
        {
            // The base copies the shared fields; Description is the only division-specific value.
            base.FillDataFromEntityToDto(entity, dto);
            dto.Description = entity.Description;
        }
    }
}
