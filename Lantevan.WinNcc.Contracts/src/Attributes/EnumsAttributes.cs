/*
 * Declares attributes that attach fixed metadata to enum fields and classes, such as envelope
 * types for a status, tunnel counts, allowed state transitions, import file naming rules, journal
 * categories and package kinds. Every value is set where the attribute is applied and cannot be
 * changed by the field it describes. Several are repeatable, so one field can carry a list of
 * targets, one attribute per item.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Packages;

namespace Lantevan.WinNcc.Contracts.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class EnvelopeStatusDescriptionAttribute : Attribute
	{
		public EnvelopeStatusDescriptionAttribute()
		{
			// Starts as an empty array, so EnvelopeTypes can be enumerated without a null check
			// when a usage does not set it.
			EnvelopeTypes = new EnvelopeType[] {};
		}

		public EnvelopeType[] EnvelopeTypes { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class HwAppliedTaskMetadataAttribute : Attribute
	{
		public int TunnelsCount { get; set; }
	}

	/// <summary>
	/// Applied once per allowed ExportStatus; AllowMultiple lets one status field list several of
	/// them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ExportStatusChangeAttribute : Attribute, IStateChangeAttribute<ExportStatus>
	{
		public ExportStatusChangeAttribute(ExportStatus allowed)
		{
			Allowed = allowed;
		}

		public ExportStatus Allowed { get; private set; }
	}

	/// <summary>
	/// Each instance describes one file; a field may carry several, and IsMandatory tells required
	/// files from optional ones.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class ImportFileTypeAttribute : Attribute
	{
		public string FileNameFormat { get; set; }
		public bool IsMandatory { get; set; }
		public string RegexPatternString { get; set; }
	}

	/// <summary>
	/// Same pattern as ExportStatusChangeAttribute: one attribute per allowed ImportStatus,
	/// repeatable on one field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ImportStatusChangeAttribute : Attribute, IStateChangeAttribute<ImportStatus>
	{
		public ImportStatusChangeAttribute(ImportStatus allowed)
		{
			Allowed = allowed;
		}

		public ImportStatus Allowed { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class JournalCategoryAttribute : Attribute
	{
		public JournalCategoryAttribute(JournalCategory category)
		{
			Category = category;
		}

		public JournalCategory Category { get; private set; }
	}

	/// <summary>
	/// Repeatable and not inherited, so one field can map to several incoming package kinds.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class PackageTypeAttribute : Attribute
	{
		public PackageTypeAttribute(IncomingPackageKind packageType)
		{
			PackageType = packageType;
		}

		public IncomingPackageKind PackageType { get; private set; }
	}
}
