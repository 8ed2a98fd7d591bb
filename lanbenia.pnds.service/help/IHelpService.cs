using System.Collections.Generic;

namespace lanbenia.pnds.service.help
{
    /// <summary>
    /// Loads help topics and keeps the current topic, the topics shown before it and the auto-refresh flag.
    /// </summary>
    public interface IHelpService
    {
        /// <summary>Whether selecting an entry shows its help at once.</summary>
        bool AutoRefreshHelp { get; set; }

        /// <summary>The topic shown, or null.</summary>
        HelpInfo CurrentHelpInfo { get; }

        /// <summary>The topics shown before the current one, the oldest first.</summary>
        List<HelpInfo> History { get; }

        /// <summary>Makes the topic current and returns its page address; an empty id clears help and returns null.</summary>
        string LoadHelpTopic(string topic);

        /// <summary>Goes back the given number of topics and returns the page address of the topic reached.</summary>
        string HistoryMoveBack(int steps);
    }
}
