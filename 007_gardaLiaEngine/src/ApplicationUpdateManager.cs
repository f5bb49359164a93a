/*
 * Declares the callback signature that delivers one ApplicationUpdate to subscribers.
 */
namespace gardaLia.Engine
{
public delegate void ApplicationUpdateEvent(ApplicationUpdate applicationUpdate);
}
