/*
 * Declares a disposable contract that converts a BaseDto into an Entity Framework EntityObject,
 * and an INccEntity back into a BaseDto.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using System;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;

    public interface IBaseTranslator : IDisposable
    {
        System.Data.Entity.Core.Objects.DataClasses.EntityObject ConvertDtoToEntityObject(BaseDto dto);

        BaseDto ConvertEntityObjectToDto(INccEntity entity, bool convertAggregates = true);
    }
}
