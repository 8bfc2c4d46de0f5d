/*
 * Picks the localized texts for a conflict check tied to dictionaries. The base-class flags for
 * error conflicts and incomplete-data conflicts choose the case. The check reason given to the
 * constructor chooses between the sending wording and the creating wording. Both flags and the
 * reason are read on every call, so they must be set before the texts are asked for.
 */
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts
{
	/// <summary>
	/// модель для проверки конфликтов в узлах при отправке для них словарей.
	/// </summary>
	public class DictionaryConflictsViewModel : ConflictsViewModel
  {
    #region Constructor

    /// <summary>
    /// конструктор
    /// </summary>
    /// <param name="checkReason">причина проведения проверки</param>
    public DictionaryConflictsViewModel(ConflictCheckReasonType checkReason)
    {
      // The reason stays as given unless a subclass changes it. In both methods only
      // DictionaryCreate selects the creating texts; every other reason selects the sending texts.
      CheckReason = checkReason;
    }

    #endregion

    #region Properties

    /// <summary>
    /// причина проведения проверки.
    /// </summary>
    public ConflictCheckReasonType CheckReason { get; protected set; }

    #endregion

    #region Overrides of ConflictsViewModel

    /// <summary>
    /// Cases are tried in this order: errors only, errors with incomplete data, incomplete data
    /// only. Any other combination, such as both flags false, gives null.
    /// </summary>
    protected override string GetOperationExplanation()
    {
      if (HasErrorConflicts == true && HasIncompleteConflicts == false)
      {
        if (CheckReason != ConflictCheckReasonType.DictionaryCreate)
        {
          return Resources.ResolveConflictsBeforeSendingDictionaries;
        }
        return Resources.ResolveConflictsBeforeCreatingDictionaries;
      }
      if (HasErrorConflicts == true && HasIncompleteConflicts == true)
      {
        if (CheckReason != ConflictCheckReasonType.DictionaryCreate)
        {
          return Resources.ResolveConflictsBeforeSendingDictionaries2;
        }
        return Resources.ResolveConflictsBeforeCreatingDictionaries2;
      }
      if (HasIncompleteConflicts == true  && HasErrorConflicts == false)
      {
        if (CheckReason != ConflictCheckReasonType.DictionaryCreate)
        {
          return Resources.CantSendDictionariesForNodesWithIncompleteData;
        }
        return Resources.CantCreateDictionariesForNodesWithIncompleteData;
      }
      return null;
    }

    protected override string GetOperationMessage()
    {
      if (HasErrorConflicts == true && HasIncompleteConflicts == false)
      {
        if (CheckReason != ConflictCheckReasonType.DictionaryCreate)
        {
          return Resources.ConflictsCantSendDictionaries;
        }
        return Resources.ConflictsCantCreateDictionaries;
      }
      if (HasErrorConflicts == true  && HasIncompleteConflicts == true)
      {
        if (CheckReason != ConflictCheckReasonType.DictionaryCreate)
        {
          return Resources.ConflictsAndIncompleteDataCantSendDictionaries;
        }
        return Resources.ConflictsAndIncompleteDataCantCreateDictionaries;
      }
      if (HasIncompleteConflicts == true  && HasErrorConflicts == false)
      {
        // The incomplete-only summary is the same for sending and creating, so the check reason is
        // not read here.
        return Resources.IncompleteDataFound;
      }

      return null;
    }

    #endregion
  }
}
