/*
 * Creates AppliedTask entities and adds them to the repository before returning them. The priority
 * comes from the role parameters looked up for the task code. The overload that takes
 * LicenseObjectAttributes copies their version, dates and license object id into the main
 * overload.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Edm.NHibernate.Maps;

using Unity;

namespace Lantevan.WinNcc.Edm.Factories
{
    public class AppliedTaskFactory : BaseFactory
    {
        /// <summary>
        /// Holds the same instance the base class keeps as Repository; disposal still goes through
        /// the base Dispose.
        /// </summary>
        private readonly IEntityRepository repository;
        [InjectionConstructor]
        public AppliedTaskFactory(
            IEntityRepository repository,
            ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
            this.repository = repository;
        }

        public AppliedTask Create(
            AppliedTaskNumber code,
            string maxVersion = null,
            DateTime? activationDate = null,
            DateTime? expirationDate = null,
            string licenseObjectId = null)
        {
            // Priority is the only role parameter used here.
            RoleParameters parameters = AppliedTaskHelper.GetRoleParameters(code);

            AppliedTask task = new AppliedTask(
                code,
                expirationDate,
                activationDate,
                maxVersion,
                licenseObjectId,
                parameters.Priority);

            repository.Add(task);

            return task;
        }
        public AppliedTask Create(
            AppliedTaskNumber code,
            LicenseObjectAttributes licenseObjectAttributes)
        {
            // Without attributes, the task is created with every optional value left null.
            if (licenseObjectAttributes == null)
            {
                return this.Create(code);
            }
            return this.Create(
                code,
                licenseObjectAttributes.MaxVersion,
                licenseObjectAttributes.ActivationDate,
                licenseObjectAttributes.ExpirationDate,
                licenseObjectAttributes.LicenseObjectId);
        }

    }
}
