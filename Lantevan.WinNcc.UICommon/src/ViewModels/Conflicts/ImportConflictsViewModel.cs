/*
 * Supplies the explanation and summary texts for a conflict check during data import. The
 * base-class flags for error and incomplete-data conflicts choose one of three resource strings in
 * each method.
 */
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts
{
	/// <summary>
	/// поиск конфликтов при импорте данных.
	/// </summary>
	public class ImportConflictsViewModel : ConflictsViewModel
  {
    #region Overrides of ConflictsViewModel

    protected override string GetOperationExplanation()
    {
      // Tried in order: errors only, errors with incomplete data, incomplete data only. Neither
      // flag set, or any other combination, falls through to null.
      if (HasErrorConflicts == true && HasIncompleteConflicts == false)
      {
        return Resources.ResolveConflictsBeforeImportingData;
      }
      if (HasErrorConflicts == true && HasIncompleteConflicts == true)
      {
        return Resources.ResolveConflictsBeforeImoptingData;
      }
      if (HasIncompleteConflicts == true && HasErrorConflicts == false)
      {
        return Resources.NodesInfoWithIncompleteDataWillNotBeImported;
      }

      return null;
    }

    protected override string GetOperationMessage()
    {
      if (HasErrorConflicts == true && HasIncompleteConflicts == false)
      {
        return Resources.ConflictsCantImportData;
      }
      if (HasErrorConflicts == true && HasIncompleteConflicts == true)
      {
        return Resources.ConflictsAndImcompleteDataCantImportData;
      }
      if (HasIncompleteConflicts == true && HasErrorConflicts == false)
      {
        return Resources.IncompleteDataFound;
      }

      return null;
    }

    #endregion
  }
}
