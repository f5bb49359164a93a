namespace gardaLia
{
#pragma warning disable 1591
/// <summary>
/// Defines an enum of trace categories for use by the trace message API.
/// </summary>
public enum TraceCategory
{
          /// <summary>
          /// Implicitly numbered 0 to 7 in declaration order.
          /// </summary>
          Initialization,
          Error,
          Capture,
          JobQueue,
          Hardware,
          AppNotify,
          Engine,
          Settings,
Application = 8,
DispatcherTrace = 9,
GeneralTrace = 10,
UI = 11,
UNEXPECTED_EVENT = 12,
VideoTrace = 13,
View = 14,
}
#pragma warning restore 1591
}
