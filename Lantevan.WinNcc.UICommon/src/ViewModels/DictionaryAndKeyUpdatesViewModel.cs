using System;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// представление модели рассылки составных словарей в сети vipNet и ключевой информации.
	/// </summary>
	/// <remarks>
	/// Представление имеет шаблон SendDictionaryAndKeyUpdatesToAllNodesTemplate.
	/// По умолчанию время обновления равно текущим дате и времени плюс один день.
	/// </remarks>
	public class DictionaryAndKeyUpdatesViewModel : ViewModel
  {
    #region Fields
    /// <summary>
    /// флаг задержки рассылки обновлений.
    /// </summary>
    private bool delayUpdate;

    /// <summary>
    /// время обновления.
    /// </summary>
    private DateTime updateTime;

    #endregion

    #region Constructor

		/// <summary>
		/// конструктор.
		/// </summary>
		public DictionaryAndKeyUpdatesViewModel()
    {
			ViewModelTemplate = "SendDictionaryAndKeyUpdatesToAllNodesTemplate";
      // Default schedule is exactly one day from the moment the model is created, in local time.
      UpdateTime = DateTime.Now + TimeSpan.FromDays(1);
		}

    #endregion

    #region Properties

    /// <summary>
    /// флаг необходимости задержки обновлений.
    /// </summary>
    public bool DelayUpdate
    {
      get { return delayUpdate; }
      set
      {
        delayUpdate = value;
        Notify("DelayUpdate");
      }
    }

    /// <summary>
    /// время обновления.
    /// </summary>
    public DateTime UpdateTime
    {
      get { return updateTime; }
      set
      {
        updateTime = value;
        Notify("UpdateTime");
      }
    }
    #endregion

	}
}
