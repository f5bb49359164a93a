namespace gardaLia
{
    /// <summary>The warning shown in the main window's status bar.</summary>
    public enum MainWindowErrorStates
    {
        NoNetworkConnection,
        AllIncomingCallsAreBlocked
    }
}
