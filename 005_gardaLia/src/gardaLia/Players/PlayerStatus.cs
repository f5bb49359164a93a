/*
 * Player states, numbered in declaration order from Closed (0) to BufferingEnded (8).
 */
#undef DEBUG

namespace gardaLia.Players
{
    public enum PlayerStatus
    {
        Closed,
        Pause,
        Loaded,
        Started,
        Stopped,
        Complete,
        Error,
        BufferingStarted,
        BufferingEnded
    }
}
