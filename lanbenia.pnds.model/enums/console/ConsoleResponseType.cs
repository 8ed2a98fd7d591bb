namespace lanbenia.pnds.model.enums.console
{
    /// <summary>
    /// Kind of a console reply; the console prefixes warnings and errors.
    /// </summary>
    public enum ConsoleResponseType
    {
        DEFAULT,
        WARNING,
        ERROR
    }
}
