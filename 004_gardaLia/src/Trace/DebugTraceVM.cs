using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.Trace
{
	/// <summary>
	/// One native debug trace. Its level is the engine property of the same name, so a change
	/// takes effect in the engine at once.
	/// </summary>
	public class DebugTraceVM : ViewModelBase
	{
		private string _description;

		public DebugTraceVM(string traceName)
		{
			TraceName = traceName;
		}

		public string TraceName { get; private set; }

		public string Description
		{
			get => _description;
			set { _description = value; OnPropertyChanged("Description"); }
		}

		public int Level
		{
			get => PropertyManager.GetPropertyInt(TraceName, 0);
			set
			{
				if (Level != value)
				{
					PropertyManager.SetPropertyValue(TraceName, value);
					OnPropertyChanged("Level");
				}
			}
		}
	}
}
