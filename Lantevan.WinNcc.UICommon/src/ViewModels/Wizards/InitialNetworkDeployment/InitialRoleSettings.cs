/*
 * Immutable record of a role's name, active flag and permission level, set once in the
 * constructor. The level defaults to '2' when the argument is omitted.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    public class InitialRoleSettings
    {
        public InitialRoleSettings(string name, bool isActive, char? permissionLevel = '2')
        {
            this.Name = name;
            this.IsActive = isActive;
            this.PermissionLevel = permissionLevel;
        }

        public bool IsActive { get; private set; }

        public string Name { get; private set; }

        public char? PermissionLevel { get; private set; }
    }
}
