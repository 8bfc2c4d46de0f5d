namespace Lantevan.WinNcc.Tests.UICommon
{
    using System.Linq;
    using System.Reflection;
    using Lantevan.WinNcc.Core.Localization;
    using Lantevan.WinNcc.UICommon.Properties;
    using Xunit;

    /// <summary>
    /// Тексты команд и окон клиента: строки .resx, шаблоны
    /// форматирования и множественного числа. Сами команды и окна требуют WPF, которого нет под Mono.
    /// </summary>
    public class CommandsResourcesTests
    {
        [Fact]
        public void EveryResourceKeyHasText()
        {
            // A generated property is null when its key has no text in the resources, so any name
            // listed here is an empty key.
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name)
                .ToList();

            Assert.Empty(missing);
        }

        [Fact]
        public void PluralResourcesHaveThreeForms()
        {
            var manager = new RussianLocalizationManager();
            // Only string properties whose name contains "Plural" are taken as plural patterns.
            // Any key named that way must hold exactly three forms.
            foreach (var property in typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                         .Where(p => p.PropertyType == typeof(string) && p.Name.Contains("Plural")))
            {
                // GetPlural throws for a pattern that does not have exactly three forms.
                manager.GetPlural(5, (string)property.GetValue(null));
            }

            // Russian forms: 1 takes the first form, 3 the second, and 11 the third, although 11
            // ends in 1.
            Assert.Equal("группа узлов", manager.GetPlural(1, Resources.NetworkGroupPlural));
            Assert.Equal("группы узлов", manager.GetPlural(3, Resources.NetworkGroupPlural));
            Assert.Equal("групп узлов", manager.GetPlural(11, Resources.NetworkGroupPlural));
        }

        [Theory]
        [InlineData("ExportCreatedFor", 3)]
        [InlineData("Error2", 3)]
        [InlineData("IncompleteInformationAboutNetworkNode", 2)]
        [InlineData("NetworkInteractionOfNetwork", 2)]
        [InlineData("IncorrectBuildVersion", 1)]
        public void FormatTextsTakeTheirCallersArguments(string key, int argumentCount)
        {
            // The arguments "#1", "#2" … are distinct so each can be found in the output. A
            // placeholder index past the count makes string.Format throw, and an unused argument
            // fails the Contains check.
            var arguments = Enumerable.Range(1, argumentCount).Select(i => (object)("#" + i)).ToArray();

            string text = string.Format(Resources.ResourceManager.GetString(key), arguments);

            Assert.DoesNotContain("{", text);
            Assert.All(arguments, argument => Assert.Contains((string)argument, text));
        }
    }
}
