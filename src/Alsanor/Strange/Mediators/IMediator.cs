/*
 * A mediator is given its view, told when it is registered and removed, and names its view type;
 * the generic form exposes the view with its own type.
 */
namespace Alsanor.Strange.Mediators
{
    public interface IMediator
    {
        void SetView(IMediatableView view);
        void OnRegister();
        void OnRemove();
        System.Type viewType { get; }
    }

    public interface IMediator<T> : IMediator where T : IMediatableView
    {
        T view { get; }    
    }
}
