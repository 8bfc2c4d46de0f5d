/*
 * Edits the prefix and postfix that mask node names for a template section. Both values are
 * written straight into Context.Proxy and validated together.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    public class TemplateNodeNameViewModel : TemplateSectionViewModel
    {
        /// <summary>
        /// Matches any single one of * ? : \ / " | &amp; anywhere in the text.
        /// </summary>
        private readonly Regex prefixAndPostfixErrorValidation = new Regex("[*?:\\\\/\"|&]", RegexOptions.Compiled);

        public TemplateNodeNameViewModel(IModelContext<TemplateSection> context) : base(context)
        {
            ViewModelTemplate = "TemplateNodeNameTemplate";
            Description = Resources.NodesNaming;
            // Only edits to Prefix or Postfix mark the section dirty.
            CheckIsDirty = () => ChangedProperties.Intersect(new[] {"Prefix", "Postfix"}).Any();

            var nameSection = Context.Value as NameSection;
            // An empty NameSection gets a default prefix. Other section types cast to null and are
            // left alone.
            if (nameSection != null && nameSection.IsEmpty())
            {
                nameSection.MaskPrefix = Resources.NetworkNode;
            }
        }

        public string Postfix
        {
            get { return Context.Proxy.MaskPostfix; }
            set
            {
                Context.Proxy.MaskPostfix = value;
                Notify("Postfix");
            }
        }

        public string Prefix
        {
            get { return Context.Proxy.MaskPrefix; }
            set
            {
                Context.Proxy.MaskPrefix = value;
                Notify("Prefix");
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "Postfix")
            {
                // The limit covers both parts combined, so either field can report it. For
                // example, a 40-character prefix plus a 4-character postfix totals 44 and fails.
                // Length is checked before the characters, so only the length message shows if
                // both checks fail.
                if (Postfix.Length + Prefix.Length > 43)
                {
                    return Resources.ClientNameLengthCantExceed50Symbols;
                }

                if (prefixAndPostfixErrorValidation.IsMatch(Postfix))
                {
                    return Resources.NameContainsInvalidSymbols;
                }
            }

            if (columnName == "Prefix")
            {
                if (Postfix.Length + Prefix.Length > 43)
                {
                    return Resources.ClientNameLengthCantExceed50Symbols;
                }

                if (prefixAndPostfixErrorValidation.IsMatch(Prefix))
                {
                    return Resources.NameContainsInvalidSymbols;
                }
            }

            // Null means this property has no error.
            return null;
        }
    }
}
