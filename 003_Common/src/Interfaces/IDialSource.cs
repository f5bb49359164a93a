using gardaLia.Engine;

namespace gardaLia.ViewModels.Interfaces
{
    /// <summary>Where a call placed from this panel is reported as dialed from.</summary>
    public interface IDialSource
    {
        DialSource DialSource { get; }
    }
}
