/*
 * Bridges native tracing into managed code and writes managed trace output only while
 * PropertyManager.IsDebugMode is true. Initialize hands the data directory to native code, then
 * writes a function pointer for UnmanagedTrace into the slot returned by Module1.dcx(). Every
 * Trace, TraceWarning and TraceError overload returns without output when debug mode is off.
 */
using System;
using System.Runtime.InteropServices;
using WillowPM;

namespace gardaLia.Engine
{
	public partial class Logger
	{
		private unsafe delegate void UnmanagedTraceDelegate(std.cp* message);

		private static GCHandle traceCallbackHandle = default(GCHandle);

		public static unsafe void Initialize(std.cp* dataDirectory)
		{
			Module1.stiOSDynamicDataFolderSet(dataDirectory);
			UnmanagedTraceDelegate unmanagedTraceDelegate = UnmanagedTrace;
			// The GCHandle keeps the delegate from being collected. Without it, the function
			// pointer handed to native code would dangle once the delegate was gone.
			traceCallbackHandle = GCHandle.Alloc(unmanagedTraceDelegate);
			void* ptr = Marshal.GetFunctionPointerForDelegate(unmanagedTraceDelegate).ToPointer();
			*(int*)Module1.dcx() = (int)ptr;
		}

		public static void Trace(string message, TraceCategory category)
		{
			if (PropertyManager.IsDebugMode)
			{
				// WriteLine(message, category) writes the category name, a colon, then the
				// message.
				System.Diagnostics.Trace.WriteLine(message, ((Enum)category).ToString());
			}
		}

		public static void Trace(string message)
		{
			if (PropertyManager.IsDebugMode)
			{
				System.Diagnostics.Trace.WriteLine(message);
			}
		}

		public static void TraceWarning(string message, TraceCategory category, Exception ex)
		{
			if (PropertyManager.IsDebugMode)
			{
				// Here message is a format string, and category and ex are its arguments. They
				// appear only through {0} and {1} placeholders, and any literal brace in message
				// must be doubled.
				System.Diagnostics.Trace.TraceWarning(message, ((Enum)category).ToString(), ex);
			}
		}

		public static void TraceWarning(string message, TraceCategory category)
		{
			if (PropertyManager.IsDebugMode)
			{
				System.Diagnostics.Trace.TraceWarning(message, ((Enum)category).ToString());
			}
		}

		public static void TraceWarning(string message)
		{
			if (PropertyManager.IsDebugMode)
			{
				System.Diagnostics.Trace.TraceWarning(message);
			}
		}

		public static void TraceError(string message, TraceCategory category, Exception ex)
		{
			if (PropertyManager.IsDebugMode)
			{
				System.Diagnostics.Trace.TraceError(message, ((Enum)category).ToString(), ex);
			}
		}

		public static void TraceError(string message, TraceCategory category)
		{
			if (PropertyManager.IsDebugMode)
			{
				System.Diagnostics.Trace.TraceError(message, ((Enum)category).ToString());
			}
		}

		public static void TraceError(string message)
		{
			if (PropertyManager.IsDebugMode)
			{
				System.Diagnostics.Trace.TraceError(message);
			}
		}
	}
}
