/*
 * Allows selecting any cell except one whose Items-layer entity carries the Invisible component.
 */
namespace TorreDor
{
    public class HandleCompanionTypeBoost : HandleBoost
    {
        protected override bool IsSelectable(int index)
        {
            if (board.GetItemAt(LayerId.Items, index).HasComponent(CId.Invisible))
            {
                return false;
            }
            return true;
        }
    }
}
