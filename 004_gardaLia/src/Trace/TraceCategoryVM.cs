using Common.ViewModels;

namespace gardaLia.Trace
{
	/// <summary>
	/// The trace lines of one category, in arrival order.
	/// </summary>
	public class TraceCategoryVM : ViewModelBase
	{
		public TraceCategoryVM(string name)
		{
			Name = name;
			Events = new ViewModelCollection<TraceEvent>();
		}

		public string Name { get; private set; }
		public ViewModelCollection<TraceEvent> Events { get; private set; }

		public override string ToString() => Name;
	}
}
