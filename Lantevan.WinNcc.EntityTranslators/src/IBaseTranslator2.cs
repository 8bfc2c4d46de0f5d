/*
 * Declares a disposable contract that converts a BaseDto into an EntityKeyObject, and an
 * INccEntity2 back into a BaseDto.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using System;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;

    public interface IBaseTranslator2 : IDisposable
    {
        EntityKeyObject ConvertDtoToEntityObject(BaseDto dto);

        BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true);
    }
}
