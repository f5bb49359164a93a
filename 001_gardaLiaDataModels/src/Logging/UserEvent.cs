/*
 * Kinds of user action, plus an interface that carries one.
 */
namespace gardaLia.DataModels.Logging
{
    public enum UserEvent
    {
        SavedTextEdited
    }

    public interface IUserEvent
    {
        UserEvent UserEvent { get; set; }
    }
}
