/*
 * Holds one background row read from JSON: "id" fills bg_id, "picture" fills bg_name and "stack"
 * fills stack_ani_id. Update does not set icon_name.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class MP_bg : IMP_bg, IUpdateable
	{
    public int bg_id
    {
        get;
        set;
    }
    public string bg_name
    {
        get;
        set;
    }
    public int stack_ani_id
    {
        get;
        set;
    }

    public string icon_name
    {
        get;
        set;
    }
    public void Update(JSONNode data)
    {
        this.bg_id = data.GetInt("id", 0);
        this.bg_name = data.GetString("picture", null);
        this.stack_ani_id = data.GetInt("stack", 0);
    }
}
}
