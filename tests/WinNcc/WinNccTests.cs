namespace Lantevan.WinNcc.Tests.WinNcc
{
    using System;
    using System.Configuration;
    using System.IO;
    using Lantevan.WinNcc.Core.Localization;
    using Xunit;
    using Resources = Lantevan.WinNcc.WinNcc.Properties.Resources;

    /// <summary>
    /// Правила программы клиента, работающие без WPF: тексты сообщений App и адреса служб в App.config.
    /// Конвертеры, селекторы шаблонов и окна построены на типах PresentationFramework, которого нет под Mono,
    /// поэтому здесь не проверяются.
    /// </summary>
    public class WinNccTests
    {
        [Theory]
        [InlineData(1, "До окончания срока действия лицензии остался 1 день.")]
        [InlineData(3, "До окончания срока действия лицензии осталось 3 дня.")]
        [InlineData(11, "До окончания срока действия лицензии осталось 11 дней.")]
        public void LicenseExpiryMessageAgreesWithTheDayCount(int days, string expected)
        {
            // Built as App.BuildLicenseExpireMessage builds it.
            var manager = new RussianLocalizationManager();
            // The verb form and the noun form both take the same day count, so they agree: 1 gives
            // the first form, 3 the second, and 11 the third.
            var message = string.Format(Resources.LicenseExpirationRemainings,
                manager.GetPlural(days, Resources.RemainsPlural), days, manager.GetPlural(days, Resources.DaysPlural));

            Assert.Equal(expected, message);
        }

        [Theory]
        [InlineData("IncorrectVersionOfServer", 2)]
        [InlineData("ApplicationWillBeClosed2", 2)]
        public void StartupMessagesTakeTheArgumentsAppPasses(string key, int argumentCount)
        {
            var arguments = new object[argumentCount];
            for (var i = 0; i < argumentCount; i++)
            {
                // The markers "<0>", "<1>" are distinct. A placeholder index past argumentCount
                // makes string.Format throw.
                arguments[i] = "<" + i + ">";
            }

            var text = string.Format(Resources.ResourceManager.GetString(key), arguments);

            foreach (var argument in arguments)
            {
                Assert.Contains((string)argument, text);
            }
        }

        [Fact]
        public void ClientAddressesAreTheServersLocalEndpoints()
        {
            var client = OpenConfig("Lantevan.WinNcc.WinNcc");
            var server = OpenConfig("Lantevan.WinNcc.Hosting");

            // The endpoint names the clients of Communication.Client ask ClientConfigurator for.
            foreach (var key in new[] { "DataService", "ModificationService", "AuthenficationService", "NetworkInteractionService",
                                         "ServerStateService", "FileTransferService", "NotificationService", "ConnectionService" })
            {
                // A key missing from the client's App.config gives NullReferenceException here.
                var address = new Uri(client.AppSettings.Settings[key].Value);

                Assert.Equal("net.tcp", address.Scheme);
                Assert.True(address.IsLoopback);
                // The server's "_tcp" value must already be in the form Uri.ToString renders, so
                // the two configs have to be changed together.
                Assert.Equal(server.AppSettings.Settings[key + "_tcp"].Value, address.ToString());
            }
        }

        private static Configuration OpenConfig(string folder)
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the output folder to the one holding the project folder. If none is
            // found, Parent eventually becomes null and the loop throws.
            while (!File.Exists(Path.Combine(directory.FullName, folder, "App.config")))
            {
                directory = directory.Parent;
            }

            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(directory.FullName, folder, "App.config") };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }
}
