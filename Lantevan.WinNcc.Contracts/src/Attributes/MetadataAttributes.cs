/*
 * Declares attributes for enum fields. MainAuditEventAttribute ties a field to an audit event's
 * object type, association and event type. The software update attributes tie a field to a node
 * type and a registration flag, plus either task groups or task numbers. Both update attributes
 * share the node type and the flag through a common base class.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class MainAuditEventAttribute : Attribute
	{
		/// <summary>
		/// In this three-argument form the source object type is copied from eventObjectType, so
		/// both properties hold the same value.
		/// </summary>
		public MainAuditEventAttribute(DomainModel eventObjectType, AssociationType associationType, DomainEventType domainEventType)
		{
			AssociationType = associationType;
			EventObjectType = eventObjectType;
			DomainEventType = domainEventType;
			SourceEventObjectType = eventObjectType;
		}

		/// <summary>
		/// In this four-argument form the source type is set on its own. For example, (A, x, y, B)
		/// gives EventObjectType A and SourceEventObjectType B.
		/// </summary>
		public MainAuditEventAttribute(DomainModel eventObjectType, AssociationType associationType, DomainEventType domainEventType, DomainModel sourceEventObjectType)
		{
			AssociationType = associationType;
			EventObjectType = eventObjectType;
			DomainEventType = domainEventType;
			SourceEventObjectType = sourceEventObjectType;
		}

		public AssociationType AssociationType { get; private set; }
		public DomainEventType DomainEventType { get; private set; }
		public DomainModel EventObjectType { get; private set; }
		public DomainModel SourceEventObjectType { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SoftwareUpdateTypeBaseAttribute : Attribute
	{
		public SoftwareUpdateTypeBaseAttribute(SoftwareUpdateNetworkNodeType networkNodeType, bool isRegistered)
		{
			NetworkNodeType = networkNodeType;
			IsRegistered = isRegistered;
		}

		public bool IsRegistered { get; set; }

		public SoftwareUpdateNetworkNodeType NetworkNodeType { get; set; }
	}

	/// <summary>
	/// AttributeUsage is inherited from the base, so this attribute also targets fields and is
	/// repeatable. Because the argument is a params array, a usage with no groups yields an empty
	/// array, not null.
	/// </summary>
	public class SoftwareUpdateTypeGroupAttribute : SoftwareUpdateTypeBaseAttribute
	{
		public SoftwareUpdateTypeGroupAttribute(SoftwareUpdateNetworkNodeType networkNodeType, bool isRegistered, 
			params AppliedTaskGroup[] appliedTaskGroup) : base(networkNodeType, isRegistered)
		{
			AppliedTaskGroup = appliedTaskGroup;
		}

		public AppliedTaskGroup[] AppliedTaskGroup { get; set; }
	}

	/// <summary>
	/// ConsiderAllTasks defaults to false. appliedTaskNumbers is a plain array, so each usage must
	/// pass it explicitly.
	/// </summary>
	public class SoftwareUpdateTypeTaskAttribute : SoftwareUpdateTypeBaseAttribute
	{
		public SoftwareUpdateTypeTaskAttribute(SoftwareUpdateNetworkNodeType networkNodeType, bool isRegistered,
			AppliedTaskNumber[] appliedTaskNumbers, bool considerAllTasks = false) : base(networkNodeType, isRegistered)
		{
			AppliedTaskNumbers = appliedTaskNumbers;
			ConsiderAllTasks = considerAllTasks;
		}

		public AppliedTaskNumber[] AppliedTaskNumbers { get; set; }

		public bool ConsiderAllTasks { get; set; }
	}
}
