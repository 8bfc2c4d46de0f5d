using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;

namespace Lantevan.WinNcc.UICommon.Models
{
    /// <summary>
    /// Класс настройки контекста для мастера регистрации задания
    /// </summary>
    /// <remarks><para>Данный класс определяет возможность использования контекста для мастера с учетом используемой БД.
    /// Если предполагается, что контекст будет работать с любой БД, нет необходимости указывать DomainModel контекста</para></remarks>
    internal class AppliedTaskRegistrationAdditionalProperties
    {
        /// <summary>
        /// Конструктор класса AppliedTaskRegistrationAdditionalProperties
        /// </summary>
        /// <param name="viewModel">Тип представления использующего контекст</param>
        /// <param name="useNetworkNodeContext">Для работы с данным типом контекста необходим контекст узла</param>
        /// <param name="suitableDomainModels">DomainModel БД, в которой поддерживается функционал контекста</param>
        public AppliedTaskRegistrationAdditionalProperties(Type viewModel,
            bool useNetworkNodeContext = false,
            params DomainModel[] suitableDomainModels)
        {
            // With no domain models passed, the default mask from the field initializer is kept.
            // Otherwise the mask becomes the OR of all arguments and replaces the default
            // entirely.
            if (suitableDomainModels.Any())
            {
                // Starts from zero so that no bits of the default mask leak into the combined
                // value.
                suitableDomainModel = default(DomainModel);

                suitableDomainModels.ForEach(x =>
                {
                    suitableDomainModel |= x;
                });
            }

            ViewModel = viewModel;
            UseNetworkNodeContext = useNetworkNodeContext;
        }

        /// <summary>
        /// Default mask used when the constructor receives no domain models.
        /// </summary>
        private DomainModel suitableDomainModel = (DomainModel)281474976710662L;

        /// <summary>
        /// Использует контекст для работы
        /// </summary>
        /// <remarks><para>Определяет, что для работы контекста необходим контекст узла</para></remarks>
        public bool UseNetworkNodeContext
        {
            get;
            private set; 
        }

        /// <summary>
        /// WPF Тип представления использующего контекст
        /// </summary>
        public Type ViewModel
        {
            get; private set;
        }

        /// <summary>
        /// Определяет, подходит ли контекст выбранной БД
        /// </summary>
        /// <param name="domainModel">DomainModel БД</param>
        /// <returns>True - если контекст может работать с выбранной БД, если контекст используемой БД не поддерживается - false</returns>
        public bool IsSuitableFor(DomainModel domainModel)
        {
            // HasFlag is true only when every bit of domainModel is in the mask. For example, mask
            // A|B accepts A, B and A|B, but not A|C. A zero argument always yields true.
            return suitableDomainModel.HasFlag(domainModel);
        }
    }
}
