/*
 * Builds the default applied-task entries for workstations and coordinators and, once restored
 * from serialization, keeps those entries consistent as they change. OnDeserialization first
 * recomputes which entries are active, then subscribes to each element's change notifications. Any
 * element change marks the section dirty. When IsEnabled changes, turning off IPLir on
 * workstations or IPAddrServer on coordinators also turns off Communication in the same list, and
 * Communication's IsActive follows the enabled state of that gating task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Settings {
    [SettingsType(SettingsType.AppliedTasks)]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class AppliedTasksSettingsSection : SettingsSection {
        /// <summary>
        /// The same static dictionary instance is passed to the Communication entry in both default
        /// lists of every section built by the constructor. Its two values are StringMetadata
        /// holding the text true.
        /// </summary>
        private static readonly Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>
            communicationAdditionalProperties =
            new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> {
                {
                    AppliedTaskRegistrationPropertyName.ChatSign,
                    new StringMetadata {
                        Value = "true"
                    }
                },
                {
                    AppliedTaskRegistrationPropertyName.FileExchangeSign,
                    new StringMetadata {
                        Value = "true"
                    }
                }
            };

        /// <summary>
        /// These defaults apply only to sections built in code. The data contract serializer does
        /// not run constructors, so a deserialized section takes its lists entirely from the
        /// stream. The base constructor has already run Initialize before these lists are built.
        /// </summary>
        public AppliedTasksSettingsSection() {
            WorkstationTaskSettings = new List<AppliedTaskElement> {
                new AppliedTaskElement(AppliedTaskNumber.IPLir) {
                    // IPLir, Communication and BusinessMail start enabled. The other entries keep
                    // whatever default AppliedTaskElement gives them.
                    IsEnabled = true,
                    Value = '2'
                },
                new AppliedTaskElement(AppliedTaskNumber.Communication) {
                    IsEnabled = true,
                    AdditionalProperties = communicationAdditionalProperties
                },
                new AppliedTaskElement(AppliedTaskNumber.BusinessMail) {
                    IsEnabled = true,
                    Value = '2'
                },
                new AppliedTaskElement(AppliedTaskNumber.Dispatcher),
                new AppliedTaskElement(AppliedTaskNumber.CryptoService) {
                    Value = '2'
                },
                new AppliedTaskElement(AppliedTaskNumber.SafeDisk),
                new AppliedTaskElement(AppliedTaskNumber.VipNetSdk)
            };

            // In this list IPAddrServer plays the part IPLir plays for workstations: its enabled
            // state gates Communication.
            CoordinatorTaskSettings = new List<AppliedTaskElement> {
                new AppliedTaskElement(AppliedTaskNumber.IPAddrServer) {
                    IsEnabled = true
                },
                new AppliedTaskElement(AppliedTaskNumber.Communication) {
                    IsEnabled = true,
                    AdditionalProperties = communicationAdditionalProperties
                },
                new AppliedTaskElement(AppliedTaskNumber.CryptoService) {
                    Value = '2'
                },
                new AppliedTaskElement(AppliedTaskNumber.SafeDisk),
                new AppliedTaskElement(AppliedTaskNumber.VipNetSdk)
            };
        }

        /// <summary>
        /// The private setters leave filling these lists to the constructor and the serializer.
        /// UpdateActiveState and UpdateCommunicationRole expect each list to hold exactly one
        /// Communication entry and exactly one gating entry (IPLir or IPAddrServer), because Single
        /// throws otherwise.
        /// </summary>
        [DataMember]
        public IList<AppliedTaskElement> CoordinatorTaskSettings { get; private set; }

        [DataMember]
        public IList<AppliedTaskElement> WorkstationTaskSettings { get; private set; }

        /// <summary>
        /// Reached through IDeserializationCallback after all members are restored. The base call
        /// comes first so that Initialize sets SettingsType and the dirty-tracking handler before
        /// this code touches anything.
        /// </summary>
        protected override void OnDeserialization() {
            base.OnDeserialization();

            // This runs before the element handlers are attached, so recomputing IsActive here
            // does not mark the section dirty.
            UpdateActiveState();

            // Handlers are attached only here. A section built by the constructor and never
            // deserialized therefore gets neither dirty tracking for element changes nor the
            // dependency rules. Each handler reads the list properties at the time of the event.
            foreach(var taskElement in WorkstationTaskSettings.Concat(CoordinatorTaskSettings)) {
                taskElement.PropertyChanged += (o, e) => {
                    var appliedTaskElement = o as AppliedTaskElement;

                    // Any reported element property, not only IsEnabled, marks the section dirty.
                    // The IsDirty setter raises PropertyChanged with IsDirty, which the Initialize
                    // handler skips.
                    IsDirty = true;
                    // Example: disabling IPLir on a workstation list makes the first call switch
                    // Communication off if it is on. The second call returns at its task-code
                    // check, and UpdateCommunicationRole sets the workstation Communication
                    // entry's IsActive to false.
                    if(e.PropertyName == "IsEnabled") {
                        DisableDependentAppliedTask(appliedTaskElement, WorkstationTaskSettings, AppliedTaskNumber.IPLir,
                            AppliedTaskNumber.Communication);
                        DisableDependentAppliedTask(appliedTaskElement, CoordinatorTaskSettings, AppliedTaskNumber.IPAddrServer,
                            AppliedTaskNumber.Communication);
                        UpdateCommunicationRole(appliedTaskElement);
                    }
                };
            }
        }

        /// <summary>
        /// Acts only when the changed element is now disabled and carries the given gating task
        /// code; it then switches off the dependent task in the given list. It never re-enables
        /// anything, so turning the gating task back on leaves the dependent task off.
        /// </summary>
        private void DisableDependentAppliedTask(AppliedTaskElement appliedTaskElement,
            IEnumerable<AppliedTaskElement> taskSettings, AppliedTaskNumber appliedTask,
            AppliedTaskNumber dependentAppliedTask) {
            if(appliedTaskElement == null)
                return;

            if(appliedTaskElement.IsEnabled)
                return;

            if(appliedTaskElement.TaskCode != appliedTask)
                return;

            // FirstOrDefault tolerates a list without the dependent task; nothing changes in that
            // case.
            var connectionRouting = taskSettings.FirstOrDefault(x => x.TaskCode == (dependentAppliedTask));
            if(connectionRouting != null && connectionRouting.IsEnabled) {
                connectionRouting.IsEnabled = false;
            }
        }

        /// <summary>
        /// Every entry is first marked active, then each list's Communication entry is made active
        /// only if its gating task is enabled. For example, a stored workstation list with IPLir
        /// disabled ends with every entry active except Communication.
        /// </summary>
        private void UpdateActiveState() {
            foreach(var workstationTaskSetting in WorkstationTaskSettings) {
                workstationTaskSetting.IsActive = true;
            }
            WorkstationTaskSettings.Single(wts => wts.TaskCode == AppliedTaskNumber.Communication).IsActive =
                WorkstationTaskSettings.Single(wts => wts.TaskCode == AppliedTaskNumber.IPLir).IsEnabled;

            foreach(var workstationTaskSetting in CoordinatorTaskSettings)
            {
                workstationTaskSetting.IsActive = true;
            }

            CoordinatorTaskSettings.Single(cts => cts.TaskCode == AppliedTaskNumber.Communication).IsActive =
                CoordinatorTaskSettings.Single(cts => cts.TaskCode == AppliedTaskNumber.IPAddrServer).IsEnabled;
        }

        /// <summary>
        /// Applies the same rule as UpdateActiveState, but only for the element that changed; any
        /// other task code leaves everything untouched. It runs on enable and disable alike, so
        /// re-enabling IPLir makes Communication active again even though Communication stays
        /// disabled.
        /// </summary>
        private void UpdateCommunicationRole(AppliedTaskElement appliedTaskElement) {
            if(appliedTaskElement.TaskCode == AppliedTaskNumber.IPLir) {
                WorkstationTaskSettings.Single(ate => ate.TaskCode == AppliedTaskNumber.Communication).IsActive =
                    appliedTaskElement.IsEnabled;
            }
            if(appliedTaskElement.TaskCode == AppliedTaskNumber.IPAddrServer) {
                CoordinatorTaskSettings.Single(ate => ate.TaskCode == AppliedTaskNumber.Communication).IsActive =
                    appliedTaskElement.IsEnabled;
            }
        }
    }

   
}
