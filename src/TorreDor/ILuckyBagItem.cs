/*
 * Contract for one lucky bag item: its id, bag, reward mail and weight.
 */
namespace TorreDor
{
    public interface ILuckyBagItem : IUpdateable
    {
        int id { get; set; }
        int bagID { get; set; }
        string mailID { get; set; }
        int weight { get; set; }
    }
}
