/*
 * Builds an editable grid of license values for data binding, with one row per property of the
 * general license and one column per loaded license. The constructor indexes every license's
 * properties and every role, then builds rows from the general license's sections, fills each
 * license column through the property map, and filters and orders the rows. Edits made in the grid
 * are written back into the license objects by the two GetLicenses overloads. The
 * certificate-availability row is linked to the two certificate rows so that changing one cell
 * updates the other two rows in that column.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.UICommon.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Implements ITypedList so that bound grids read their columns from the row descriptors rather
    /// than from the collection's element type.
    /// </summary>
    public class LicensePropertyCollection : System.Collections.ObjectModel.Collection<CustomLicenseProperty>, ITypedList
    {
        /// <summary>
        /// Shown for cells that hold null, which means unlimited, so searching for this symbol
        /// matches those cells.
        /// </summary>
        private const string InfinityString = "∞";

        private readonly IEnumerable<Contracts.Enumerations.LicenseCategory> categories;

        /// <summary>
        /// The license whose sections supply the set of rows. Every other license only supplies
        /// values for its own column.
        /// </summary>
        private readonly LicenseInfo generalLicense;

        private readonly List<LicenseInfoDescription> licenseDescriptions;

        private readonly IEnumerable<Contracts.Dto.AppliedTaskDto> roles;

        /// <summary>
        /// For each license, maps a property to the same-type property in that license. Keys are
        /// compared with LicensePropertyEqualityComparer, so a general-license property can find
        /// its counterpart in any license.
        /// </summary>
        private readonly Dictionary<LicenseInfoDescription, Dictionary<LicenseProperty, LicenseProperty>> licensePropertyMap = new Dictionary<LicenseInfoDescription, Dictionary<LicenseProperty, LicenseProperty>>();

        /// <summary>
        /// Keyed by role code plus license object attributes. Rows for NodeInRolesLimitCount are
        /// matched to roles by this key.
        /// </summary>
        private readonly Dictionary<RoleLicenseUniqueIdentifier, Contracts.Dto.AppliedTaskDto> rolesMap = new Dictionary<RoleLicenseUniqueIdentifier, Contracts.Dto.AppliedTaskDto>();

        /// <summary>
        /// Set only when the availability row and both certificate rows are all present; see
        /// FillLicensePropertiesFromLicenseList.
        /// </summary>
        private CustomLicenseProperty availabilityCARow;

        private CustomLicenseProperty outerUsersCertificatesRow;

        private CustomLicenseProperty vipNetUsersCertificatesRow;

        public LicensePropertyCollection(IEnumerable<LicenseInfoDescription> licenses, IEnumerable<Contracts.Dto.AppliedTaskDto> roles, IEnumerable<Contracts.Enumerations.LicenseCategory> categories = null)
        {
            // An empty sequence throws here, so at least one license always exists and First below
            // cannot fail.
            if (!licenses.Any())
            {
                throw new ArgumentNullException(Resources.LicenceCountMustBeMoreThanZero);
            }

            this.licenseDescriptions = licenses.ToList();
            // The maps must be built before the rows are filled, and categories must be set first,
            // because the fill step reads all three.
            this.InitializeLicensePropertyMap();
            this.roles = roles;
            this.InitializeRolesMap();
            this.categories = categories;
            var licenseDescription = licenses.FirstOrDefault(item => item.Name == "General");
            // Uses the license named "General" as the row template, or the first license if none
            // has that name.
            this.generalLicense = licenseDescription != null ? licenseDescription.LicenseInfo : licenses.First().LicenseInfo;
            this.FillLicensePropertiesFromLicenseList();
        }

        /// <summary>
        /// Returns a new collection and leaves this one unchanged. An empty filter or an empty
        /// member list returns every row.
        /// </summary>
        public Collection<CustomLicenseProperty> ApplyFilter(string filter, List<string> membersToFilter)
        {
            if (string.IsNullOrEmpty(filter) || !membersToFilter.Any())
            {
                return new Collection<CustomLicenseProperty>(this.Items);
            }

            // Matching ignores case because both the filter and the cell text are lowered. Except
            // also drops duplicate references.
            var lowerFilter = filter.ToLower();
            var notSuitableForFilteringItems = this.Items.Where(prop => !this.IsLicensePropertyContainingText(prop, lowerFilter, membersToFilter)).ToList();
            return new Collection<CustomLicenseProperty>(this.Items.Except(notSuitableForFilteringItems).ToList());
        }

        /// <summary>
        /// Returns the distinct names of changed properties across all rows. Each row is compared
        /// with the row that GetTheSame finds in the other collection.
        /// </summary>
        public IEnumerable<string> GetChangedProperties(LicensePropertyCollection other)
        {
            if (other == null)
            {
                return Enumerable.Empty<string>();
            }

            var set = new HashSet<string>();
            foreach (var currentProperty in this.Items)
            {
                var otherProperty = other.GetTheSame(currentProperty);
                set.AddRange(currentProperty.FindChangedProperties(otherProperty));
            }

            return set;
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Columns come from the first row. Every row gets the same column names from
            // FillPropertiesForRow. An empty collection returns null.
            var firstItem = this.Items.FirstOrDefault();
            if (firstItem != null)
            {
                return new PropertyDescriptorCollection(firstItem.Properties.ToArray());
            }

            return null;
        }

        /// <summary>
        /// Collects the licenses whose columns were edited, keyed by license name. Role-category
        /// cells are written back into those LicenseInfo objects, so the license objects in
        /// licenseDescriptions are changed in place.
        /// </summary>
        public IDictionary<string, LicenseInfo> GetLicenses(bool onlyChangedLicenses = false)
        {
            var result = new Dictionary<string, LicenseInfo>();
            foreach (var row in this.Items)
            {
                foreach (var propName in row.ChangedProperties)
                {
                    // A changed property name counts only if it matches a license column name.
                    // Other changed names, such as Name, add nothing.
                    var controller = this.licenseDescriptions.FirstOrDefault(license => license.Name == propName);

                    if (!result.ContainsKey(propName) && controller != null)
                    {
                        result.Add(propName, controller.LicenseInfo);
                    }

                    switch (row.Category)
                    {
                        case Contracts.Enumerations.LicenseCategory.NodeInRolesLimitCount:
                        case Contracts.Enumerations.LicenseCategory.ParametersAdditionRoles:
                        case Contracts.Enumerations.LicenseCategory.NetworkObjectsLimitCount:
                            if (result.ContainsKey(propName))
                            {
                                var property = result[propName].GetPropertyWithSameType(row.LicenseSectionProperty);
                                var memberValue = row.Members[propName];

                                // A null cell or the NotLimited text becomes unlimited. Properties
                                // that allow large values get a bounded unlimited value instead.
                                if (memberValue == null || memberValue is string && (string)memberValue == Resources.NotLimited)
                                {
                                    property.Value = property.AllowLargeValues ? LicenseValue.BoundedUnlimited(10000000) : LicenseValue.Unlimited;
                                }
                                else
                                {
                                    property.Value = new LicenseValue(memberValue, property.ValueType);
                                }
                            }

                            break;
                    }
                }
            }

            // When all licenses are requested, untouched ones are added after the edited ones.
            // ContainsKey keeps each name once.
            if (!onlyChangedLicenses)
            {
                foreach (var license in this.licenseDescriptions)
                {
                    if (!result.ContainsKey(license.Name))
                    {
                        result.Add(license.Name, license.LicenseInfo);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes every row's cells into the selected licenses. An empty name set selects all
        /// licenses. SetPropertyValue skips rows that are not role categories, so only those values
        /// change.
        /// </summary>
        public List<LicenseInfo> GetLicenses(IEnumerable<string> properties)
        {
            var propertyFilter = new HashSet<string>(properties);
            var licensesController = this.licenseDescriptions.Where(x => !propertyFilter.Any() || propertyFilter.Contains(x.Name)).ToList();
            foreach (var row in this.Items)
            {
                foreach (var license in licensesController)
                {
                    var property = license.LicenseInfo.GetPropertyWithSameType(row.LicenseSectionProperty);
                    // The cell is read by license name. Each selected license has a column,
                    // because every license gets one in FillPropertiesForRow.
                    var memberValue = row.Members[license.Name];

                    this.SetPropertyValue(property, memberValue);
                }
            }

            return licensesController.Select(x => x.LicenseInfo).ToList();
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return string.Empty;
        }

        /// <summary>
        /// Only all-digit column names are acted on, so calls for fixed columns or other property
        /// names, such as Name, do nothing.
        /// </summary>
        private void ChangeCertificatesAvailability(string columnName)
        {
            if (Regex.IsMatch(columnName, "^\\d+$"))
            {
                // A value of 1 marks the CA as available for that column. For example, column
                // "123" holding 1 enables the CA-available state of both certificate rows for
                // "123"; any other value disables it.
                var availability = (LicenseValue)(int)this.availabilityCARow.Members[columnName];
                this.outerUsersCertificatesRow.SetCAAvailableProperty(columnName, (int)availability == 1);
                this.vipNetUsersCertificatesRow.SetCAAvailableProperty(columnName, (int)availability == 1);
            }
        }

        /// <summary>
        /// Takes dynamic arguments because Order is a dynamic member of the row. List.Sort is not
        /// stable, so rows with equal Order can end up in any relative order.
        /// </summary>
        private int CompareCustomLicenseProperties(dynamic left, dynamic right)
        {
            if (left.Order > right.Order)
            {
                return 1;
            }

            if (left.Order < right.Order)
            {
                return -1;
            }

            return 0;
        }

        private void FillLicensePropertiesFromLicenseList()
        {
            var records = new List<CustomLicenseProperty>();
            foreach (var item in this.generalLicense.GetAllSections())
            {
                records.AddRange(this.FillRowsForLicenseSection(item));
            }

            this.Clear();
            // OrderBy is stable, so rows keep their per-section Order sort within each category.
            var filteredRecords = records.Where(x => this.categories != null && this.categories.Contains(x.Category) && this.FilterLicenseValues(x)).OrderBy(l => l.Category).ToList();
            foreach (dynamic row in filteredRecords)
            {
                // CA-availability rows are left out when the general license is simple or
                // dependant.
                if (row.IsCAAvailability && (this.generalLicense.IsSimple() || this.generalLicense.IsDependant()))
                {
                    continue;
                }

                (row as CustomLicenseProperty).ChangedProperties.Clear();
                // ChangedProperties was cleared just above, so each freshly loaded row starts with
                // no recorded changes before it is added.
                this.Add(row);
            }

            this.availabilityCARow = this.FirstOrDefault(i => i.IsCAAvailability);
            this.outerUsersCertificatesRow = this.FirstOrDefault(i => ((dynamic)i).Name == Resources.OuterUsersCertificates);
            this.vipNetUsersCertificatesRow = this.FirstOrDefault(i => ((dynamic)i).Name == Resources.VipnetUsersCertificates);
            // The link is set up only when all three rows exist. The loop then applies the current
            // availability to every column once, and the handler keeps it in sync after later
            // edits.
            if (this.availabilityCARow != null && this.outerUsersCertificatesRow != null && this.vipNetUsersCertificatesRow != null)
            {
                this.availabilityCARow.PropertyChanged += (sender, args) => { this.ChangeCertificatesAvailability(args.PropertyName); };
                foreach (var item in this.availabilityCARow.Members.Keys)
                {
                    this.ChangeCertificatesAvailability(item);
                }
            }
        }

        /// <summary>
        /// Fills one cell per license column from that license's matching property. The
        /// general-license property is the key into licensePropertyMap.
        /// </summary>
        private void FillLicenseRow(CustomLicenseProperty row, Contracts.LicenseSection section, LicenseProperty property)
        {
            foreach (var licenseDescription in this.licenseDescriptions)
            {
                var name = licenseDescription.Name;
                if (row.Properties.Select(x => x.Name).Contains(name))
                {
                    var licenseProperty = this.licensePropertyMap[licenseDescription][property];
                    if (licenseProperty != null)
                    {
                        // If the license allows infinite values, an unlimited value is shown as
                        // the NotLimited text. If only the row allows it, the cell gets null,
                        // which the search treats as ∞.
                        if (licenseProperty.Value.IsUnlimited && licenseDescription.AllowInfinite)
                        {
                            row.Members[name] = Resources.NotLimited;
                        }
                        else if (this.IsExpirationDateLicenseProperty(section, licenseProperty))
                        {
                            // The expiration date is formatted from the termination date of the
                            // section passed in, which comes from the general license.
                            row.Members[name] = this.GetValueForExpirationDateLicenseProperty((Contracts.LicensePropertiesSection)section, property);
                        }
                        else
                        {
                            row.Members[name] = licenseProperty.Value.IsUnlimited && row.AllowInfinite ? null : this.GetValueForLicenseProperty(property, licenseProperty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the column set for a row: four fixed columns, then one column per license, in
        /// license order.
        /// </summary>
        private IEnumerable<LicensePropertyDescriptor> FillPropertiesForRow(Contracts.Enumerations.LicenseCategory category)
        {
            var roleCategories = new[]
                                     {
                                         Contracts.Enumerations.LicenseCategory.NetworkObjectsLimitCount,
                                         Contracts.Enumerations.LicenseCategory.NodeInRolesLimitCount,
                                         Contracts.Enumerations.LicenseCategory.ParametersAdditionRoles
                                     };
            var descriptors = new List<LicensePropertyDescriptor>
                                  {
                                      new LicensePropertyDescriptor("Category", LicenseInfoType.None, null),
                                      new LicensePropertyDescriptor("Name", LicenseInfoType.None, Resources.RecordInLicence),
                                      new LicensePropertyDescriptor("Order", LicenseInfoType.None, null),
                                      new LicensePropertyDescriptor(
                                          "LicenseObjectId", 
                                          LicenseInfoType.None, 
                                          Resources.LicenseObjectIdColumnDisplayName)
                                  };

            foreach (var licenseDescription in this.licenseDescriptions)
            {
                // Role-category cells of licenses that are not read-only get the flag false; all
                // others get true. For example, a NodeInRolesLimitCount row with a writable
                // license gives false for that license's column.
                var isRoleValue = roleCategories.Contains(category) && !licenseDescription.IsReadOnly;
                var descriptor = new LicensePropertyDescriptor(licenseDescription.Name, licenseDescription.LicenseInfoType, licenseDescription.DisplayName, !isRoleValue, licenseDescription.IsVisible);
                descriptors.Add(descriptor);
            }

            return descriptors;
        }

        private IEnumerable<CustomLicenseProperty> FillRowsForLicenseSection(Contracts.LicenseSection section)
        {
            var returnList = new List<CustomLicenseProperty>();
            // Network-information properties never become rows.
            var licenseProperties = section.GetAllProperties().Where(x => x.Category != Contracts.Enumerations.LicenseCategory.InformationAboutNetworkProperty);
            foreach (var item in licenseProperties)
            {
                if (this.categories != null && !this.categories.Contains(item.Category))
                {
                    continue;
                }

                var properties = this.FillPropertiesForRow(item.Category);
                dynamic newRecord = new CustomLicenseProperty(properties, item);
                // A NodeInRolesLimitCount row needs a role and a matching entry in rolesMap. The
                // dictionary indexer below throws if the key is absent.
                if (item.Category == Contracts.Enumerations.LicenseCategory.NodeInRolesLimitCount)
                {
                    if (!item.Role.HasValue)
                    {
                        continue;
                    }

                    var roleUniqueIdentifier = new RoleLicenseUniqueIdentifier(item.Role.Value, item.LicenseObjectAttributes);
                    var role = this.rolesMap[roleUniqueIdentifier];

                    // Роль "Управление" не должна подставляться при определении загруженных ролей в модели.
                    if (item.Role == Contracts.AppliedTaskNumber.Manager ||
                        (role.Name == null)) //если имя не инициализировано, то не загружаем такую роль
                    {
                        continue;
                    }

                    ((CustomLicenseProperty)newRecord).HasExpired = !role.IsValid || role.IsExpiringSoon;
                    ((CustomLicenseProperty)newRecord).RoleAttributes = role.GetLicenseObjectAttributes();
                    // The role number is stored as the tag, which GetTheSame uses to match rows
                    // between collections.
                    newRecord.Tag = item.Role.Value;
                }

                newRecord.Category = item.Category;
                newRecord.Name = item.Name;
                newRecord.Order = item.Order;
                newRecord.LicenseObjectId = item.LicenseObjectAttributes.LicenseObjectId ?? string.Empty;
                this.FillLicenseRow(newRecord, section, item);

                if (item.Value.IsUnlimited)
                {
                    newRecord.IsUnlimited = true;
                }

                // Rows marked forbidden are built but not returned.
                if (!newRecord.IsForbidden)
                {
                    returnList.Add(newRecord);
                }
            }

            returnList.Sort(this.CompareCustomLicenseProperties);
            return returnList;
        }

        private bool FilterLicenseValues(CustomLicenseProperty property)
        {
            // The Links3 row in ParametersAdditionRoles is always hidden.
            if (property.Category == Contracts.Enumerations.LicenseCategory.ParametersAdditionRoles && ((dynamic)property).Name == Resources.Links3)
            {
                return false;
            }

            if (property.Category == Contracts.Enumerations.LicenseCategory.NodeInRolesLimitCount
                && property.GetDynamicMemberNames().Contains("General")
                && property.GetDynamicMemberNames().Contains("Value")
                && !property.IsUnlimited)
            {
                // A limited role-count row is kept only when General is non-zero or Value is
                // negative. For example, General 0 with Value 5 is hidden, and General 0 with
                // Value -1 is shown.
                return ((dynamic)property).General != 0 || ((dynamic)property).Value < 0;
            }

            return true;
        }

        private CustomLicenseProperty GetTheSame(CustomLicenseProperty property)
        {
            // Matches on category, property type and section-property category. A row with a null
            // tag matches any tag; otherwise the tags must be equal.
            return this.Items.FirstOrDefault(element =>
                                                 element.Category == property.Category 
                                                 && element.LicenseSectionProperty.IsSameTypeAs(property.LicenseSectionProperty)
                                                 && element.LicenseSectionProperty.Category == property.LicenseSectionProperty.Category
                                                 && (element.Tag == null || element.Tag != null && element.Tag.Equals(property.Tag)));
        }

        private string GetValueForExpirationDateLicenseProperty(Contracts.LicensePropertiesSection section, LicenseProperty property)
        {
            var licenseSection = section;
            // Returns an empty string when the section has no termination date; otherwise the date
            // is formatted with the property's format rule.
            var expirationDateValue = licenseSection.TerminationDate.HasValue ? string.Format(property.StringFormatRule, licenseSection.TerminationDate) : string.Empty;
            return expirationDateValue;
        }

        /// <summary>
        /// Formatting rules come from the general-license property and the value comes from the
        /// column's license. A join rule joins an int sequence, for example "," with 1, 2 and 3
        /// gives "1,2,3"; otherwise a format rule is applied, or the raw value is used. A null
        /// result becomes 0.
        /// </summary>
        private object GetValueForLicenseProperty(LicenseProperty property, Contracts.LicenseProperty licenseProperty)
        {
            var val = licenseProperty.Value;
            object value = string.IsNullOrEmpty(property.StringJoinRule) ? 
                (!string.IsNullOrEmpty(property.StringFormatRule) ? 
                    string.Format(property.StringFormatRule, val.Value) : 
                    (object)val.Value) : 
                string.Join(property.StringJoinRule, (IEnumerable<int>)val.Value);
            object result = value ?? (object)0;
            return result;
        }
        private void InitializeLicensePropertyMap()
        {
            var licensePropertyEqualityComparer = new LicensePropertyEqualityComparer();
            foreach (var license in this.licenseDescriptions)
            {
                // ToDictionary throws if two properties of one license compare equal under the
                // comparer.
                var licenseProperties = license.LicenseInfo.GetAllSections().SelectMany(x => x.GetAllProperties()).ToDictionary(x => x, x => x, licensePropertyEqualityComparer);
                this.licensePropertyMap[license] = licenseProperties;
            }
        }

        private void InitializeRolesMap()
        {
            RoleLicenseUniqueIdentifier roleLicenseUniqueIdentifier;
            foreach (var role in this.roles)
            {
                roleLicenseUniqueIdentifier = new RoleLicenseUniqueIdentifier(role.Code, role.GetLicenseObjectAttributes());
                // If two roles share a code and attributes, the later one replaces the earlier.
                this.rolesMap[roleLicenseUniqueIdentifier] = role;
            }
        }

        private bool IsExpirationDateLicenseProperty(Contracts.LicenseSection section, LicenseProperty licenseProperty)
        {
            // Only a LicensePropertiesSection can hold the expiration-date property, and it is
            // found by its line number.
            if (section is Contracts.LicensePropertiesSection)
            {
                return licenseProperty.LineNumber == 12;
            }

            return false;
        }

        private bool IsLicensePropertyContainingText(CustomLicenseProperty property, string text, List<string> membersToFilter)
        {
            // Only the listed columns are searched. Null cells are skipped here and handled by the
            // infinity check below.
            var anyPropertiesContainText = property.Members.Where(x => membersToFilter.Contains(x.Key)).Select(x => x.Value).Any(x => x != null && x.ToString().ToLower().Contains(text));
            var attributeContainingText = property.AttributesSummary != null && property.AttributesSummary.Contains(text);

            // если ищем по бесконечности, то ищем среди значений
            var isInfinity = property.Members.Where(x => membersToFilter.Contains(x.Key)).Select(x => x.Value).Any(x => x == null && text == InfinityString);
            if (anyPropertiesContainText || attributeContainingText || isInfinity)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes a cell back into a license property for the three role categories only. A null
        /// cell or the NotLimited text becomes unlimited, bounded when the property allows large
        /// values. Any other value is converted to the property's value type.
        /// </summary>
        private void SetPropertyValue(LicenseProperty property, object value)
        {
            if (property.Category != Contracts.Enumerations.LicenseCategory.NodeInRolesLimitCount
                && property.Category != Contracts.Enumerations.LicenseCategory.ParametersAdditionRoles
                && property.Category != Contracts.Enumerations.LicenseCategory.NetworkObjectsLimitCount)
            {
                return;
            }

            if (value == null || value is string && (string)value == Resources.NotLimited)
            {
                property.Value = property.AllowLargeValues ? LicenseValue.BoundedUnlimited(10000000) : LicenseValue.Unlimited;
            }
            else
            {
                property.Value = new LicenseValue(value, property.ValueType);
            }
        }
    }
}
