/*
 * Plain data record for one boost: its display text, boost type, icon index and price.
 */
namespace TorreDor
{
    public class BoostVO
    {
        public string name;
        public string description;
        public string info;
        public BoostType type;
        public string buyButtonText;
        public int iconIndex;
        public int price;
    }
}
