using lanbenia.pnds.model.enums.console;

namespace lanbenia.pnds.model.console
{
    /// <summary>
    /// Reply of the device console to one command.
    /// </summary>
    public class ConsoleResponse
    {
        public string Text { get; set; }

        public ConsoleResponseType Type { get; set; }
    }
}
