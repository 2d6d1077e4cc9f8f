/*
 * The view of a board item, as the item's ViewComponent holds it; IComponentView is the view with
 * the item's events, position and layers.
 */
namespace TorreDor
{
    public interface IItemView
    {
    }
}
