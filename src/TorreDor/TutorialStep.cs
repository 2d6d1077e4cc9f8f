/*
 * Reads one tutorial step from JSON, filling defaults for missing keys: display flags, companion
 * and arrow settings, highlighted UI, tracking info, helping-hand cells and disabled items. It
 * also serves a board layout. GetItemType reads a cell from the "types" rows. GetRefillColor hands
 * out refill colours per column, reading the "refill" rows from the last one upward with a counter
 * for each column. Reset clears those counters so refills start over.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Utils.Math;
using Alsanor.Utils;
using UnityEngine;

namespace TorreDor
{
    public class TutorialStep : IUpdateable
    {
        /// <summary>
        /// One counter per column: how many refill colours that column has taken so far.
        /// </summary>
        private IList<int> _refillCounter = new List<int>();
        /// <summary>
        /// JSON keys read by Update.
        /// </summary>
        private const string SHOW_COMPANION_BAR = "showCompanionBar";
        private const string SHOW_BOOST_BAR = "showBoostBar";
        private const string SHOW_ARROW = "showArrow";
        private const string ARROW_POSITION = "arrowPosition";
        private const string COMPANION_CHARGE = "companionCharge";
        private const string COMPANION_POSITION = "companionPosition";
        private const string TRACK_ID = "trackId";
        private const string TRACK_NAME = "trackName";
        private const string DISABLED_ITEMS = "disabledItems";

        public TutorialStep()
        {
            this.helpingHand = new List<Vector2<int>>();
            disabledItems = new List<string>();
            // Update overwrites this with 0 when the trackId key is missing.
            this.trackId = -1;
        }

        //step const of tutorial, the value in it will refresh Update
        #region IStep implementation

        public string textKey { get; set; }

        /// <summary>
        /// types and refillColors can only be set from outside; GetItemType and GetRefillColor read
        /// them.
        /// </summary>
        public IList<JSONNode> types { private get; set; }

        public IList<JSONNode> refillColors { private get; set; }

        public bool touchToContinue { get; private set; }

        public bool showCompanionBar { get; private set; }

        public bool showBoostBar { get; private set; }

        public bool showArrow { get; private set; }

        public ArrowPostion arrowPosition { get; private set; }

        public float companionCharge { get; private set; }

        public IList<Alsanor.Utils.Math.Vector2<int>> helpingHand { get; set; }

        public int trackId { get; set; }

        public string trackName { get; set; }

        public CharacterPosition companionPosition { get; set; }

        public int companionSwapColor { get; set; }

        public CharacterState characterState { get; set; }

        public List<string> disabledItems { get; set; }

        public string highlightButton { get; set; }

        public string highlightPanel { get; set; }

        public string specialMethod { get; set; }

        public int handIndex { get; set; }

        public float delay { get; set; }

        public bool transparent { get; set; }

        public void Reset()
        {
            // Clearing the counters makes the next GetRefillColor call for each column start again
            // from the last refill row.
            this._refillCounter.Clear();
        }

        public void Update(JSONNode data)
        {
            this.textKey = data.GetString("text");
            this.types = data.GetCollection("types");
            this.refillColors = data.GetCollection("refill");
            this.touchToContinue = data.GetBoolean("touchToContinue", false);
            this.showCompanionBar = data.GetBoolean(SHOW_COMPANION_BAR, false);
            // Unlike the other flags, the boost bar shows unless the step turns it off.
            this.showBoostBar = data.GetBoolean(SHOW_BOOST_BAR, true);
            this.showArrow = data.GetBoolean(SHOW_ARROW, false);
            // A missing key falls back to the middle position; a present key is parsed by
            // EnumUtils.
            this.arrowPosition = data.HasKey(ARROW_POSITION) ? EnumUtils.ParseEnum<ArrowPostion>(data.GetString(ARROW_POSITION)) : ArrowPostion.middle;
            // After reading, any charge above 0.01 gets 0.01 added, so 0.5 becomes 0.51, while 0
            // and 0.01 stay unchanged.
            this.companionCharge = data.GetFloat(COMPANION_CHARGE, 0f);
            //workaround
            if (companionCharge > 0.01f)
                companionCharge += 0.01f;

            companionPosition = data.HasKey(COMPANION_POSITION) ? EnumUtils.ParseEnum<CharacterPosition>(data.GetString(COMPANION_POSITION)) : CharacterPosition.middle;

            this.companionSwapColor = data.GetInt("companionSwapColor", -1);

            this.characterState = data.HasKey("characterState") ? EnumUtils.ParseEnum<CharacterState>(data.GetString("characterState")) : CharacterState.idle;

            this.highlightButton = data.GetString("highlightButton");
            this.highlightPanel = data.GetString("highlightPanel");
            this.delay = data.GetFloat("delay");
            this.specialMethod = data.GetString("specialMethod");
            this.handIndex = data.GetInt("handIndex", 1);
            this.transparent = data.GetBoolean("transparent");

            // The list is cleared before reading, so a step updated twice holds only the latest
            // cells; a missing helpingHand collection leaves it empty.
            this.helpingHand.Clear();
            var items = data.GetCollection("helpingHand");
            if (items != null)
            {
                for (int i = 0, count = items.Count; i < count; i++)
                {
                    JSONNode node = items[i];
                    Vector2<int> trigger = new Vector2<int>
                    {
                        x = node.GetInt("x"),
                        y = node.GetInt("y")
                    };
                    this.helpingHand.Add(trigger);
                }
            }

            this.trackId = data.GetInt(TRACK_ID, 0);

            this.trackName = data.GetString(TRACK_NAME);

            // Same clear-then-fill pattern as the helping hand; each entry is read as a string.
            disabledItems.Clear();
            var disabledItemNodes = data.GetCollection(DISABLED_ITEMS);

            if (disabledItemNodes != null)
            {
                foreach (JSONNode node in disabledItemNodes)
                {
                    disabledItems.Add(node.AsString());
                }
            }
        }

        public string GetItemType(int x, int y)
        {
            // Row y of types is a string with one character per column: for row "ab.c", x = 2
            // gives ".".
            return this.types[y].AsString().Substring(x, 1);
        }

        /// <summary>
        /// x:当时列
        /// </summary>
        /// <returns>The refill color.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="ydd">Unused.</param>
        public string GetRefillColor(int x, int ydd)
        {
            string result = null;
            // Grows the counter list with zeros until column x exists.
            for (int i = this._refillCounter.Count; i <= x; i++)
            {
                this._refillCounter.Add(0);
            }
            int y = ++this._refillCounter[x];
            // Rows are read from the end. With three refill rows, the first call for a column
            // reads row 2, then row 1, then row 0; a fourth call gives countdown -1 and returns
            // null.
            int countdown = this.refillColors.Count - y;
            if (countdown > -1 && this.refillColors.Count > 0 && countdown < this.refillColors.Count)
            {
                try
                {
                    result = this.refillColors[countdown].AsString().Substring(x, 1);
                    // A "-" in the row means no colour and comes back as null.
                    result = (result != "-") ? result : null;
                }
                catch (System.Exception)
                {
                    // Any exception, such as a row too short to hold column x, also yields null.
                    return result;
                }
            }
            return result;
        }

        #endregion
    }
}
