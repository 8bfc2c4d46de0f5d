/*
 * Rebuilds the stored licences during deployment. All License rows are read, and their general,
 * own-main and dependent contents are picked out. Every row is then deleted, and the contents are
 * fed back through the licence loader or controller. Everything runs in one transaction. Any
 * failure, including a missing licence, skips Complete and is rethrown wrapped in one deployment
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.LicenseManager;
using Lantevan.WinNcc.Workflow.Properties;
using Unity;
using LicenseInfo = Lantevan.WinNcc.Contracts.LicenseInfo;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    internal class CreateNetworkStep : BaseInitialNetworkDeployStep
    {
        public CreateNetworkStep()
        {
            Description = Resources.OwnNetworkCreation;
        }

        public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
        {
            SendDeployStepStarted(Description);
            using (var transaction = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                try
                {
                    LicenseLoader loader;
                    License[] licenses;
                    LicenseInfo generalLicense;
                    LicenseInfo ownLicense;
                    IEnumerable<LicenseInfo> dependentLicenses;

                    using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
                    {
                        loader = ServiceLocator.Current.Resolve<LicenseLoader>();

                        // The contents are extracted before the deletion below, because the rows
                        // are removed right after.
                        licenses = repository.GetAll<License>().ToArray();
                        generalLicense = GetGeneralLicense(licenses);
                        ownLicense = GetOwnLicense(licenses);
                        dependentLicenses = GetDependentLicenses(licenses);

                        Array.ForEach(licenses, x => repository.Delete(x));
                        repository.Save();

                        // If a general licence is present, it is loaded first; then the own-main
                        // licence, followed by any dependent licences, is applied as constraints
                        // through the controller. Without a general licence, the own-main licence
                        // is loaded directly, and with neither licence the step fails.
                        if (generalLicense != null)
                        {
                            loader.UpdateLicense(generalLicense);

                            if (ownLicense != null)
                            {
                                using (var controller = ServiceLocator.Current.Resolve<LicenseController>())
                                {
                                    controller.UpdateLicenseConstraints(new [] { ownLicense });

                                    if (dependentLicenses.Any())
                                    {
                                        controller.UpdateLicenseConstraints(dependentLicenses);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (ownLicense != null)
                            {
                                loader.UpdateLicense(ownLicense);
                            }
                            else
                            {
                                throw new LicenseException(Resources.LicenseNotFoundInDatabase);
                            }
                        }
                    }

                    transaction.Complete();
                }
                catch (Exception ex)
                {
                    // Wraps every exception, including the LicenseException above, so callers see
                    // one error type with the cause as its inner exception. In that case
                    // SendDeployStepCompleted is never reached.
                    throw new WinNccException(Resources.CouldNotCreateOwnNetwork, ex);
                }
            }
            SendDeployStepCompleted(Description);
        }

        /// <summary>
        /// Materialised into an array so the later Any check and the constraint update work on the
        /// same fixed set. The array is empty when there are no dependent licences.
        /// </summary>
        private IEnumerable<LicenseInfo> GetDependentLicenses(IEnumerable<License> licenses)
        {
            var dependentLicenses = licenses
                .Where(item => item.LicenseType == LicenseType.Dependent)
                .Select(item => item.Content)
                .ToArray();
            return dependentLicenses;
        }

        /// <summary>
        /// Takes the first General row. Any further General rows are ignored, and null means none
        /// exists.
        /// </summary>
        private LicenseInfo GetGeneralLicense(IEnumerable<License> licenses)
        {
            var license = licenses.FirstOrDefault(item => item.LicenseType == Contracts.Enumerations.LicenseType.General);
            LicenseInfo generalLicense = null;

            if (license != null)
            {
                generalLicense = license.Content;
            }

            return generalLicense;
        }

        /// <summary>
        /// Follows the same rule as GetGeneralLicense, for the OwnMain type: the first match wins
        /// and null means none exists.
        /// </summary>
        private LicenseInfo GetOwnLicense(IEnumerable<License> licenses)
        {
            var license = licenses.FirstOrDefault(item => item.LicenseType == Contracts.Enumerations.LicenseType.OwnMain);
            LicenseInfo ownLicense = null;

            if (license != null)
            {
                ownLicense = license.Content;
            }

            return ownLicense;
        }
    }
}
