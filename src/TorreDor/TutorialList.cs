/*
 * Maps level names to tutorials read from the "content" JSON collection, each built from its
 * node's own steps. A lookup for an unknown level gets a shared empty tutorial instead of null.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;

namespace TorreDor
{
    public class TutorialList : ITutorialList, IUpdateable
    {
        private ITutorial _noTutorial;
        private readonly IDictionary<string, ITutorial> _tutorials = new Dictionary<string, ITutorial>();
        private readonly List<ITutorial> _addedTutorials = new List<ITutorial>();

        public TutorialList()
        {
            // The empty fallback has no steps, so its isActive is false.
            this._noTutorial = new Tutorial();
        }

        #region IUpdateable implementation

        public void Update(JSONNode data)
        {
            // Config tutorials are replaced on each update, and a repeated level name keeps the
            // last entry read.
            this._tutorials.Clear();

            var items = data.GetCollection("content");
            foreach (JSONNode node in items)
            {
                string levelName = node.GetString("levelName");
                ITutorial tutorial = new Tutorial();
                tutorial.Update(node);
                this._tutorials[levelName] = tutorial;
            }
        }

        #endregion

        #region ITutorialList implementation

        public ITutorial GetTutorial(string levelName)
        {
            ITutorial ret = null;
            this._tutorials.TryGetValue(levelName, out ret);
            // Callers always receive a tutorial, never null.
            return ret ?? this._noTutorial;
        }

        /// <summary>
        /// Adds tutorials that are not in the config (e.g. made from the map); a config update keeps them.
        /// </summary>
        public void AddRange(IEnumerable<ITutorial> tutorials)
        {
            this._addedTutorials.AddRange(tutorials);
        }

        #endregion
    }
}
