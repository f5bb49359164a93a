/*
 * A private constructor stops code outside this partial class from creating instances.
 */
namespace gardaLia.Engine
{
	public partial class NetworkUtility
	{
		private NetworkUtility()
		{
		}
	}
}
