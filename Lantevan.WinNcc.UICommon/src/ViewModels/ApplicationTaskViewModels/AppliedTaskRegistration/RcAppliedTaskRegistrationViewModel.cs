/*
 * Binds the registration-centre settings for certificate and distributive request limits to a UI
 * template. Check boxes and a numeric box are mapped onto two integer fields of the edited Dynamic
 * object. In each field, 0 means requests are off, -1 means allowed without a limit, and a
 * positive value is a limit. The old… fields remember the last value so that turning a box off and
 * on restores it. AdditionalPropertiesChanged re-raises notifications for the flags derived from
 * those fields. ValidationContextChanged recomputes the upper bounds and refreshes everything that
 * depends on them.
 */
using System;
using System.ComponentModel;

using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.Models.Validation;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    /// <summary>
    /// Отображения регистрации заявки на применение сертификата в роли Регистрационного центра
    /// </summary>
    public class RcAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        /// <summary>
        /// Ограничение значения колличества
        /// </summary>
        private const int Maximum = 99999999;

        /// <summary>
        /// Предыдущее значение колличества запросов на сертификаты
        /// </summary>
        private int oldCertificatesCount;

        /// <summary>
        /// Предыдущее значение колличества запросов на дистрибутивы
        /// </summary>
        private int oldDistributivesCount;

        private AppliedTaskRegistrationPropertiesValidator appliedTaskRegistrationPropertiesValidator;

        /// <summary>
        /// Creates the view model without a network-node context by passing null to the main
        /// constructor.
        /// </summary>
        public RcAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public RcAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase,editingNetworkNodeContext)
        {
            // Names the data template the view uses to show these additional properties.
            ViewModelTemplate = "RCRegistrationAdditionalPropertiesTemplate";

            // The remembered counts start at the current positive value, or at 1, so that enabling
            // requests later never writes 0 back, which would still mean disabled.
            oldDistributivesCount = Dynamic.RestrictionOfDistributiveRequestsAmount > 0
                ? Dynamic.RestrictionOfDistributiveRequestsAmount
                : 1;
            oldCertificatesCount = Dynamic.RestrictionOfСertificateRequestsAmount > 0
                ? Dynamic.RestrictionOfСertificateRequestsAmount
                : 1;

            // Licence data decide whether certificate limits may be infinite, whether certificate
            // requests are offered at all, and the licence ceiling for user certificates.
            var license = ViewModel.service.GetOwnLicense();
            AllowInfinite = license.LicenseInfo.IsUnlimitedUsersCertificates();
            
            CertificationRequestsEnabled = license.LicenseInfo.HasSomeCertificates();
            LicenseRestrictionForCertificates = license.LicenseInfo.GetMaximumCountOfUserCertificates();
            // Takes the first validator of this type among ModelValidators, or null;
            // ValidateProperty falls back to the base when it is null.
            appliedTaskRegistrationPropertiesValidator = ModelValidators.OfType<AppliedTaskRegistrationPropertiesValidator>().FirstOrDefault();
        }

        /// <summary>
        /// Запросы на сертификаты разрешены
        /// </summary>
        public bool AllowCertificationRequests
        {
            get { return Dynamic.RestrictionOfСertificateRequestsAmount > 0 || Dynamic.RestrictionOfСertificateRequestsAmount == -1;}
            set
            {
                // Before switching off, the current limit or -1 is kept so that switching on
                // restores it; for example, 25 becomes 0 and then 25 again.
                if (!value)
                {
                    oldCertificatesCount = Dynamic.RestrictionOfСertificateRequestsAmount > 0 || Dynamic.RestrictionOfСertificateRequestsAmount == -1
                        ? Dynamic.RestrictionOfСertificateRequestsAmount
                        : 1;
                }
                Dynamic.RestrictionOfСertificateRequestsAmount = value
                    ? oldCertificatesCount
                    : 0;
            }
        }

        /// <summary>
        /// Запросы на дистрибутивы разрешены
        /// </summary>
        public bool AllowDistributiveRequests
        {
            get { return Dynamic.RestrictionOfDistributiveRequestsAmount > 0 || Dynamic.RestrictionOfDistributiveRequestsAmount == -1; }
            set
            {
                if (!value)
                {
                    oldDistributivesCount = Dynamic.RestrictionOfDistributiveRequestsAmount > 0 || Dynamic.RestrictionOfDistributiveRequestsAmount == -1
                        ? Dynamic.RestrictionOfDistributiveRequestsAmount
                        : 1; 
                }

                Dynamic.RestrictionOfDistributiveRequestsAmount = value
                    ? oldDistributivesCount
                    : 0;
                // The bound numeric value and the remaining count derive from the field just
                // changed, so the view is told about them directly.
                Notify(() => DistributivesValue);
                Notify(() => AvailableDistributives);
            }
        }

        /// <summary>
        /// Set once from the licence; when true, the certificate maximum becomes the Maximum
        /// constant instead of the validator's bound.
        /// </summary>
        public bool AllowInfinite { get; protected set; }

        /// <summary>
        /// Licence ceiling for user certificates, read once in the constructor.
        /// </summary>
        public int LicenseRestrictionForCertificates { get; private set; }

        /// <summary>
        /// Включено ли заполнение запросов сертификата
        /// </summary>
        public bool CertificationRequestsEnabled { get; protected set; }

        /// <summary>
        /// Включено, если доступно и введен максимум запросов
        /// </summary>
        public bool CertificationRequestsNumericEnabled
        {
            // The numeric box is active only when requests are allowed, a validation context has
            // supplied the bounds, and the field is not 0.
            get { return AllowCertificationRequests && HasValidationContext && RestrictCertificationRequests; }
        }
        
        /// <summary>
        /// Включено, если доступно и введен максимум запросов
        /// </summary>
        public bool DistributiveRequestsEnabled
        {
            // Distributive input depends only on requests being allowed and on the bounds being
            // known; distributives have no separate restrict toggle.
            get { return AllowDistributiveRequests && HasValidationContext; }
        }

        /// <summary>
        /// Максимальное значения лимита запросов на сертификаты 
        /// </summary>
        public int MaxCertificationRequestsRestrictionCount { get; private set; }

        /// <summary>
        /// Максимальное значения лимита запросов на дистрибутивы 
        /// </summary>
        public int MaxDistributiveRequestsRestrictionCount { get; private set; }

        /// <summary>
        /// Минимальное значения лимита запросов на сертификаты 
        /// </summary>
        public int MinCertificationRequestsRestrictionCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Минимальное значения лимита запросов на дистрибутивы 
        /// </summary>
        public int MinDistributiveRequestsRestrictionCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Количество доступных дистрибутивов
        /// </summary>
        public string AvailableDistributives
        {
            get
            {
                // Bounds come from the validation context, so before it arrives the maximum is
                // unknown and placeholder text is shown.
                if (!HasValidationContext)
                {
                    return Resources.Calculating;
                }
                
                // Gives the remaining count as text; for example, a maximum of 10 and a current
                // limit of 3 give "7".
                return (MaxDistributiveRequestsRestrictionCount - Dynamic.RestrictionOfDistributiveRequestsAmount).ToString();
            }
        }

        public int DistributivesValue
        {
            get { return Dynamic.RestrictionOfDistributiveRequestsAmount; }
            set {
                // At least 1 is remembered, so re-enabling after 0 is typed here restores 1 rather
                // than 0.
                oldDistributivesCount = Math.Max(value, 1);
                Dynamic.RestrictionOfDistributiveRequestsAmount = value;
                Notify(() => DistributivesValue);
                Notify(() => AvailableDistributives);
            }
        }

        /// <summary>
        /// Лимитировать запросы на сертификат
        /// </summary>
        public bool RestrictCertificationRequests
        {
            // Reads true for any non-zero value of the field.
            get { return Dynamic.RestrictionOfСertificateRequestsAmount != 0; }
            set
            {
                // When the limit is turned off, a positive limit is remembered (otherwise 1) and
                // the field becomes -1, which AllowCertificationRequests still reads as allowed;
                // turning it on writes the remembered value back.
                if (!value)
                {
                    oldCertificatesCount = Dynamic.RestrictionOfСertificateRequestsAmount > 0
                        ? Dynamic.RestrictionOfСertificateRequestsAmount
                        : 1;
                }

                Dynamic.RestrictionOfСertificateRequestsAmount = value
                    ? oldCertificatesCount
                    : -1;
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            // The view binds to the DistributivesValue wrapper, so its errors come from the
            // validator's rule for the underlying RestrictionOfDistributiveRequestsAmount field.
            if (columnName == "DistributivesValue" && appliedTaskRegistrationPropertiesValidator != null)
            {
                // Dynamic must be the AppliedTaskRegistrationProperties instance the validator
                // accepts; any other type makes this cast throw.
                var properties = (AppliedTaskRegistrationProperties)Dynamic;
                return appliedTaskRegistrationPropertiesValidator.Validate(properties, "RestrictionOfDistributiveRequestsAmount");
            }

            return base.ValidateProperty(columnName);
        }

        protected override void AdditionalPropertiesChanged(PropertyChangedEventArgs e)
        {
            base.AdditionalPropertiesChanged(e);
            // Raw field names arrive here whenever the underlying object changes, including
            // through the setters above, and are re-raised as the wrapper properties computed from
            // them.
            if (e.PropertyName == "RestrictionOfDistributiveRequestsAmount")
            {
                Notify(() => AllowDistributiveRequests);
                Notify(() => DistributiveRequestsEnabled);
            }
            if (e.PropertyName == "RestrictionOfСertificateRequestsAmount")
            {
                Notify(() => AllowCertificationRequests);
                Notify(() => RestrictCertificationRequests);
                Notify(() => CertificationRequestsEnabled);
                Notify(() => CertificationRequestsNumericEnabled);
            }
        }

        protected override void ValidationContextChanged()
        {
            base.ValidationContextChanged();

            // Maxima are read from the current validation context; certificates use the Maximum
            // constant instead when the licence allows unlimited user certificates.
            MaxDistributiveRequestsRestrictionCount = GetPropertyMaximum(AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount);
            Notify(() => MaxDistributiveRequestsRestrictionCount);
            MaxCertificationRequestsRestrictionCount = AllowInfinite ? Maximum : GetPropertyMaximum(AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount);
            Notify(() => MaxCertificationRequestsRestrictionCount);

            // Enablement flags depend on HasValidationContext, and the remaining count depends on
            // the new maximum, so all are refreshed after the bounds are set.
            Notify(() => DistributiveRequestsEnabled);
            Notify(() => CertificationRequestsEnabled);
            Notify(() => CertificationRequestsNumericEnabled);

            Notify(() => AvailableDistributives);
            Notify(() => DistributivesValue);
        }
    }
}
