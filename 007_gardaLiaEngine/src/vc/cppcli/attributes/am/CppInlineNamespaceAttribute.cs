/*
 * Assembly-level attribute that can be applied repeatedly; its constructor discards the given
 * string.
 */
using System;

namespace vc.cppcli.attributes.am
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string str)
		{
		}
	}
}
