/*
 * Parameterless callback for core-service notifications; the event itself carries no data.
 */
namespace gardaLia.Engine
{
    public delegate void CoreServiceEvent();
}
