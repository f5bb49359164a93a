/*
 * Event kinds for log records, and the interface that log items implement to expose their kind.
 */
namespace gardaLia.DataModels.Logging
{
    public enum EventType
    {
        LDAP,
        ERROR,
        AppReady,
        ApplicationStartup,
        INF
    }

    public interface IEventType
    {
        EventType EventType { get; set; }
    }
}
