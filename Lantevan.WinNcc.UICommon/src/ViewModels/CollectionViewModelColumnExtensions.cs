/*
 * Sets up grid columns for two selection dialogs by matching each column's name against fixed
 * lists. Each method walks every column once. A name in the invisible list gets the invisible
 * state; otherwise, a name in the hidden list gets the hidden state; names in neither list are
 * left unchanged. A final per-column name check applies one extra adjustment after the state is
 * set.
 */
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Содержит настройки колонок для моделей, используемых в модальных окнах выбора.
	/// </summary>
	public static class CollectionViewModelColumnExtensions
	{
		/// <summary>
		/// Настройка колонок для модального окна выбора координаторов.
		/// </summary>
		/// <param name="columns">Колонки.</param>
		public static void SetChooseCoordinatorsColumnsDelegate(ColumnModelCollection columns)
		{
			var hiddenColumNames = new[] 
			{
				"ObjectDescription",
				"InnerNetworkId"
			};

			var invisibleColumnNames = new[]
			{
				"ReadableLastStateChange",
				"ReadableSummaryKeyInfoState",
				"TunnelsCount",
				"NetworkName",
				"NodeType",
				"SoftwareUpdateType",
				"SoftwareUpdateVersion",
				"SoftwareUpdateStatus",
				"SoftwareUpdateStatusDate"
			};

			foreach (GridColumnModel column in columns)
			{
				// Invisible is tested first, so a name placed in both lists would only become
				// invisible.
				if (invisibleColumnNames.Contains(column.Name))
				{
					column.SetInvisibleState();
				}
				else if (hiddenColumNames.Contains(column.Name))
				{
					column.SetHiddenState();
				}

				// This check is independent of the state branch above and runs for every column.
				if (column.Name.Equals("ObjectName"))
				{
					column.TemplateName = "CoordinatorInWorkstationDetails";
				}
			}
		}

		/// <summary>
		/// Настройка колонок для выбора координаторов с сетевыми узлами.
		/// </summary>
		/// <param name="columns">Колонки.</param>
		public static void SetChooseNetworkNodesColumnsDelegate(IEnumerable<GridColumnModel> columns)
		{
			var hiddenColumNames = new[] 
			{
				"ObjectDescription",
				"InnerNetworkId"
			};

			var invisibleColumnNames = new[]
			{
				"ReadableLastStateChange",
				"ReadableSummaryKeyInfoState",
				"TunnelsCount",
				"NetworkName",
				"SoftwareUpdateType",
				"SoftwareUpdateVersion",
				"SoftwareUpdateStatus",
				"SoftwareUpdateStatusDate"
			};

			foreach (GridColumnModel column in columns)
			{
				if (invisibleColumnNames.Contains(column.Name))
				{
					column.SetInvisibleState();
				}
				else if (hiddenColumNames.Contains(column.Name))
				{
					column.SetHiddenState();
				}

				// Unlike in the coordinator variant, NodeType is in neither list here, so this
				// line forces it visible whatever its earlier value.
				if (column.Name.Equals("NodeType"))
				{
					column.IsVisible = true;
				}
			}
		}
	}
}
