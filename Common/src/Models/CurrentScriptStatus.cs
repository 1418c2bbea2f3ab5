namespace Common.Models
{
    /// <summary>
    /// What happened to a script in the dispensing system since it was last seen.
    /// </summary>
    public enum CurrentScriptStatus
    {
        ADDED = 0,
        CHANGED = 1,
        CANCELLED = 2,
    }
}
