/*
 * A BaseWindow subclass that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace gardaLia.Views.Windows
{
	public class FullScreenWindow : BaseWindow
	{
       
	}
}
