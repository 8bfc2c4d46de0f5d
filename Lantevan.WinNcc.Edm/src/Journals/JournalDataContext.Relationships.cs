// Схема и связи модели журналов ViPNetJournalsModel (в сгенерированном коде модели они объявлялись
// атрибутами сборки): без них EF не находит сущности журналов и не может связать их между собой.
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects.DataClasses;
using Lantevan.WinNcc.Edm.Journals;

[assembly: EdmSchema]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecordType", RelationshipMultiplicity.One, typeof(EnvelopeRecordType), "EnvelopeRecord", RelationshipMultiplicity.Many, typeof(EnvelopeRecord), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecord", RelationshipMultiplicity.One, typeof(EnvelopeRecord), "EnvelopeRecordContent", RelationshipMultiplicity.Many, typeof(EnvelopeRecordContent), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecord", RelationshipMultiplicity.One, typeof(EnvelopeRecord), "EnvelopeRecordEvent", RelationshipMultiplicity.Many, typeof(EnvelopeRecordEvent), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecord", RelationshipMultiplicity.ZeroOrOne, typeof(EnvelopeRecord), "EnvelopeRecordEvent", RelationshipMultiplicity.Many, typeof(EnvelopeRecordEvent), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_NetworkNodeRecord", "NetworkNodeRecord", RelationshipMultiplicity.One, typeof(NetworkNodeRecord), "EnvelopeRecordEvent", RelationshipMultiplicity.Many, typeof(EnvelopeRecordEvent), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "EnvelopeJournal_EnvelopeRecordType", "EnvelopeJournal", RelationshipMultiplicity.Many, typeof(EnvelopeJournal), "EnvelopeRecordType", RelationshipMultiplicity.Many, typeof(EnvelopeRecordType))]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_ActionRecord_EventType", "EventType", RelationshipMultiplicity.One, typeof(EventType), "ActionRecord", RelationshipMultiplicity.Many, typeof(ActionRecord), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_ActionRecord_EventState", "EventState", RelationshipMultiplicity.One, typeof(EventState), "ActionRecord", RelationshipMultiplicity.Many, typeof(ActionRecord), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_Participant_ActionRecord", "ActionRecord", RelationshipMultiplicity.One, typeof(ActionRecord), "Participant", RelationshipMultiplicity.Many, typeof(Participant), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "FK_EventType_EventGroup", "EventGroup", RelationshipMultiplicity.One, typeof(EventGroup), "EventType", RelationshipMultiplicity.Many, typeof(EventType), true)]
[assembly: EdmRelationship("ViPNetJournalsModel", "ActionJournal_EventGroup", "ActionJournal", RelationshipMultiplicity.Many, typeof(ActionJournal), "EventGroup", RelationshipMultiplicity.Many, typeof(EventGroup))]
