/*
 * Marks a mediator whose screen follows the UI flow: its container makes the screen only when the
 * flow shows it and drops it when the flow hides it (ManagedMediator), so registering the mediator
 * does not make the screen.
 */
namespace TorreDor
{
    public interface IManageMediator : IOrientatedMediator
    {
    }
}
