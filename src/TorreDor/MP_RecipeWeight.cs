/*
 * Holds one recipe row read from JSON by mapping the row's keys onto properties. It lazily turns
 * its "|"-separated item_ids string into a list of ints that is used to match recipes against held
 * items.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{

	public class MP_RecipeWeight : IMP_RecipeWeight, IUpdateable
	{
    public int recipe_id
    {
        get;
        set;
    }
    public string item_ids
    {
        get;
        set;
    }
    public int recipe_weight
    {
        get;
        set;
    }
    public int prize_id
    {
        get;
        set;
    }
    public int prize_limit
    {
        get;
        set;
    }
    public int aninamtion_id
    {
        get;
        set;
    }
    public int avatar_id
    {
        get;
        set;
    }
    public int bg
    {
        get;
        set;
    }
    public string desc
    {
        get;
        set;
    }

    /// <summary>
    /// Cache for GetItemIDs; it stays null until the first call.
    /// </summary>
    private List<int> itemIDs;

    /// <summary>
    /// Parses on the first call only, and later calls return the same list instance. Tokens are
    /// trimmed and empty ones are skipped, so " 3| 5||7" gives [3, 5, 7]. A non-numeric token makes
    /// int.Parse throw FormatException.
    /// </summary>
    public List<int> GetItemIDs()
    {
        if (itemIDs == null)
        {
            string[] strs = item_ids.Split(new char[] { '|' });
            itemIDs = new List<int>();
            for (int i = 0; i < strs.Length; i++)
            {
                string str = strs[i];
                str = str.Trim();
                if (str != "")
                {
                    itemIDs.Add(int.Parse(str));
                }
            }
        }
        return itemIDs;
    }

    /// <summary>
    /// JSON key names differ from property names: "char_pr" fills recipe_weight and "picture" fills
    /// aninamtion_id. Absent ints become 0 and absent strings become null.
    /// </summary>
    public void Update(JSONNode data)
    {
        this.recipe_id = data.GetInt("id", 0);
        this.item_ids = data.GetString("item_id", null);
        this.recipe_weight = data.GetInt("char_pr", 0);
        this.prize_id = data.GetInt("package", 0);
        this.prize_limit = data.GetInt("package_limit", 0);
        this.aninamtion_id = data.GetInt("picture", 0);
        this.avatar_id = data.GetInt("char_id", 0);
        this.bg = data.GetInt("background", 0);
        this.desc = data.GetString("des", null);
    }
}
}
