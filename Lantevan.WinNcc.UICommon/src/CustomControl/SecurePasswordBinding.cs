using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Присоединенное свойство для PasswordBox: передает введенный пароль (SecureString) в
    /// свойство модели вида. PasswordBox не дает привязать пароль напрямую.
    /// </summary>
    public static class SecurePasswordBinding
    {
        /// <summary>
        /// Default value that no binding gives, so the first bound value (even null) raises the
        /// change callback that subscribes to the box.
        /// </summary>
        private static readonly SecureString Unset = new SecureString();

        public static readonly DependencyProperty SecurePasswordProperty =
            DependencyProperty.RegisterAttached(
                "SecurePassword",
                typeof(SecureString),
                typeof(SecurePasswordBinding),
                new FrameworkPropertyMetadata(Unset, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSecurePasswordChanged));

        public static SecureString GetSecurePassword(DependencyObject element)
        {
            return (SecureString)element.GetValue(SecurePasswordProperty);
        }

        public static void SetSecurePassword(DependencyObject element, SecureString value)
        {
            element.SetValue(SecurePasswordProperty, value);
        }

        private static void OnSecurePasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as PasswordBox;
            if (passwordBox == null)
            {
                return;
            }

            // Subscribed once: removing first keeps a single handler however often the value changes.
            passwordBox.PasswordChanged -= OnPasswordChanged;
            passwordBox.PasswordChanged += OnPasswordChanged;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            SetSecurePassword(passwordBox, passwordBox.SecurePassword);
            BindingOperations.GetBindingExpression(passwordBox, SecurePasswordProperty)?.UpdateSource();
        }
    }
}
