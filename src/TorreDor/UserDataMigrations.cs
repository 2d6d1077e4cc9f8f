/*
 * Steps that upgrade stored user-data JSON by one format version each. Every migration sets its
 * target version in the constructor, logs the step, parses the Data text into a dictionary with
 * MiniJSON, edits it and writes the re-serialised text back into the same ISbsData. Migration2
 * adds empty levelStars and levelScores lists, Migration3 adds an empty boosts map, and Migration4
 * inserts zero entries for newly added levels.
 */
#region Usings

using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Alsanor.Services.Core.Data;

#endregion

namespace TorreDor
{
    public abstract class BaseMigration : IMigration
    {
        public int version { get; set; }

        public virtual void Migrate(ISbsData sbsData)
        {
            Log.Info(" :: USER DATA : MIGRATE " + sbsData.FormatVersion + " -> " + version);
        }

        /// <summary>
        /// The cast throws if the top-level JSON is not an object.
        /// </summary>
        protected IDictionary<string, object> ToDict(string text)
        {
            return (Dictionary<string, object>)Json.Deserialize(text);
        }

        protected string ToJson(object data)
        {
            return Json.Serialize(data);
        }
    }

    class Migration2 : BaseMigration
    {
        public Migration2()
        {
            version = 2;
        }

        public override void Migrate(ISbsData sbsData)
        {
            base.Migrate(sbsData);
            var objectDict = ToDict(sbsData.Data);
            // Any existing lists under these keys are replaced with empty ones.
            objectDict["levelStars"]  = new List<int>();
            objectDict["levelScores"] = new List<int>();
            sbsData.Data              = ToJson(objectDict);
        }
    }

    class Migration3 : BaseMigration
    {
        public Migration3()
        {
            version = 3;
        }

        public override void Migrate(ISbsData sbsData)
        {
            base.Migrate(sbsData);
            var objectDict = ToDict(sbsData.Data);
            objectDict["boosts"] = new Dictionary<BoostType, BoostData>();
            sbsData.Data         = ToJson(objectDict);
        }
    }

    class Migration4 : BaseMigration
    {
        public Migration4()
        {
            version = 4;
        }

        public override void Migrate(ISbsData sbsData)
        {
            base.Migrate(sbsData);
            var objectDict = ToDict(sbsData.Data);

            // Insertion points in the old numbering; each shifts every later level up by one.
            var sublevelIndices = new int[]
            {
                5, 25, 40, 55, 70, 85, 100, 115, 130
            };

            var levelScores = objectDict["levelScores"] as System.Collections.IList;
            var levelStars  = objectDict["levelStars"] as System.Collections.IList;

            var targetLevelIndex = 0;
            for (int i = 0; i < sublevelIndices.Length; i++)
            {
                // Adding i accounts for entries already inserted: for i = 1 the target is 25 + 1 =
                // 26, since the insert at 5 moved everything after it by one.
                targetLevelIndex = sublevelIndices[i] + i;
                // The points only grow, so once one is past the end of the scores all later ones
                // would be too.
                if (targetLevelIndex >= levelScores.Count)
                {
                    break;
                }

                //insert 0 value "score" for the dummy level
                levelScores.Insert(targetLevelIndex, 0);

                //insert 0 value "stars" for the dummy level, unless it is out of range of existing level stars
                if (targetLevelIndex < levelStars.Count)
                {
                    levelStars.Insert(targetLevelIndex, 0);
                }
            }

            sbsData.Data = ToJson(objectDict);
        }
    }
}
