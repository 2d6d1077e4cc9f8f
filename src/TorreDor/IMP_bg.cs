/*
 * Contract for one my page background record: its id, stack animation and icon name.
 */
namespace TorreDor
{
    public interface IMP_bg : IUpdateable
    {
        int bg_id { get; set; }
        int stack_ani_id { get; set; }
        string icon_name { get; set; }
    }
}
