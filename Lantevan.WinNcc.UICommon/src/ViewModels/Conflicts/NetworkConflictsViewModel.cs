/*
 * Supplies the explanation and summary texts for a conflict check with no dictionary or import
 * wording. The base-class flags for error and incomplete-data conflicts select one of three
 * resource pairs, and null is returned when no case matches.
 */
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts
{
	/// <summary>
	/// поиск конфликтов при создании словарей.
	/// </summary>
	public class NetworkConflictsViewModel : ConflictsViewModel
  {
    #region Constructor

    /// <summary>
    /// конструктор.
    /// </summary>
    public NetworkConflictsViewModel()
    {
    }

    #endregion

    #region Overrides of ConflictsViewModel

    protected override string GetOperationExplanation()
    {
      // Checked in the same order as the other conflict view models: errors only, then both, then
      // incomplete data only.
      if (HasErrorConflicts == true && HasIncompleteConflicts == false)
      {
        return Resources.ResolveConflictsBeforeCreatingDictionaries3;
      }
      if (HasErrorConflicts == true && HasIncompleteConflicts == true)
      {
        return Resources.ResolveConflictsAndCompleteData;
      }
      if (HasIncompleteConflicts == true && HasErrorConflicts == false)
      {
        return Resources.CompleteDataForCorrectNetworkWork;
      }
      return null;
    }

    protected override string GetOperationMessage()
    {
      if (HasErrorConflicts == true && HasIncompleteConflicts == false)
      {
        return Resources.ConflictsFound;
      }
      if (HasErrorConflicts == true && HasIncompleteConflicts == true)
      {
        return Resources.ConflictsAndImcompleteDataFound;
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
