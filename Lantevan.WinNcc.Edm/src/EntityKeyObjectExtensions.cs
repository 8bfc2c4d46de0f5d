/*
 * Extension helpers that change an entity's association collections and log the change, plus type
 * checks that look past NHibernate proxies. Add and Remove take a delegate that picks the
 * collection off the target, edit it, then record an Added or Deleted event in the target's
 * EntityStateEntry; AddEvent records the event alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Extensions;

namespace Lantevan.WinNcc.Edm
{
	public static class EntityKeyObjectExtensions
	{
		public static void Add<TTarget, TItem>(this TTarget value, Func<TTarget, ICollection<TItem>> collection, TItem item,
			AssociationType associationType, RelationType relationType)
			where TTarget : INccEntity2
			where TItem : INccEntity2
		{
			// The collection changes first, so if Add throws, no event is logged.
			collection(value).Add(item);

			value.EntityStateEntry.Add(value, 
										item, 
										associationType,
										relationType,
										DomainEventType.Added);
		}

		public static void AddEvent<TTarget, TItem>(this TTarget value, TItem item, AssociationType associationType,
			RelationType relationType)
			where TTarget : INccEntity2
			where TItem : INccEntity2
		{
			value.EntityStateEntry.Add(value, item, associationType, relationType, DomainEventType.Added);
		}

		public static bool IsType<TResult>(this EntityKeyObject entityKeyObject)
			where TResult : EntityKeyObject
		{
			// Tests the unproxied class, so a proxy whose real class derives from TResult still
			// matches.
			return typeof (TResult).IsAssignableFrom(entityKeyObject.GetRealType());
		}

		public static IEnumerable<TResult> OfRealType<TResult>(this IEnumerable<EntityKeyObject> sources)
			where TResult : EntityKeyObject
		{
			// This runs lazily: filtering and unwrapping happen only as the result is enumerated.
			foreach (var source in sources.Where(x => x.IsType<TResult>()))
			{
				var entityKeyObject = source;
				yield return entityKeyObject.UnwrapProxy<TResult>();
			}
		}

		public static void Remove<TTarget, TItem>(this TTarget value, Func<TTarget, ICollection<TItem>> collection, TItem item,
			AssociationType associationType, RelationType relationType)
			where TTarget : INccEntity2
			where TItem : INccEntity2
		{
			var result = collection(value).Remove(item);

			// A Deleted event is logged only if an item was actually removed; an absent item
			// leaves no event.
			if (result)
			{

				value.EntityStateEntry.Add(value,
											item,
											associationType,
											relationType,
											DomainEventType.Deleted);
			}
		}

		public static TResult UnwrapProxy<TResult>(this EntityKeyObject entityKeyObject)
			where TResult : EntityKeyObject
		{
			// The cast is on Self rather than the object itself, and it throws
			// InvalidCastException when Self is not a TResult.
			return (TResult) entityKeyObject.Self;
		}
	}
}
