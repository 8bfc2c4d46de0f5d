namespace Lantevan.WinNcc.KcaNotification
{
	using System;

	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Contracts.Settings;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.Workflow;

	/// <summary>
	/// Обработчик события от УКЦ.
	/// </summary>
	public abstract class Kc2KcaEventProcessor : KcaEventProcessorBase
	{
		private readonly ResetDictionaryProcessor resetDictionaryProcessor;

		/// <summary>
		/// Менеджер настроек
		/// </summary>
		private readonly ISettingsManager settingsManager;

		/// <summary>
		/// Позволяет обновить КС2.
		/// </summary>
		/// <param name="settingsSection">Секция в реестре.</param>
		/// <returns>true - при обновлении КС2.</returns>
		protected abstract bool UpdateKc2(SecuritySettingsSection settingsSection);

		/// <summary>
		///     Инициализирует экземпляр типа <see cref="Kc2KcaEventProcessor"/>.
		/// </summary>
		protected Kc2KcaEventProcessor(ISettingsManager settingsManager, ResetDictionaryProcessor resetDictionaryProcessor)
		{
            this.settingsManager = settingsManager;
			this.resetDictionaryProcessor = resetDictionaryProcessor;
		}

		/// <summary>
		///     Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository"> Репозиторий. </param>
		protected override void ProcessEventProtected(KcaToNcc eventToProcess, IEntityRepository repository)
		{
            // A missing security settings section is replaced by a default one, so UpdateKc2 never
            // receives null from this call.
            var securitySettings =
                (SecuritySettingsSection)settingsManager.LoadSettings(SettingsType.Security)
                ?? new SecuritySettingsSection();

            // Settings are saved and the gateway dictionaries reset only when UpdateKc2 reports a
            // change; on false nothing is written.
            if (UpdateKc2(securitySettings))
		    {
                // сохраняем настройки
                settingsManager.SaveSettings(securitySettings);
		        
                // The reset targets gateway nodes only; Guid.Empty is passed as the first
                // argument.
                resetDictionaryProcessor.Execute(
                        Guid.Empty,
                        new[] {NetworkNodeType.Coordinator});
            }
		}
	}
}
