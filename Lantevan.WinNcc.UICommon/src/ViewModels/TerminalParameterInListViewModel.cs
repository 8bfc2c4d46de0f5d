/*
 * Wraps one TerminalParameter for display and editing in a list. It exposes name and value columns
 * with change notification, and validates them through the column indexer. A copy of the name and
 * value taken at construction lets IsModified tell whether anything has changed since then.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Внешний интерфейс для терминального параметра
	/// </summary>
	public class TerminalParameterInListViewModel : BaseViewModel<TerminalParameter>
	{
		#region Private fields

		/// <summary>
		/// Запрещённые имена параметров
		/// </summary>
		private readonly IEnumerable<string> restrictedNames;

		/// <summary>
		/// A separate object, so edits through ParameterName and Value do not alter it.
		/// </summary>
		private TerminalParameter oldParameter;

		#endregion Private fields

		#region Constructors

		public TerminalParameterInListViewModel(TerminalParameter parameter, IEnumerable<string> restrictedNames = null)
			: base(new ModelContextBase<TerminalParameter>(parameter))
		{
			this.restrictedNames = restrictedNames;
			// The parameter must not be null, because its members are read here.
			this.oldParameter = new TerminalParameter { Name = parameter.Name, Value = parameter.Value };
		}

		#endregion Constructors

		#region Public properties

		/// <summary>
		/// The same 50-character limit applies to both the name and the value.
		/// </summary>
		public int MaxLength
		{
			get { return 50; }
		}

		[Column("Parameter", IsVisible = true, DisplayIndex = 1, CanChangeVisibility = false)]
		public string ParameterName
		{
			get { return this.Context.Value.Name; }
			set
			{
				this.Context.Value.Name = value;

				this.Notify("ParameterName");
			}
		}

		[Column("Value", IsVisible = true, DisplayIndex = 2, CanChangeVisibility = false)]
		public string Value
		{
			get { return this.Context.Value.Value; }
			set
			{
				this.Context.Value.Value = value;

				this.Notify("Value");
			}
		}

		#endregion Public properties

		#region Public methods

		/// <summary>
		/// Returns the first failing rule's message for the named column, or null when the column
		/// is valid. Any other column name is never validated. Name checks run in order: blank, too
		/// long, restricted. For example, "   " fails as blank, and a 51-character name fails on
		/// length.
		/// </summary>
		public override string this[string columnName]
		{
			get
			{
				if (columnName == "ParameterName")
				{
					if (string.IsNullOrWhiteSpace(this.ParameterName))
					{
						// Имя параметра не может быть пустым
						return Resources.ParameterNameCantBeEmpty;
					}

					if (this.ParameterName.Length > this.MaxLength)
					{
						// Имя параметра не должно превышать {0} символ(а/ов)
						return string.Format(Resources.parameterNameLengthExceeds, this.MaxLength);
					}

					// The restricted names are matched with default, case-sensitive string
					// equality, and only when a list was given.
					if (this.restrictedNames != null && this.restrictedNames.Contains(this.ParameterName))
					{
						// Имя параметра не разрешено
						return Resources.ForbiddenParameterName;
					}
				}

				if (columnName == "Value")
				{
					if (string.IsNullOrWhiteSpace(this.Value))
					{
						// Значение параметра не может быть пустым
						return Resources.ParameterValueCantBeEmpty;
					}

					if (this.Value.Length > this.MaxLength)
					{
						// Значение параметра не должно превышать {0} символ(а/ов)
						return string.Format(Resources.parameterValueLengthExceeds, this.MaxLength);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Признак, указывающий, что параметр редактируется
		/// </summary>
		public bool IsModified()
		{
			// True if either field differs from the construction-time copy, using ordinal
			// comparison.
			return this.oldParameter.Value != this.Value 
				|| this.oldParameter.Name != this.ParameterName;
		}
		#endregion Public methods
	}
}
