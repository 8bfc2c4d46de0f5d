namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Ключи ресурсов с именами команд, общие для нескольких атрибутов команд.
    /// </summary>
    public static class CommandKeys
    {
        /// <summary>Отправить справочники и ключи.</summary>
        public const string SendDictionaryAndkeys = nameof(Properties.Resources.SendDictionaryAndkeys);
    }
}
