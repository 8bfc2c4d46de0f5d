/*
 * Names the help views a help command can open: topic, contents, index, search.
 */
namespace Lantevan.WinNcc.UICommon.Commands.HelpCommands
{
    public enum HelpNavigator
    {
        Topic,

        TableOfContents,

        Index,

        /// <summary>Поиск по справке (HH_DISPLAY_SEARCH).</summary>
        Find
    }
}
