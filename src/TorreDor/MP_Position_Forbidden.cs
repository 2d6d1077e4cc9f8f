/*
 * Reads one record of mp_forbid: the animation ("picture"), the background ("background") and the
 * floor positions as a '|' separated list ("position"), parsed on first use like the recipe item
 * list.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MP_Position_Forbidden : IMP_Position_Forbidden, IUpdateable
    {
        public int animationID { get; set; }
        public int bgID { get; set; }
        public string positions { get; set; }

        private List<int> positionList;

        public List<int> GetForbiddenPos()
        {
            if (positionList == null)
            {
                positionList = new List<int>();
                if (!string.IsNullOrEmpty(positions))
                {
                    string[] parts = positions.Split(new char[] { '|' });
                    for (int i = 0; i < parts.Length; i++)
                    {
                        string part = parts[i].Trim();
                        if (part != "")
                        {
                            positionList.Add(int.Parse(part));
                        }
                    }
                }
            }
            return positionList;
        }

        public void Update(JSONNode data)
        {
            this.animationID = data.GetInt("picture", 0);
            this.bgID = data.GetInt("background", 0);
            this.positions = data.GetString("position", null);
            positionList = null;
        }
    }
}
