/*
 * Base of the arguments sent through the object event helpers (AddEvent, InvokeEvent,
 * RemoveAllEvent in EventManagerExtensionsClass). Listeners subscribe by argument type, so each
 * event is its own subclass, carrying whatever fields it needs.
 */
namespace calmefen.Base
{
    public class BaseEventArg
    {
    }
}
