/*
 * Resolves a help topic id to a page in the help folder and builds a HelpInfo with its caption,
 * which is the page title or the id when there is no page, and its address. Show makes it current
 * and broadcasts it. LoadHelpTopic pushes the previous current topic onto History, oldest first.
 * HistoryMoveBack returns to an earlier entry and cuts History back to the entries before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight.Messaging;

namespace lanbenia.pnds.service.help
{
    /// <summary>
    /// Help from the HTML pages in the help folder beside the program: topic "x" is the page x.html, and an object
    /// dictionary entry's topic is "od_{index hex}_{subindex hex}". A topic with no page shows index.html.
    /// Each topic made current is broadcast (MvvmLight messenger, token "HelpInfo").
    /// </summary>
    public class HelpService : IHelpService
    {
        private const string StartPage = "index.html";

        /// <summary>
        /// Example: "od_2500_20" gives OdIndex 0x2500 and OdSubIndex 0x20; other topics leave both
        /// at 0.
        /// </summary>
        private static readonly Regex OdTopic = new Regex("^od_([0-9A-Fa-f]{1,4})_([0-9A-Fa-f]{1,2})$");
        private static readonly Regex Title = new Regex("<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly string _helpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help");

        public bool AutoRefreshHelp { get; set; }

        public HelpInfo CurrentHelpInfo { get; private set; }

        public List<HelpInfo> History { get; } = new List<HelpInfo>();

        public string LoadHelpTopic(string topic)
        {
            if (string.IsNullOrEmpty(topic))
            {
                History.Clear();
                CurrentHelpInfo = null;
                return null;
            }

            // An id with characters not allowed in file names gets no page, so it shows the start
            // page with the id as its caption.
            string page = topic.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 ? Path.Combine(_helpFolder, topic + ".html") : null;
            bool found = page != null && File.Exists(page);
            // A page found without a title tag gets an empty caption, because the failed match
            // yields an empty group.
            var info = new HelpInfo
            {
                Topic = topic,
                Caption = found ? Title.Match(File.ReadAllText(page)).Groups[1].Value.Trim() : topic,
                Address = new Uri(found ? page : Path.Combine(_helpFolder, StartPage)).AbsoluteUri
            };

            Match od = OdTopic.Match(topic);
            if (od.Success)
            {
                info.OdIndex = ushort.Parse(od.Groups[1].Value, NumberStyles.HexNumber);
                info.OdSubIndex = byte.Parse(od.Groups[2].Value, NumberStyles.HexNumber);
            }

            // Loading the current topic again adds nothing to History.
            if (CurrentHelpInfo != null && CurrentHelpInfo.Topic != topic)
            {
                History.Add(CurrentHelpInfo);
            }

            return Show(info);
        }

        public string HistoryMoveBack(int steps)
        {
            if (History.Count == 0)
            {
                return CurrentHelpInfo?.Address;
            }

            // Example: with 5 entries and 2 steps, the target is History[3]; steps above the count
            // stop at the oldest entry, History[0].
            int target = Math.Max(0, History.Count - steps);
            HelpInfo info = History[target];
            // The topic reached and all the entries after it leave History; the topic shown before
            // the move is not kept anywhere.
            History.RemoveRange(target, History.Count - target);
            return Show(info);
        }

        private string Show(HelpInfo info)
        {
            CurrentHelpInfo = info;
            Messenger.Default.Send(info, "HelpInfo");
            return info.Address;
        }
    }
}
