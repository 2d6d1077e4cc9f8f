/*
 * Keeps forbidden-position rows in a two-level dictionary, keyed by animation id and then by
 * background id, and rebuilds it on each Update from the JSON "content" array.
 * GetForbiddenPosition returns null for missing keys instead of throwing.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class MP_Position_ForbiddenDic : IMP_Position_ForbiddenDic, IUpdateable
	{

    /// <summary>
    /// The outer key is animationID and the inner key is bgID. Each pair holds at most one row, the
    /// last one parsed.
    /// </summary>
    private Dictionary<int, Dictionary<int, IMP_Position_Forbidden>> _positionForbiddenDic = new Dictionary<int, Dictionary<int, IMP_Position_Forbidden>>();

    public Dictionary<int, Dictionary<int, IMP_Position_Forbidden>> positionForbiddenDic
    {
        get
        {
            return _positionForbiddenDic;
        }
    }
    /// <summary>
    /// Example: with a row only for (2, 5), asking for (2, 6) or (3, 5) returns null, while (2, 5)
    /// returns that row.
    /// </summary>
    public IMP_Position_Forbidden GetForbiddenPosition(int anim_id, int bg_id)
    {
        IMP_Position_Forbidden value = null;
        Dictionary<int, IMP_Position_Forbidden> secondPosDic = null;

        positionForbiddenDic.TryGetValue(anim_id, out secondPosDic);

        if (secondPosDic != null)
            secondPosDic.TryGetValue(bg_id, out value);

        return value;
    }

    public void Update(JSONNode data)
    {
        this.positionForbiddenDic.Clear();
        foreach (JSONNode n in data.GetCollection("content"))
        {
            IMP_Position_Forbidden pos = new MP_Position_Forbidden();
            pos.Update(n);
            AddItem(pos);
        }
    }

    /// <summary>
    /// Creates the inner dictionary the first time an animationID appears.
    /// </summary>
    private void AddItem(IMP_Position_Forbidden pos)
    {

        if (positionForbiddenDic.ContainsKey(pos.animationID))
        {
            positionForbiddenDic[pos.animationID][pos.bgID] = pos;
        }
        else
        {
            positionForbiddenDic[pos.animationID] = new Dictionary<int, IMP_Position_Forbidden>();
            positionForbiddenDic[pos.animationID][pos.bgID] = pos;

        }
    }

}
}
