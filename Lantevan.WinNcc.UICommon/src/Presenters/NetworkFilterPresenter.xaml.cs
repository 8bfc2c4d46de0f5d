/*
 * A WPF user control for a network filter that exposes four dependency properties for its XAML to
 * bind to: a display string for the selected-network count, a command for choosing trusted
 * networks, and two boolean flags. Each property is registered once, statically, on this type. The
 * CLR properties only read and write those registered values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Логика взаимодействия для NetworkFilterPresenter.xaml
    /// </summary>
    public partial class NetworkFilterPresenter : UserControl
    {
        /// <summary>
        /// Defaults to an empty string, so bindings read "" rather than null before a value is set.
        /// </summary>
        public static readonly DependencyProperty DisplaySelectedNetworksCountProperty = DependencyProperty.Register("DisplaySelectedNetworksCount", typeof(String), typeof(NetworkFilterPresenter),
                                                                                                                    new PropertyMetadata(String.Empty));

        /// <summary>
        /// Registered without metadata, so the default is null until a command is assigned or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty SelectTrustedNetworksCommandProperty = DependencyProperty.Register("SelectTrustedNetworksCommand", typeof(ICommand), typeof(NetworkFilterPresenter));

        /// <summary>
        /// Both boolean flags default to true and stay true until something sets them.
        /// </summary>
        public static readonly DependencyProperty UseOwnNetworkFilterProperty = DependencyProperty.Register("UseOwnNetworkFilter", typeof(Boolean), typeof(NetworkFilterPresenter),
                                                                                                        new PropertyMetadata(true));

        public static readonly DependencyProperty UseTrustedNetworksFilterProperty = DependencyProperty.Register("UseTrustedNetworksFilter", typeof(Boolean), typeof(NetworkFilterPresenter),
                                                                                                        new PropertyMetadata(true));

        public NetworkFilterPresenter()
        {
            // Builds the visual tree from the XAML part of this partial class.
            InitializeComponent();
        }

        #region Свойства

        /// <summary>
        /// WPF bindings call GetValue and SetValue directly and skip these wrappers, so logic added
        /// to them will not run on binding updates.
        /// </summary>
        public String DisplaySelectedNetworksCount
        {
            get { return (String)GetValue(DisplaySelectedNetworksCountProperty); }
            set { SetValue(DisplaySelectedNetworksCountProperty, value); }
        }

        public ICommand SelectTrustedNetworksCommand
        {
            get { return (ICommand)GetValue(SelectTrustedNetworksCommandProperty); }
            set { SetValue(SelectTrustedNetworksCommandProperty, value); }
        }

        public Boolean UseOwnNetworkFilter
        {
            get { return (Boolean)GetValue(UseOwnNetworkFilterProperty); }
            set { SetValue(UseOwnNetworkFilterProperty, value); }
        }

        public Boolean UseTrustedNetworksFilter
        {
            get { return (Boolean)GetValue(UseTrustedNetworksFilterProperty); }
            set { SetValue(UseTrustedNetworksFilterProperty, value); }
        }

        #endregion Свойства
    }
}
