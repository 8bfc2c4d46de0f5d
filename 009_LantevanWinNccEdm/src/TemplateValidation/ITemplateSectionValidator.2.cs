namespace Lantevan.WinNcc.Edm.TemplateValidation
{
    using Lantevan.WinNcc.Contracts.Templates;

    /// <summary>
    /// Validates one template section and returns the result; findings are not thrown.
    /// </summary>
    public interface ITemplateSectionValidator
    {
        TemplateValidationResult Validate(TemplateSection section);
    }
}
