namespace Lantevan.WinNcc.Tests.Edm
{
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Edm.TemplateValidation;
    using Xunit;

    public class TemplateValidationTests
    {
        /// <summary>
        /// A 20-character prefix with a 23-character postfix (43 in all) passes and with a
        /// 24-character postfix (44) fails. A null CoordinatorId fails the coordinator section.
        /// </summary>
        [Theory]
        [InlineData("01234567890123456789", "01234567890123456789012", 7, true, true)]
        [InlineData("01234567890123456789", "012345678901234567890123", 7, false, true)]
        [InlineData("a", "b", null, true, false)]
        public void ChecksNameMaskLengthAndServerAddress(string prefix, string postfix, int? coordinatorId, bool nameValid, bool serverValid)
        {
            var template = new Template(Lantevan.WinNcc.Contracts.Enumerations.TemplateNodeType.Workstation);
            var name = (NameSection)Template.CreateSection(TemplateSectionType.Name);
            name.MaskPrefix = prefix;
            name.MaskPostfix = postfix;
            template.AddSection(name);
            var server = (CoordinatorSection)Template.CreateSection(TemplateSectionType.Coordinator);
            server.CoordinatorId = coordinatorId;
            template.AddSection(server);

            var results = new TemplateValidator().Validate(template).ToList();

            Assert.Equal(nameValid, results.Single(x => x.SectionType == TemplateSectionType.Name).Success);
            Assert.Equal(serverValid, results.Single(x => x.SectionType == TemplateSectionType.Coordinator).Success);
        }
    }
}
