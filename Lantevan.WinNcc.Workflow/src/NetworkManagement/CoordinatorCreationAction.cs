/*
 * Specializes the network node creation action for coordinators and is tagged for both adding and
 * copying a CoordinatorDto. Its only own logic picks which applied tasks apply: the enabled
 * entries of the coordinator task settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
    [ObjectAction(ActionType.Add, typeof(CoordinatorDto))]
    [ObjectAction(ActionType.Copy, typeof(CoordinatorDto))]
    public class CoordinatorCreationAction : NetworkNodeCreationAction
    {
        public CoordinatorCreationAction(IEntityRepository repository, IEventsCache eventsCache, UserFactory userFactory, AppliedTaskRegistrationFactory taskRegistrationFactory, ISettingsManager settingsManager)
            : base(repository, eventsCache, userFactory, taskRegistrationFactory, settingsManager)
        {
        }

        protected override IEnumerable<AppliedTaskElement> LoadTasks(NetworkNode entity, ISettingsManager manager)
        {
            // The as cast yields null when the loaded settings are not this section type.
            AppliedTasksSettingsSection section = manager.LoadSettings(SettingsType.AppliedTasks) as AppliedTasksSettingsSection;
            if (section == null)
                return Enumerable.Empty<AppliedTaskElement>();
            // Where is deferred, so IsEnabled is checked when the caller enumerates, not here.
            return section.CoordinatorTaskSettings.Where(element => element.IsEnabled);
        }
    }
}
