/*
 * Backs the Ig10 task registration view, where the user picks whether the built-in subsystem acts
 * as firewall type A or D. Both flags read and write one DynamicPropertiesDictionary entry, stored
 * as the enum name inside a StringMetadata, so at most one of them is true at a time. Each setter
 * notifies the opposite flag so a pair of bound toggles stays in step.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class Ig10AppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public Ig10AppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public Ig10AppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "Ig10AppliedTasRegistrationAdditionalPropertiesTemplate";
        }

        /// <summary>
        /// Always false for this view model, whatever the base class default is.
        /// </summary>
        public override bool ForceValidationContextUpdate
        {
            get { return false; }
        }

        /// <summary>
        ///     Признак, показывающий, что в качестве межсетевого экрана типа А выбрана встроенная подсистема
        /// </summary>
        public bool IsIgFirewallTypeA
        {
            get
            {
                IgFirewallType firewallType = GetIgFirewallType();
                return firewallType == IgFirewallType.FirewallTypeA;
            }

            // The assigned value is not checked: any assignment, true or false, stores type A and
            // replaces whatever entry was there.
            set
            {
                DynamicPropertiesDictionary[AppliedTaskRegistrationPropertyName.IgFirewallType] = new StringMetadata { Value = IgFirewallType.FirewallTypeA.ToString() };
                Notify(() => IsIgFirewallTypeD);
            }
        }

        /// <summary>
        ///     Признак, показывающий, что в качестве межсетевого экрана типа D выбрана встроенная подсистема
        /// </summary>
        public bool IsIgFirewallTypeD
        {
            get
            {
                IgFirewallType firewallType = GetIgFirewallType();
                return firewallType == IgFirewallType.FirewallTypeD;
            }

            // Likewise ignores the assigned value and always stores type D.
            set
            {
                DynamicPropertiesDictionary[AppliedTaskRegistrationPropertyName.IgFirewallType] = new StringMetadata { Value = IgFirewallType.FirewallTypeD.ToString() };
                Notify(() => IsIgFirewallTypeA);
            }
        }

        /// <summary>
        /// Falls back to FirewallTypeA when the key is absent or its text fails to parse. For
        /// example, a stored "FirewallTypeD" yields D, and an unrecognized string yields A, so
        /// IsIgFirewallTypeA reads true.
        /// </summary>
        private IgFirewallType GetIgFirewallType()
        {
            if (DynamicPropertiesDictionary.ContainsKey(AppliedTaskRegistrationPropertyName.IgFirewallType))
            {
                IgFirewallType firewallType;
                string v = (DynamicPropertiesDictionary[AppliedTaskRegistrationPropertyName.IgFirewallType] as StringMetadata).Value;
                // Parses the stored text back into the enum; it was written with ToString by the
                // setters above.
                if (IgFirewallType.TryParse(v, out firewallType))
                {
                    return firewallType;
                }
            }
            return IgFirewallType.FirewallTypeA;
        }
    }
}
