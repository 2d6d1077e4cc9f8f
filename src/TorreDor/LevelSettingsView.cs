/*
 * The level editor's settings form (see ILevelSettingsView). The single values are kept as set
 * until the mediator reads them back. Each table keeps one number per row index and, when a row
 * prefab is given, shows each row under the table's grid as the row's icon, its name and an input
 * holding the number; reading a row takes what was typed into its input. Reset takes the rows away
 * and keeps their numbers, typed ones included, so a closed form still answers the save with them.
 * SetElementBottleShow shows the settings panel of one element bottle (and hides the others). The
 * buttons raise the close and calculate events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class LevelSettingsView : WireableView, ILevelSettingsView
    {
        public GameObject rowPrefab;
        public UIGrid spawnRatioGrid;
        public UIGrid spawnMinGrid;
        public UIGrid spawnMaxGrid;
        public UIGrid spawnTotalMinGrid;
        public UIGrid spawnTotalMaxGrid;
        public UIGrid colorObjectiveGrid;
        public UIGrid itemObjectiveGrid;
        public UIGrid skillObjectiveGrid;
        public UIGrid colorOrderGrid;
        public GameObject[] elementBottlePanels;

        public event Action onClose;
        public event Action onCalculateMasteryValues;
        public event Action onCalculateObjectiveValues;

        /// <summary>
        /// One Table per grid, each keyed by the row index the mediator passes in, so an index
        /// means nothing across tables.
        /// </summary>
        private readonly Table _spawnRatios = new Table();
        private readonly Table _spawnMin = new Table();
        private readonly Table _spawnMax = new Table();
        private readonly Table _spawnTotalMin = new Table();
        private readonly Table _spawnTotalMax = new Table();
        private readonly Table _colorObjectives = new Table();
        private readonly Table _itemObjectives = new Table();
        private readonly Table _skillObjectives = new Table();
        private readonly Table _colorOrder = new Table();

        public string title { get; set; }
        public string levelNum { get; set; }
        public bool copyLevel { get; set; }
        public int selectedCompanion { get; set; }
        public int companionCharge { get; set; }
        public int moves { get; set; }
        public int acsMin { get; set; }
        public int acsMax { get; set; }
        public int amountClimbers { get; set; }
        public IList<int> starThresholds { get; set; }
        public List<string> availableBossNames { private get; set; }
        public string selectedBossName { get; set; }
        public List<string> availableSpawningSetNames { private get; set; }
        public string selectedSpawningSetName { get; set; }
        public bool combinedColors { get; set; }
        public int minScore { get; set; }
        public bool movesOver { get; set; }
        public bool merging { get; set; }
        public bool bombs { get; set; }
        public bool bullets { get; set; }
        public bool rainbows { get; set; }

        /// <summary>
        /// Each table saves its typed numbers before its rows are destroyed, so Get still returns
        /// what the player entered after Reset; passing -1 to SetElementBottleShow matches no panel
        /// and hides them all.
        /// </summary>
        public void Reset()
        {
            foreach (Table table in AllTables())
            {
                table.Clear();
            }
            SetElementBottleShow(-1);
        }

        /// <summary>
        /// Any index outside the panel array, such as -1, hides every panel; null entries are
        /// skipped, and a null array does nothing.
        /// </summary>
        public void SetElementBottleShow(int index)
        {
            for (int i = 0; elementBottlePanels != null && i < elementBottlePanels.Length; i++)
            {
                if (elementBottlePanels[i] != null)
                {
                    elementBottlePanels[i].SetActive(i == index);
                }
            }
        }

        /// <summary>
        /// Adding an index that is already present replaces its number and its input, but the
        /// earlier row stays in the grid until Reset.
        /// </summary>
        public void AddDirtSpawnRatio(int index, string spriteId, int ratio, string key)
        {
            _spawnRatios.Add(index, ratio, MakeRow(spawnRatioGrid, spriteId, key));
        }

        public void AddMinSpawnRatio(int index, string spriteId, int amount, string key)
        {
            _spawnMin.Add(index, amount, MakeRow(spawnMinGrid, spriteId, key));
        }

        public void AddMaxSpawnRatio(int index, string spriteId, int amount, string key)
        {
            _spawnMax.Add(index, amount, MakeRow(spawnMaxGrid, spriteId, key));
        }

        public void AddTotalMinSpawnRation(int index, string spriteId, int amount, string key)
        {
            _spawnTotalMin.Add(index, amount, MakeRow(spawnTotalMinGrid, spriteId, key));
        }

        public void AddTotalMaxSpawnRatio(int index, string spriteId, int amount, string key)
        {
            _spawnTotalMax.Add(index, amount, MakeRow(spawnTotalMaxGrid, spriteId, key));
        }

        /// <summary>
        /// The row's label shows the enum member's name as produced by ToString.
        /// </summary>
        public void AddColorObjective(int index, string spriteId, int amount, ColorId color)
        {
            _colorObjectives.Add(index, amount, MakeRow(colorObjectiveGrid, spriteId, color.ToString()));
        }

        public void AddItemObjective(int index, string spriteId, int amount, ItemTypeId type)
        {
            _itemObjectives.Add(index, amount, MakeRow(itemObjectiveGrid, spriteId, type.ToString()));
        }

        /// <summary>
        /// With a null sprite id, MakeRow leaves the row's icon as the prefab has it.
        /// </summary>
        public void AddSkillObjective(int index, string skillName, int amount)
        {
            _skillObjectives.Add(index, amount, MakeRow(skillObjectiveGrid, null, skillName));
        }

        public void AddColorOrder(int index, string spriteId, int order, ColorId color)
        {
            _colorOrder.Add(index, order, MakeRow(colorOrderGrid, spriteId, color.ToString()));
        }

        /// <summary>
        /// A number typed into the row wins when it parses: a row added with 5 and then edited to
        /// 12 reads 12, one edited to "abc" reads 5, and an index never added reads 0.
        /// </summary>
        public int GetDirtSpawnRatio(int index)
        {
            return _spawnRatios.Get(index, 0);
        }

        public int GetSpawnItemMin(int index)
        {
            return _spawnMin.Get(index, 0);
        }

        public int GetSpawnItemMax(int index)
        {
            return _spawnMax.Get(index, 0);
        }

        public int GetSpawnTotalItemMin(int index)
        {
            return _spawnTotalMin.Get(index, 0);
        }

        public int GetSpawnTotalItemMax(int index)
        {
            return _spawnTotalMax.Get(index, 0);
        }

        public int GetColorObjective(int index)
        {
            return _colorObjectives.Get(index, 0);
        }

        public int GetItemObjective(int index)
        {
            return _itemObjectives.Get(index, 0);
        }

        public int GetSkillObjective(int index)
        {
            return _skillObjectives.Get(index, 0);
        }

        /// <summary>
        /// -1 for a colour that is not in the order.
        /// </summary>
        public int GetColorOrder(int index)
        {
            // Unlike the other getters, a missing index reads -1 here, so a colour absent from the
            // order can be told apart from a colour at position 0.
            return _colorOrder.Get(index, -1);
        }

        public void OnClose()
        {
            // Raised only when something has subscribed, so pressing a button before the mediator
            // wires up does nothing.
            if (onClose != null)
            {
                onClose();
            }
        }

        public void OnCalculateMasteryValues()
        {
            if (onCalculateMasteryValues != null)
            {
                onCalculateMasteryValues();
            }
        }

        public void OnCalculateObjectiveValues()
        {
            if (onCalculateObjectiveValues != null)
            {
                onCalculateObjectiveValues();
            }
        }

        /// <summary>
        /// Reset clears only the tables listed here, so any new table has to be added to this array
        /// as well.
        /// </summary>
        private IEnumerable<Table> AllTables()
        {
            return new Table[]
            {
                _spawnRatios, _spawnMin, _spawnMax, _spawnTotalMin, _spawnTotalMax,
                _colorObjectives, _itemObjectives, _skillObjectives, _colorOrder,
            };
        }

        /// <summary>
        /// A row for the table under grid, or null without a row prefab or grid.
        /// </summary>
        private GameObject MakeRow(UIGrid grid, string spriteId, string name)
        {
            // Without a row the table still stores the number, and Get then returns that stored
            // value.
            if (rowPrefab == null || grid == null)
            {
                return null;
            }
            // NGUITools.AddChild creates the copy under the grid's object, which makes the grid
            // lay it out with the other rows.
            GameObject row = NGUITools.AddChild(grid.gameObject, rowPrefab);
            // The copy is activated regardless of the prefab's own active state.
            row.SetActive(true);
            // The search includes inactive children and takes the first UISprite it finds; the
            // label lookup below works the same way.
            UISprite icon = row.GetComponentInChildren<UISprite>(true);
            if (icon != null && spriteId != null)
            {
                icon.spriteName = spriteId;
            }
            UILabel label = row.GetComponentInChildren<UILabel>(true);
            if (label != null)
            {
                label.text = name;
            }
            // Asks the grid to lay out its children again on its next update, so the new row takes
            // its place in the list.
            grid.repositionNow = true;
            return row;
        }

        /// <summary>
        /// The numbers of one table by row index, with the rows showing them.
        /// </summary>
        private class Table
        {
            private readonly Dictionary<int, int> _values = new Dictionary<int, int>();
            private readonly Dictionary<int, UIInput> _inputs = new Dictionary<int, UIInput>();
            private readonly List<GameObject> _rows = new List<GameObject>();

            public void Add(int index, int value, GameObject row)
            {
                // The value is stored before the null check, so tables without rows can still
                // answer Get.
                _values[index] = value;
                if (row == null)
                {
                    return;
                }
                _rows.Add(row);
                UIInput input = row.GetComponentInChildren<UIInput>(true);
                if (input != null)
                {
                    input.value = value.ToString();
                    // Only rows whose prefab contains a UIInput can be edited; any other row keeps
                    // the number passed to Add.
                    _inputs[index] = input;
                }
            }

            public int Get(int index, int missing)
            {
                UIInput input;
                int typed;
                // Unity's overloaded null check also skips an input whose object has been
                // destroyed.
                if (_inputs.TryGetValue(index, out input) && input != null && int.TryParse(input.value, out typed))
                {
                    return typed;
                }
                int value;
                return _values.TryGetValue(index, out value) ? value : missing;
            }

            public void Clear()
            {
                foreach (KeyValuePair<int, UIInput> input in _inputs)
                {
                    // This has to happen before the rows are destroyed: a row added with 3 and
                    // edited to 7 stores 7, while unparseable text keeps 3.
                    _values[input.Key] = Get(input.Key, 0);
                }
                foreach (GameObject row in _rows)
                {
                    if (row != null)
                    {
                        NGUITools.Destroy(row);
                    }
                }
                // With both lists empty, Get reads only the saved values until new rows are added.
                _rows.Clear();
                _inputs.Clear();
            }
        }
    }
}
