/*
 * Two small holders. RoleParameters bundles a role's priority, optional line number and order, and
 * RolePermissionInfo exposes a list of permission levels. Neither class is a data contract.
 * RoleParameters stays mutable through public setters, while RolePermissionInfo offers only a
 * read-only view.
 */
using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.Contracts {
    public sealed class RoleParameters {
        public RoleParameters(int priority, int? lineNumber, int order) {
            Priority = priority;
            LineNumber = lineNumber;
            Order = order;
        }

        /// <summary>
        /// Shorthand that passes 0 as the order.
        /// </summary>
        public RoleParameters(int priority, int? lineNumber)
            : this(priority, lineNumber, 0) {
        }

        /// <summary>
        /// Приоритет роли
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Номер линии обрыва
        /// </summary>
        public int? LineNumber { get; set; }

        /// <summary>
        /// Порядковый номер роли в виду
        /// Игнорируется, если это поле равно 0
        /// </summary>
        public int Order { get; set; }
    }

    public class RolePermissionInfo {
        private readonly ReadOnlyCollection<PermissionLevel> permissionLevels;

        /// <summary>
        /// ReadOnlyCollection wraps the array without copying it, so changes the caller makes
        /// through its own array reference show through. A null array throws ArgumentNullException.
        /// </summary>
        public RolePermissionInfo(PermissionLevel[] permissionLevels) {
            this.permissionLevels = new ReadOnlyCollection<PermissionLevel>(permissionLevels);
        }

        public ReadOnlyCollection<PermissionLevel> PermissionLevels {
            get {
                return permissionLevels;
            }
        }
    }
}
