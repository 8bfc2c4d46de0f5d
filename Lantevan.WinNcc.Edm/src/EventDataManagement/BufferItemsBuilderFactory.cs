/*
 * Maps a changed entity to the builders that turn its state entry into event buffer items. Nothing
 * is produced when the event type is None. An object builder is produced unless the change is
 * association-only, and then one builder follows for each qualifying association, chosen by its
 * relation type. The sequence is lazy, so the exception for an unknown relation type appears only
 * when that association is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
	static class BufferItemsBuilderFactory
	{
		public static IEnumerable<IBufferItemsBuilder> CreateBufferItemsBuilder(INccEntity2 entity)
		{
			if (entity.EntityStateEntry.EventType == DomainEventType.None)
			{
				yield break;
			}

			if (entity.EntityStateEntry.EventType != DomainEventType.AssociationChanged)
			{
				yield return new ObjectBufferItemBuilder(entity);
			}

			foreach (var pair in entity.EntityStateEntry.Associations.Where(p => CanCreateBuilder(entity, p)))
			{
				yield return CreateAssociativeBufferItemsBuilder(pair);
			}
		}

		private static bool CanCreateBuilder(INccEntity2 entity, AssociationInfo association)
		{
			// Filters out only cipher-machine user-group associations between two network nodes;
			// for example, the same association type with a non-node right side still gets a
			// builder.
			return association.AssociationType != AssociationType.CiphermachineUserGroup || !(entity is NetworkNode) ||
				!(association.Rigth is NetworkNode);
		}

		private static IBufferItemsBuilder CreateAssociativeBufferItemsBuilder(AssociationInfo associationInfo)
		{
			switch (associationInfo.RelationType)
			{
				case RelationType.OneToOne:
					return new OneToOneBufferItemsBuilder(associationInfo);
				case RelationType.ManyToOne:
					return new ManyToOneBufferItemsBuilder(associationInfo);
				case RelationType.ManyToMany:
					return new ManyToManyBufferItemsBuilder(associationInfo);
			}
			throw new ArgumentException(string.Format("Неизвестный тип связи: {0}.", associationInfo.RelationType));
		}
	}
}
