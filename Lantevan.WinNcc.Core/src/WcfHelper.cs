namespace Lantevan.WinNcc.Core
{
    using System;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Security.Tokens;

    /// <summary>
    /// Хелпер для работы с WCF клиентами.
    /// </summary>
    public static class WcfHelper
    {
        /// <summary>
        /// Создает новую привязку на основе входной и устанавливает для нее максимальное смещение тайм-аутов.
        /// </summary>
        /// <param name="binding"> (Входная) привязка для обновления. </param>
        /// <param name="timestamp"> Новое значение таймаута. </param>
        /// <returns> Обновленная привязка. </returns>
        public static Binding UpdateSecurityBindingElement(Binding binding, TimeSpan timestamp)
        {
            // Works on a copy, so the binding passed in is left unchanged.
            var result = new CustomBinding(binding);

            // Only symmetric security is adjusted; for any other binding the copy is returned with
            // its default timeouts.
            var securityBindingElement = result.Elements.Find<SymmetricSecurityBindingElement>();
            if (securityBindingElement != null)
            {
                ResetLocalClientSecuritySettings(securityBindingElement.LocalClientSettings, timestamp);
                ResetLocalServiceSecuritySettings(securityBindingElement.LocalServiceSettings, timestamp);

                // With secure conversation the bootstrap element carries its own client and
                // service settings, so they are updated as well; otherwise the bootstrap exchange
                // would keep the old limits.
                var conversation = securityBindingElement.ProtectionTokenParameters as SecureConversationSecurityTokenParameters;
                if (conversation != null)
                {
                    var bootstrapSecurityBindingElement = conversation.BootstrapSecurityBindingElement;

                    ResetLocalClientSecuritySettings(bootstrapSecurityBindingElement.LocalClientSettings, timestamp);
                    ResetLocalServiceSecuritySettings(bootstrapSecurityBindingElement.LocalServiceSettings, timestamp);
                }
            }

            return result;
        }

        private static void ResetLocalClientSecuritySettings(LocalClientSecuritySettings localClientSettings, TimeSpan timestamp)
        {
            // The same span is used for timestamp validity, clock skew and key rollover. For
            // example, 10 minutes lets messages be up to 10 minutes old and clocks differ by up to
            // 10 minutes.
            localClientSettings.TimestampValidityDuration = timestamp;
            localClientSettings.MaxClockSkew = timestamp;

            localClientSettings.SessionKeyRolloverInterval = timestamp;
            // Renewal is only ever raised, never lowered, so a longer renewal interval that is
            // already set is kept.
            if (localClientSettings.SessionKeyRenewalInterval < timestamp)
            {
                // IMPORTANT: value must be greater or equal to the SessionKeyRolloverInterval.
                localClientSettings.SessionKeyRenewalInterval = timestamp;
            }
        }

        private static void ResetLocalServiceSecuritySettings(LocalServiceSecuritySettings localServiceSettings, TimeSpan timestamp)
        {
            // Mirrors the client settings so both sides accept the same timestamp age and clock
            // skew.
            localServiceSettings.TimestampValidityDuration = timestamp;
            localServiceSettings.MaxClockSkew = timestamp;

            localServiceSettings.SessionKeyRolloverInterval = timestamp;
            if (localServiceSettings.SessionKeyRenewalInterval < timestamp)
            {
                // IMPORTANT: value must be greater or equal to the SessionKeyRolloverInterval.
                localServiceSettings.SessionKeyRenewalInterval = timestamp;
            }
        }
    }
}
