/*
 * Edits a template object in a tabbed properties view: one general tab plus one tab for each
 * section stored in the template's XML content. That XML in DtoProxy.TemplateContent is the shared
 * state; the add and delete commands deserialize it, change the Template, write it back, and then
 * rebuild the command list so the add menu follows the template's current sections. Saving lets
 * every child prepare, overwrites the template's sections with the children's section values, and
 * sends the DTO to the service. The constructor fills the section-type map before building
 * commands and tabs, because both read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    [ObjectOperationModel("TemplateProperties",
    ObjectType = typeof(TemplateContainerDto),
    OperationType = OperationType.Edit,
    ImageName = "imgTemplate")]
    public class TemplateDetailsViewModel : TabbedViewModel
    {
        /// <summary>
        /// Maps a section type to its tab title and view model type. Types not in the map get a
        /// plain TemplateSectionViewModel and no add command. Both firewall section types share one
        /// title and view model type.
        /// </summary>
        private readonly IDictionary<TemplateSectionType, Tuple<string, Type>> viewModelsTypes = new Dictionary<TemplateSectionType, Tuple<string, Type>>();

        public TemplateDetailsViewModel(IModelContext<BaseDto> model) : base(model)
        {
            viewModelsTypes[TemplateSectionType.Coordinator] = new Tuple<string, Type>(Resources.NodeCoordinator, typeof(CoordinatorForWorkstationTemplateSectionViewModel));
            viewModelsTypes[TemplateSectionType.IPServer] = new Tuple<string, Type>(Resources.ServerIPAddress, typeof(IPAddressesServerForWorkstationTemplateSectionViewModel));
            viewModelsTypes[TemplateSectionType.Name] = new Tuple<string, Type>(Resources.NodesNaming, typeof(TemplateNodeNameViewModel));
            viewModelsTypes[TemplateSectionType.Roles] = new Tuple<string, Type>(Resources.RolesOfNodes, typeof(TemplateRolesViewModel));
            viewModelsTypes[TemplateSectionType.TunnelIPRange] = new Tuple<string, Type>(Resources.Tunnelling, typeof(TunnellingTemplateSectionViewModel));
            viewModelsTypes[TemplateSectionType.EndpointFirewallSettings] = new Tuple<string, Type>(Resources.Firewall, typeof(FirewallTemplateSectionViewModel));
            viewModelsTypes[TemplateSectionType.FirewallSettings] = new Tuple<string, Type>(Resources.Firewall, typeof(FirewallTemplateSectionViewModel));
            viewModelsTypes[TemplateSectionType.DnsServers] = new Tuple<string, Type>(Resources.DnsServers, typeof(DnsServersTemplateSectionViewModel));
            viewModelsTypes[TemplateSectionType.WinsServers] = new Tuple<string, Type>(Resources.WinsServers, typeof(WinsServersTemplateSectionViewModel));

            InitCommands();
            InitSections();
            // Dirty state combines the base change tracking with the local IsDirty flag that the
            // add and delete commands set.
            CheckIsDirty = () => HasChanges();
        }

        /// <summary>
        /// Set by the add and delete commands and cleared after a save.
        /// </summary>
        public override bool IsDirty { get; set; }

        public override bool HasChanges()
        {
            return base.HasChanges() || IsDirty;
        }

        public override SaveDataResult SaveData()
        {
            // The template is reparsed from the current XML, so sections added or removed through
            // the commands since loading are kept.
            Template template = TemplateSerializer.FromXml(DtoProxy.TemplateContent);
            Children.ForEach(x => x.PrepareToSave());
            // Select is lazy and is enumerated inside OverwriteSections, so it reads the section
            // values after every child has run PrepareToSave.
            var sections = Children.OfType<TemplateSectionViewModel>().Select(s => s.Context.Value);
            template.OverwriteSections(sections);
            DtoProxy.TemplateContent = TemplateSerializer.ToXml(template);
            DtoProxy.Name = DtoProxy.Name.Trim();

            // The whole DTO goes in a one-item list. The dirty flags below are cleared whatever
            // this call returns.
            var result = ViewModel.service.ModifyObjects(new List<BaseDto> {Context.Value});

            foreach (var child in Children.OfType<TemplateSectionViewModel>())
            {
                child.IsDirty = false;
            }
            IsDirty = false;

            return new SaveDataResult(result);
        }

        private void AddSection(TemplateSection section)
        {
            var context = new ContextForTemplateSection(section);
            // Syncs the new section context with the container DTO before the tab is built on it.
            context.UpdateSource(Context.Value as TemplateContainerDto);

            var sectionViewModel = GetTemplateSectionViewModel(context);
            sectionViewModel.HelpTopicIdentifier = "Properties_Template_All_Options.htm";

            AddChildView(sectionViewModel);
            // Rebuilds the commands from the template's XML, so the add menu reflects this
            // section. During InitSections this runs once per stored section.
            InitCommands();
            Notify(() => Children);
        }

        private TemplateSectionViewModel CreateTemplateSectionViewModel(TemplateSectionType sectionType, ContextForTemplateSection context)
        {
            // The indexer throws for unmapped types, so callers check ContainsKey first.
            var sectionViewModelType = viewModelsTypes[sectionType].Item2;
            // The mapped type needs a public constructor that takes the section context as its
            // only argument.
            var sectionViewModel = Activator.CreateInstance(sectionViewModelType, context) as TemplateSectionViewModel;
            sectionViewModel.Name = viewModelsTypes[sectionType].Item1;

            return sectionViewModel;
        }

        private IEnumerable<ICommandBase> GetCommandsForSections()
        {
            // This parse only decides which add commands exist. InitCommands forces the iterator
            // with ToArray, so it runs when the commands are built.
            Template template = TemplateSerializer.FromXml(DtoProxy.TemplateContent);
            foreach (var section in template.GetAvailableSections().ToArray())
            {
                if (viewModelsTypes.ContainsKey(section))
                {
                    var command = new DelegateCommand {Name = viewModelsTypes[section].Item1};
                    // The section instance is created here and captured by the closure, so running
                    // the command adds this exact object.
                    var innerSection = Template.CreateSection(section);
                    command.ExecuteDelegate = o =>
                    {
                        // Reparses at run time because the XML may have changed since this command
                        // was built.
                        var currentTemplate = TemplateSerializer.FromXml(DtoProxy.TemplateContent);
                        currentTemplate.AddSection(innerSection);
                        DtoProxy.TemplateContent = TemplateSerializer.ToXml(currentTemplate);

                        // The XML is updated first, so the InitCommands call inside AddSection
                        // sees the new section.
                        AddSection(innerSection);

                        IsDirty = true;
                        Notify(() => IsDirty);
                    };
                    yield return command;
                }
            }
        }

        private TemplateSectionViewModel GetTemplateSectionViewModel(ContextForTemplateSection context)
        {
            var sectionType = context.Value.SectionType;
            var defaultVM = new TemplateSectionViewModel(context);
            // A default view model is built every time but is used only for types missing from the
            // map.
            var sectionVM = viewModelsTypes.ContainsKey(sectionType) ? CreateTemplateSectionViewModel(sectionType, context) : defaultVM;
            // "Rest" keeps section tabs apart from the general tab in the "Common" group.
            sectionVM.GroupName = "Rest";

            return sectionVM;
        }

        private void InitCommands()
        {
            // A new list replaces the old one, discarding commands that captured earlier section
            // instances.
            Commands = new List<System.Windows.Input.ICommand>();

            // Wraps one add command for each available mapped section type. OverflowText supplies
            // the text for when there is nothing to add.
            var sectionsCommand = new ProxyCommand(GetCommandsForSections().ToArray()) {Name = Resources.AddAttributes};
            sectionsCommand.OverflowText = Resources.NoAttributesToAdd;
            sectionsCommand.FitToContent = true;
            Commands.Add(sectionsCommand);

            var deleteCommand = new DelegateCommand {Name = Resources.delete, ParameterType = CommandParameterType.SingleValue};

            // Enabled only when the parameter is a TemplateSection.
            deleteCommand.CanExecuteDelegate = o => o is TemplateSection;

            deleteCommand.ExecuteDelegate = o =>
                                            {
                                                var section = o as TemplateSection;

                                                Template template = TemplateSerializer.FromXml(DtoProxy.TemplateContent);
                                                var message = new MessageBoxViewModel
                                                                  {
                                                                      ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                                                                      Message = Resources.SelectedTemplateAttributeWillBeDeleted,
                                                                      ShowAdditionalInfo = false,
                                                                      YesButtonText = Resources.delete2,
                                                                      IsCancelButtonVisible = true,
                                                                      IsNoButtonVisible = false
                                                                  };

                                                var dialogResult = CustomMessageBox.Show(message, 400);

                                                // A false or null dialog result, such as Cancel,
                                                // leaves the template and tabs unchanged.
                                                if (dialogResult != true)
                                                {
                                                    return;
                                                }

                                                // Removal is by section type, not by the instance
                                                // passed in.
                                                template.RemoveSection(section.SectionType);
                                                DtoProxy.TemplateContent = TemplateSerializer.ToXml(template);

                                                // Finds the first tab whose section has the same
                                                // type. Its removal updates the view through the
                                                // Children notification.
                                                var sectionForRemove = Children.OfType<TemplateSectionViewModel>().FirstOrDefault(m => m.GetContext<TemplateSection>().Value.SectionType == section.SectionType);

                                                Children.Remove(sectionForRemove);

                                                Notify(() => Children);

                                                // Rebuilds the add menu so it reflects the removal.
                                                // Unlike the add command, IsDirty is set here
                                                // without a Notify call.
                                                InitCommands();
                                                IsDirty = true;
                                            };

            Commands.Add(deleteCommand);

            Notify(() => Commands);
        }

        private void InitSections()
        {
            // The general tab is bound to the whole container context and added first, so it comes
            // before every section tab.
            var generalSection = new GeneralTemplateSectionViewModel(Context) {GroupName = "Common"};
            generalSection.Description = Resources.CommonTemplateParameters;
            generalSection.Name = Resources.MainProperties;
            generalSection.HelpTopicIdentifier = "Properties_Template_All_Options.htm";

            Children.Add(generalSection);


            Template template = TemplateSerializer.FromXml(DtoProxy.TemplateContent);

            // Each stored section gets a tab, in the template's own order.
            foreach (var section in template.Sections)
            {
                AddSection(section);
            }
        }
    }
}
