/*
 * Shared helpers for license report commands: choosing the starting folder, grouping license
 * properties by the derived command's categories, and turning a value into field text without
 * semicolons. The derived command must fill categories before grouping is used.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.UICommon.Settings;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Базовый клас, для создания отчетов о лицензии
    /// </summary>
    public abstract class LicenseReportCommandBase : CommandBase
    {
        protected const string NameColumn = "Name";
        protected LicenseCategory[] categories;

        /// <summary>
        /// The Name column gets the role summary appended in parentheses when RoleAttributes is
        /// set. Any other column shows the NotLimited text only when the property is unlimited and
        /// its value is null; otherwise it shows the value's text.
        /// </summary>
        protected string FormatValue(CustomLicenseProperty property, string member)
        {
            if (member == NameColumn)
            {
                return ReplaceSemicolon(property.Members[member] + (property.RoleAttributes != null ? string.Format(" ({0})", property.RoleAttributes.GetSummary()) : string.Empty));
            }

            return property.IsUnlimited && property.Members[member] == null ? Resources.NotLimited : ReplaceSemicolon(property.Members[member].ToString());
        }

        protected DirectoryInfo GetInitialDirectory(SettingsManager manager)
        {
            // Falls back to the desktop when the stored report folder no longer exists.
            var dir = new DirectoryInfo(manager.LocalSettingsSection.LicenseReportPath);
            if (!dir.Exists)
            {
                dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            }
            return dir;
        }

        /// <summary>
        /// Группирует свойства лицензии по категориям
        /// </summary>
        protected IEnumerable<List<CustomLicenseProperty>> GetPropertiesByGroups(List<CustomLicenseProperty> customLicenseProperties)
        {
            var categoryGroups = customLicenseProperties.GroupBy(property => property.Category);
            // Groups follow the order of categories, categories with no properties are skipped,
            // and each group is sorted by its Name member. For categories [A, B, C] with
            // properties only in A and C, two lists come back, A's then C's. The query is deferred
            // and runs each time it is enumerated.
            var groupsByCategories = categories.Select(category => new { GroupCategory = category, Group = categoryGroups.SingleOrDefault(g => g.Key == category) })
                .Where(a => a.Group != null)
                .Select(a => a.Group.OrderBy(z => z.Members[NameColumn]).ToList());

            return groupsByCategories;
        }

        /// <summary>
        /// Заменяет все точки с запятой на запятые
        /// </summary>
        private string ReplaceSemicolon(string input)
        {
            // Semicolons separate the report's fields, so any semicolon inside a value would shift
            // the columns.
            return input.Replace(";", ",");
        }
    }
}
