using System;
using System.ComponentModel;
using System.Dynamic;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Описание колонки таблицы лицензий: значение хранится в строке <see cref="CustomLicenseProperty"/> под именем колонки.
    /// </summary>
    public class LicensePropertyDescriptor : PropertyDescriptor
    {
        private readonly string displayName;

        private readonly bool isReadOnly;

        /// <summary>
        /// Инициализирует описание колонки.
        /// </summary>
        /// <param name="name">Имя колонки (члена строки).</param>
        /// <param name="licenseInfoType">Тип лицензии колонки.</param>
        /// <param name="displayName">Отображаемое имя.</param>
        /// <param name="isReadOnly">Колонка только для чтения.</param>
        /// <param name="isVisible">Колонка отображается.</param>
        public LicensePropertyDescriptor(string name, LicenseInfoType licenseInfoType, string displayName, bool isReadOnly = true, bool isVisible = true)
            : base(name, null)
        {
            this.displayName = displayName;
            this.isReadOnly = isReadOnly;
            LicenseInfoType = licenseInfoType;
            IsVisible = isVisible;
        }

        /// <summary>
        /// Тип лицензии колонки.
        /// </summary>
        public LicenseInfoType LicenseInfoType { get; private set; }

        /// <summary>
        /// Колонка отображается.
        /// </summary>
        public bool IsVisible { get; private set; }

        /// <inheritdoc />
        public override string DisplayName
        {
            get { return displayName; }
        }

        /// <inheritdoc />
        public override Type ComponentType
        {
            get { return typeof(CustomLicenseProperty); }
        }

        /// <inheritdoc />
        public override bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        /// <inheritdoc />
        public override Type PropertyType
        {
            get { return typeof(object); }
        }

        /// <inheritdoc />
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <inheritdoc />
        public override object GetValue(object component)
        {
            object value;
            ((CustomLicenseProperty)component).Members.TryGetValue(Name, out value);
            return value;
        }

        /// <inheritdoc />
        public override void ResetValue(object component)
        {
        }

        /// <inheritdoc />
        public override void SetValue(object component, object value)
        {
            // Запись идёт через динамический член строки, чтобы изменение попало в список изменённых и было оповещено.
            ((CustomLicenseProperty)component).TrySetMember(new MemberBinder(Name), value);
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <inheritdoc />
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        private sealed class MemberBinder : SetMemberBinder
        {
            public MemberBinder(string name)
                : base(name, false)
            {
            }

            public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
            {
                throw new NotSupportedException();
            }
        }
    }
}
