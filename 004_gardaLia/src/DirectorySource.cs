
namespace gardaLia
{
    /// <summary>
    /// Where a dial from a built-in directory entry comes from; callers cast it to DialSource, so
    /// each value is a DialSource number that the engine's list leaves free.
    /// </summary>
    public enum DirectorySource
    {
        Emergency = 9,
    }
}
