/*
 * Builds a fixed catalogue of level-editor brushes and tracks which one is selected. The
 * constructor fills one list of 47 BrushCategory entries. Each entry holds a key, a preview sprite
 * and an array of BrushData values, and most entries also set a startIndex. Most BrushData values
 * pair a layer (Fields, Covers or Items) with a one-character typeId, plus char-valued hitpoints,
 * options or color fields. Selection is two plain indexes: categoryIndex picks a category and
 * brushIndex picks an entry inside it, and currentBrush resolves both on every read with no
 * clamping. GetCategoryKeys lists each category's key in the same order, so a position in that
 * list is a usable categoryIndex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	/// <summary>
	/// The catalogue reference is set once, in the constructor. Every other member is a public
	/// settable property with no validation, so callers are responsible for keeping categoryIndex
	/// and brushIndex in range. The three bool flags and selectedIndex carry no logic in this class
	/// and are only stored.
	/// </summary>
	public class LevelEditor : ILevelEditor
	{
        /// <summary>
        /// Assigned only in the constructor, because the field is readonly. Its order is what
        /// categoryIndex means: 0 is blocker/window, 1 background, 2 switcher, 3 converter, and so
        /// on up to 46, element_bottle. Adding, removing or reordering a category in the
        /// constructor shifts every later index. That changes which category a stored
        /// categoryIndex, or a position in GetCategoryKeys, refers to.
        /// </summary>
        private readonly IList<BrushCategory> _brushCategories;

		/// <summary>
		/// Items-layer brush with typeId "*" and color '?'. The gems category uses the same typeId
		/// "*" with color digits '0' to '5'. This one static value sits at types[0] of most Items
		/// categories (blocker/window, supergems, layered, dirt, climber, wheel, element_bottle and
		/// others) and at types[1] of gems and keys. In element_bottle, the entries after it all
		/// use typeId "J", and for many sprites color holds the typeId that the same sprite has
		/// elsewhere in this file. For example, 'R' goes with doublerainbow as in supergems, 'b'
		/// with bomb and ':' with diamond3.
		/// </summary>
		private static readonly BrushData randomColor = new BrushData {layerId = LayerId.Items, typeId = "*", spriteId = "random_color", color = '?'};
		/// <summary>
		/// Fields brush with typeId "O". Its sprite is "hex_" + 0, which concatenates to "hex_0".
		/// It opens background, switcher, creators, enter_exit and every pipe category. In the pipe
		/// categories each other entry is Fields typeId "P". line_start_N sets options to N and
		/// color to (N + k) mod 6 for k = 1 to 5, so line_start_1 yields colors 2, 3, 4, 5, 0 and
		/// color never equals options. editor_spriteId is pipe_part_&lt;color&gt;. hitpoints is '1'
		/// for line starts, '2' for pipe_part and '3' for line_end.
		/// </summary>
		private static readonly BrushData normalField = new BrushData {layerId = LayerId.Fields, typeId = "O", spriteId = "hex_" + 0, hitpoints = '-'};
		/// <summary>
		/// Covers brush with typeId "-" and sprite "hex_0". It opens converter, all six lock
		/// categories, caged, both spider_caged categories, tape and magnets. portals builds a
		/// value with the same fields inline instead. Each lock brush uses typeId "y", like the
		/// keys brushes. Its options digit equals the color digit of the key brush with the same
		/// colour suffix: green '5', blue '4', red '3', yellow '2', pink '1', lightblue '0'.
		/// hitpoints '1' to '5' selects editor_spriteId "lock_green1" to "lock_green5", while
		/// spriteId stays "lock_green".
		/// </summary>
		private static readonly BrushData normalCover = new BrushData {layerId = LayerId.Covers, typeId = "-", spriteId = "hex_" + 0, hitpoints = '-'};


		/// <summary>
		/// Auto-property with no logic in this class. It starts false and nothing here reads or
		/// sets it, so only code working through ILevelEditor gives it any effect.
		/// </summary>
		public bool isAvailable { get; set; }

		/// <summary>
		/// Plain stored flag that defaults to false. The constructor does not set it, and no member
		/// of this class consults it before returning categories, keys or brushes.
		/// </summary>
		public bool isEnabled { get; set; }

		/// <summary>
		/// Plain stored flag that defaults to false. Like the other two flags, it does not gate
		/// currentBrush or GetCategoryKeys, which answer the same whatever its value.
		/// </summary>
		public bool isActive { get; set; }

		/// <summary>
		/// Zero-based position in _brushCategories, not validated when set. It starts at 0 because
		/// the constructor leaves it alone, which selects blocker/window. Usable values are 0 to
		/// brushCategories.Count - 1, which is 0 to 46 for the list built here. A value outside
		/// that range is accepted on set but makes brushCategory, and so currentBrush, throw on the
		/// next read. Changing it does not reset brushIndex.
		/// </summary>
		public int categoryIndex { get; set; }

		/// <summary>
		/// Looked up from categoryIndex on every read rather than cached, so a new categoryIndex
		/// takes effect at once. Example: categoryIndex 4 returns creators (0 blocker/window, 1
		/// background, 2 switcher, 3 converter, 4 creators).
		/// </summary>
		public BrushCategory brushCategory
		{
			get { return this._brushCategories[this.categoryIndex]; }
		}

        /// <summary>
        /// Returns the field itself, not a copy. Any change made through this IList, such as
        /// adding, removing or replacing a category, is therefore seen by brushCategory,
        /// currentBrush and GetCategoryKeys. Removing entries can leave the current categoryIndex
        /// past the end.
        /// </summary>
        public IList<BrushCategory> brushCategories
        {
            get { return _brushCategories; }
        }

		/// <summary>
		/// Zero-based position inside brushCategory.types. It is not validated and is not reset
		/// when categoryIndex changes, so after a category switch the old value may no longer fit.
		/// Example: categoryIndex 3 (converter, 14 types) with brushIndex 13 gives
		/// converter_question. Switching to categoryIndex 1 (background, 6 types) while brushIndex
		/// stays 13 makes currentBrush throw. Category sizes range from 2 types (boss, magnets,
		/// Stone) to 24 (element_bottle).
		/// </summary>
		public int brushIndex { get; set; }

		/// <summary>
		/// Set to -1 at the end of the constructor, a value no list or array position can have.
		/// Nothing in this class reads or changes it afterwards; it is plain storage for users of
		/// the interface.
		/// </summary>
		public int selectedIndex { get; set; }

		/// <summary>
		/// Chains two unchecked lookups: brushCategory from categoryIndex, then types[brushIndex]
		/// inside it. Example: categoryIndex 0 and brushIndex 2 give the Items brush with typeId
		/// "-" and sprite window, and brushIndex 0 in the same category gives randomColor. If
		/// either index is out of range, the getter throws instead of returning a fallback brush.
		/// </summary>
		public BrushData currentBrush
		{
			get { return this.brushCategory.types[this.brushIndex]; }
		}

		/// <summary>
		/// Fills a local list with 47 categories in a fixed order and only then stores it in the
		/// readonly field, so the field is never seen half built. Each category's position becomes
		/// its categoryIndex and its key's position in GetCategoryKeys. Most categories begin with
		/// a neutral entry at types[0]: normalField, normalCover, randomColor, or an "o" item with
		/// sprite hex_0. block_edge does not; its entries set only editor_spriteId and
		/// editForBlockEdge. Sprite ids such as "hex_" + 1 are string concatenation, giving
		/// "hex_1". Categories that omit startIndex keep BrushCategory's default for it.
		/// </summary>
		public LevelEditor()
		{


			// @formatter:off

		    var brushCategories = new List<BrushCategory>();

			// @formatter:off
            brushCategories.Add(new BrushCategory
			{
				name = "blocker/window",
				key = KeyCode.W,
				spriteId = "blocker",
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items,  typeId = "+",  spriteId = "blocker",    hitpoints = '-'},
					new BrushData{layerId = LayerId.Items,  typeId = "-",  spriteId = "window",     hitpoints = '-'},
					new BrushData{layerId = LayerId.Fields, typeId = "A",  spriteId = "spawner",    hitpoints = '-'},
					new BrushData{layerId = LayerId.Items,  typeId = "G",  spriteId = "glue",       hitpoints = '-'},
					new BrushData{layerId = LayerId.Items,  typeId = "o",  spriteId = "empty",      hitpoints = '-'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "background",
				key = KeyCode.B,
				spriteId = "hex_" + 1,
				startIndex = 1,
				types = new []
				{
					normalField,
					new BrushData{layerId = LayerId.Fields, typeId = "X", spriteId = "hex_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "X", spriteId = "hex_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "X", spriteId = "hex_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "X", spriteId = "hex_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "X", spriteId = "hex_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "switcher",
				key = KeyCode.B,
				spriteId = "switcher_lightblue",
				startIndex = 1,
				types = new []
				{
					normalField,
					new BrushData{layerId = LayerId.Fields, typeId = "H", spriteId = "switcher_lightblue",  options = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "H", spriteId = "switcher_pink",       options = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "H", spriteId = "switcher_yellow",     options = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "H", spriteId = "switcher_red",        options = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "H", spriteId = "switcher_blue",       options = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "H", spriteId = "switcher_green",      options = '5'}
				}
			});

			// Category at index 3: 14 Covers-layer types under typeId "V", sharing KeyCode.B with
			// background and switcher. options holds a letter from a to i. The five
			// editor_converter_ice entries all use 'e' and differ only in hitpoints, '1' to '5'.
			// converter_ice5 uses 'i' with hitpoints '5'. So options and hitpoints together are
			// needed to tell these brushes apart.
			brushCategories.Add(new BrushCategory
			{
				name = "converter",
				key = KeyCode.B,
				spriteId = "converter_bullet",
				startIndex = 1,
				types = new[]
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_bullet",   hitpoints = '-', options = 'a'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_bomb",     hitpoints = '-', options = 'b'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_rainbow",  hitpoints = '-', options = 'c'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_ranbomb",  hitpoints = '-', options = 'd'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "editor_converter_ice1",  hitpoints = '1', options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "editor_converter_ice2",  hitpoints = '2', options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "editor_converter_ice3",  hitpoints = '3', options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "editor_converter_ice4",  hitpoints = '4', options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "editor_converter_ice5",  hitpoints = '5', options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_ice5",      hitpoints = '5', options = 'i'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_gem",       hitpoints = '-', options = 'f'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_cannon",    hitpoints = '-', options = 'g'},
					new BrushData{layerId = LayerId.Covers, typeId = "V", spriteId = "converter_question",  hitpoints = '-', options = 'h'}
				}
			});

			// Category at index 4, on KeyCode.R: Fields typeId "C" with hitpoints '1' to '3', each
			// matched by sprite "creator_" + n. For example, hitpoints '2' goes with "creator_2".
			// hitpoints, options and color are chars, so '2' is the digit character, not the
			// number. layered, Ican, dirt, caged and tape follow the same count-in-a-char pattern
			// up to '5'. wheel uses '4' to '6' and boss uses '9'.
			brushCategories.Add(new BrushCategory
			{
				name = "creators",
				key = KeyCode.R,
				spriteId = "creator_" + 1,
				startIndex = 1,
				types = new[]
				{
					normalField,
					new BrushData{layerId = LayerId.Fields, typeId = "C", spriteId = "creator_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "C", spriteId = "creator_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "C", spriteId = "creator_" + 3, hitpoints = '3'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "enter_exit",
				key = KeyCode.E,
				spriteId = "exit",
				startIndex = 1,
				types = new []
				{
					normalField,
					new BrushData{layerId = LayerId.Fields, typeId = "E", spriteId = "exit",         hitpoints = '-'},
					new BrushData{layerId = LayerId.Fields, typeId = "N", spriteId = "hex_entrance", hitpoints = '-'},
					new BrushData{layerId = LayerId.Fields, typeId = "Q", spriteId = "treasure_box_1",    hitpoints = 'c'},
					new BrushData{layerId = LayerId.Fields, typeId = "Q", spriteId = "treasure_box_2",    hitpoints = 'd'},
					new BrushData{layerId = LayerId.Fields, typeId = "Q", spriteId = "treasure_box_3",    hitpoints = 'e'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "gems",
				key = KeyCode.A,
				spriteId = "random_color",
				startIndex = 0,
				types = new []
				{
					new BrushData{layerId = LayerId.Items, typeId = "o", spriteId = "hex_0",   hitpoints = '-'},
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "*", spriteId = "lightblue", color = '0'},
					new BrushData{layerId = LayerId.Items, typeId = "*", spriteId = "pink",    color = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "*", spriteId = "yellow",  color = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "*", spriteId = "red",     color = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "*", spriteId = "blue",    color = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "*", spriteId = "green",   color = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "keys",
				key = KeyCode.A,
				spriteId = "key_lightblue",
				startIndex = 0,
				types = new []
				{
					new BrushData{layerId = LayerId.Items, typeId = "o", spriteId = "hex_0",   hitpoints = '-'},
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "y", spriteId = "key_lightblue", color = '0'},
					new BrushData{layerId = LayerId.Items, typeId = "y", spriteId = "key_pink",    color = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "y", spriteId = "key_yellow",  color = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "y", spriteId = "key_red",     color = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "y", spriteId = "key_blue",    color = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "y", spriteId = "key_green",   color = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "locks_green",
				key = KeyCode.F,
				spriteId = "lock_green" + 1,
				startIndex = 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_green" + 1, spriteId = "lock_green", hitpoints = '1', options = '5'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_green" + 2, spriteId = "lock_green", hitpoints = '2', options = '5'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_green" + 3, spriteId = "lock_green", hitpoints = '3', options = '5'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_green" + 4, spriteId = "lock_green", hitpoints = '4', options = '5'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_green" + 5, spriteId = "lock_green", hitpoints = '5', options = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "locks_blue",
				key = KeyCode.F,
				spriteId = "lock_blue" + 1,
				startIndex = 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_blue" + 1, spriteId = "lock_blue", hitpoints = '1', options = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_blue" + 2, spriteId = "lock_blue", hitpoints = '2', options = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_blue" + 3, spriteId = "lock_blue", hitpoints = '3', options = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_blue" + 4, spriteId = "lock_blue", hitpoints = '4', options = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_blue" + 5, spriteId = "lock_blue", hitpoints = '5', options = '4'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "locks_red",
				key = KeyCode.F,
				spriteId = "lock_red" + 1,
				startIndex = 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_red" + 1, spriteId = "lock_red", hitpoints = '1', options = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_red" + 2, spriteId = "lock_red", hitpoints = '2', options = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_red" + 3, spriteId = "lock_red", hitpoints = '3', options = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_red" + 4, spriteId = "lock_red", hitpoints = '4', options = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_red" + 5, spriteId = "lock_red", hitpoints = '5', options = '3'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "locks_yellow",
				key = KeyCode.F,
				spriteId = "lock_yellow" + 1,
				startIndex = 1,
				types = new []
				{
					normalCover,new BrushData
					{
						layerId = LayerId.Covers,
						typeId = "y",
						editor_spriteId = "lock_yellow" + 1,
						spriteId = "lock_yellow",
						hitpoints = '1',
						options = '2'
					},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_yellow" + 2, spriteId = "lock_yellow", hitpoints = '2', options = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_yellow" + 3, spriteId = "lock_yellow", hitpoints = '3', options = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_yellow" + 4, spriteId = "lock_yellow", hitpoints = '4', options = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_yellow" + 5, spriteId = "lock_yellow", hitpoints = '5', options = '2'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "locks_pink",
				key = KeyCode.F,
				spriteId = "lock_pink" + 1,
				startIndex = 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_pink" + 1, spriteId = "lock_pink", hitpoints = '1', options = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_pink" + 2, spriteId = "lock_pink", hitpoints = '2', options = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_pink" + 3, spriteId = "lock_pink", hitpoints = '3', options = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_pink" + 4, spriteId = "lock_pink", hitpoints = '4', options = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_pink" + 5, spriteId = "lock_pink", hitpoints = '5', options = '1'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "locks_lightblue",
				key = KeyCode.F,
				spriteId = "lock_lightblue" + 1,
				startIndex = 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_lightblue" + 1, spriteId = "lock_lightblue", hitpoints = '1', options = '0'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_lightblue" + 2, spriteId = "lock_lightblue", hitpoints = '2', options = '0'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_lightblue" + 3, spriteId = "lock_lightblue", hitpoints = '3', options = '0'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_lightblue" + 4, spriteId = "lock_lightblue", hitpoints = '4', options = '0'},
					new BrushData{layerId = LayerId.Covers, typeId = "y", editor_spriteId = "lock_lightblue" + 5, spriteId = "lock_lightblue", hitpoints = '5', options = '0'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "supergems",
				key = KeyCode.S,
				spriteId = "bomb",
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "b", spriteId = "bomb"},
					new BrushData{layerId = LayerId.Items, typeId = "s", spriteId = "bullet"},
					new BrushData{layerId = LayerId.Items, typeId = "r", spriteId = "rainbow"},
					new BrushData{layerId = LayerId.Items, typeId = "B", spriteId = "doublebomb"},
					new BrushData{layerId = LayerId.Items, typeId = "S", spriteId = "bulletstar"},
					new BrushData{layerId = LayerId.Items, typeId = "R", spriteId = "doublerainbow"},
					new BrushData{layerId = LayerId.Items, typeId = "Z", spriteId = "bulletbomb"},
					new BrushData{layerId = LayerId.Items, typeId = "Y", spriteId = "rainbomb"},
					new BrushData{layerId = LayerId.Items, typeId = "X", spriteId = "rainbullet"}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "layered",
				key = KeyCode.F,
				spriteId = "layer_" + 1,
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "=", spriteId = "layer_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "=", spriteId = "layer_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "=", spriteId = "layer_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "=", spriteId = "layer_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "=", spriteId = "layer_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "Ican",
				key = KeyCode.I,
				spriteId = "ican_" + 1,
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "i", spriteId = "ican_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "i", spriteId = "ican_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "i", spriteId = "ican_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "i", spriteId = "ican_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "i", spriteId = "ican_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "dirt",
				key = KeyCode.D,
				spriteId = "dirt_" + 1,
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "d", spriteId = "dirt_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "d", spriteId = "dirt_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "d", spriteId = "dirt_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "d", spriteId = "dirt_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "d", spriteId = "dirt_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "addmoves",
				key = KeyCode.H,
				spriteId = "addmoves_" + 1,
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "H", spriteId = "addmoves_" + 1,   options = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "H", spriteId = "addmoves_" + 2,   options = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "H", spriteId = "addmoves_" + 3,   options = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "H", spriteId = "addmoves_" + 5,   options = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "droppings",
				key = KeyCode.X,
				spriteId = "diamond1",
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "!", spriteId = "diamond1", hitpoints = '-'},
					new BrushData{layerId = LayerId.Items, typeId = "|", spriteId = "diamond2", hitpoints = '-'},
					new BrushData{layerId = LayerId.Items, typeId = ":", spriteId = "diamond3", hitpoints = '-'},
					new BrushData{layerId = LayerId.Items, typeId = "M", spriteId = "event_currency", hitpoints = '-'},
					new BrushData{layerId = LayerId.Items, typeId = "t", spriteId = "treasure_box_1",    hitpoints = 'c'},
					new BrushData{layerId = LayerId.Items, typeId = "p", spriteId = "treasure_box_2",    hitpoints = 'd'},
					new BrushData{layerId = LayerId.Items, typeId = "q", spriteId = "treasure_box_3",    hitpoints = 'e'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "virals",
				key = KeyCode.V,
				spriteId = "chocolate",
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "V", spriteId = "chocolate", hitpoints = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "W", spriteId = "chocolate_machine", hitpoints = '-'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "boss",
				key = KeyCode.O,
				spriteId = "boss",
				startIndex = 1,
				types = new []
				{
					randomColor,
					new BrushData{layerId = LayerId.Items, typeId = "$", spriteId = "boss", hitpoints = '9'}
				}
			});

            //@formatter:on
            brushCategories.Add(new BrushCategory
            {
                name = "treasure_box",
                key = KeyCode.O,
                spriteId = "boss",
                startIndex = 1,
                types = new[]
                {
                    randomColor,
                    new BrushData{layerId = LayerId.Items, typeId = "￥", spriteId = "boss", hitpoints = '0'}
                }
            });

            //@formatter:on
            brushCategories.Add(new BrushCategory
			{
				name = "caged",
				key = KeyCode.C,
				spriteId = "caged_" + 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "#", spriteId = "caged_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "#", spriteId = "caged_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "#", spriteId = "caged_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "#", spriteId = "caged_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "#", spriteId = "caged_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "spider_caged",
				key = KeyCode.C,
				spriteId = "spider_caged_" + 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "Z", spriteId = "spider_caged_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "Z", spriteId = "spider_caged_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "Z", spriteId = "spider_caged_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "Z", spriteId = "spider_caged_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "Z", spriteId = "spider_caged_" + 5, hitpoints = '5'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 5, hitpoints = '5'}
				}
			});

			// Second category named spider_caged, with the same key and sprite as the one before
			// it. It holds normalCover plus only the lowercase "z" entries with hitpoints '1' to
			// '5', while the previous one holds both "Z" and "z". They sit at separate positions,
			// 24 and 25. They can be told apart only by categoryIndex, not by name or key.
			brushCategories.Add(new BrushCategory
			{
				name = "spider_caged",
				key = KeyCode.C,
				spriteId = "spider_caged_" + 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "z", spriteId = "spider_caged_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "tape",
				key = KeyCode.T,
				spriteId = "tape_" + 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "J", spriteId = "tape_" + 1, hitpoints = '1'},
					new BrushData{layerId = LayerId.Covers, typeId = "J", spriteId = "tape_" + 2, hitpoints = '2'},
					new BrushData{layerId = LayerId.Covers, typeId = "J", spriteId = "tape_" + 3, hitpoints = '3'},
					new BrushData{layerId = LayerId.Covers, typeId = "J", spriteId = "tape_" + 4, hitpoints = '4'},
					new BrushData{layerId = LayerId.Covers, typeId = "J", spriteId = "tape_" + 5, hitpoints = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "magnets",
				key = KeyCode.M,
				spriteId = "magnet",
				startIndex = 1,
				types = new []
				{
					normalCover,
					new BrushData{layerId = LayerId.Covers, typeId = "M", spriteId = "magnet", hitpoints = '1'}
				}
			});

            //@formatter:on
            brushCategories.Add(new BrushCategory
			{
				name = "portals",
				key = KeyCode.P,
				spriteId = "portal_entrance_a",
				types = new[]
				{
					new BrushData{layerId = LayerId.Covers, typeId = "-", spriteId = "hex_" + 0, hitpoints = '-'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_a", options = 'a'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_a", options = 'a'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_b", options = 'b'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_b", options = 'b'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_c", options = 'c'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_c", options = 'c'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_d", options = 'd'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_d", options = 'd'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_e", options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_e", options = 'e'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_f", options = 'f'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_f", options = 'f'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_g", options = 'g'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_g", options = 'g'},
					new BrushData{layerId = LayerId.Covers, typeId = "p", spriteId = "portal_entrance_h", options = 'h'},
					new BrushData{layerId = LayerId.Covers, typeId = "P", spriteId = "portal_exit_h", options = 'h'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "climber",
				key = KeyCode.K,
				spriteId = "Climber_Random",
				startIndex = 0,
				types = new[]
				{
					randomColor ,
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_Random", color = '?'},
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_LightBlue", color = '0'},
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_Pink", color = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_Yellow", color = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_Red", color = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_Blue", color = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "c", spriteId = "Climber_Green", color = '5'},
					new BrushData{layerId = LayerId.Covers, typeId = "S", spriteId = "hex_entrance", hitpoints = '-'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory
			{
				name = "wheel",
				key = KeyCode.H,
				spriteId = "Wheel_6Gem",
				startIndex = 0,
				types = new[]
				{
					randomColor ,
					new BrushData{layerId = LayerId.Items, typeId = "w", spriteId = "Wheel_4Gem", hitpoints = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "w", spriteId = "Wheel_5Gem", hitpoints = '5'},
					new BrushData{layerId = LayerId.Items, typeId = "w", spriteId = "Wheel_6Gem", hitpoints = '6'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "Stone",
				key = KeyCode.T,
				spriteId="stone",
				startIndex =0,
				types = new[]
				{
					randomColor ,
					new BrushData{layerId = LayerId.Items, typeId = "T", spriteId = "stone",options = '0'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "StoneBomb",
				key = KeyCode.U,
				spriteId = "stone_cover_bullet",
				startIndex =0,
				types = new[]
				{
					randomColor ,
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_bullet",options = '0'},
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_bomb",options = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_tribullet",options = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_double_bomb",options = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_rainbow",options = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_double_rainbow",options = '5'},
					new BrushData{layerId = LayerId.Items, typeId = "U", spriteId = "stone_cover_starbullet",options = '6'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "cannongem",
                key = KeyCode.N,
                spriteId = "cannon_gem_random",
				startIndex =0,
				types = new[]
				{
					randomColor ,
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_random", color='?',options = '?'},
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_lightblue",color='0', options = '?'},
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_pink",color='1',options = '?'},
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_yellow",color='2',options = '?'},
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_red",color='3',options = '?'},
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_blue",color='4',options = '?'},
                    new BrushData{layerId = LayerId.Items, typeId = "g", spriteId = "cannon_gem_green",color='5',options = '?'}
                }
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "cleaner",
                key = KeyCode.N,
                spriteId = "fan_" + 1,
				startIndex =0,
				types = new[]
				{
					randomColor ,
					new BrushData{layerId = LayerId.Items, typeId = "f", spriteId = "fan_" + 1,options = '0'},
					new BrushData{layerId = LayerId.Items, typeId = "f", spriteId = "fan_" + 2,options = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "f", spriteId = "fan_" + 3,options = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "f", spriteId = "fan_" + 4,options = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "f", spriteId = "fan_" + 5,options = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "f", spriteId = "fan_" + 6,options = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "rotate_cleaner",
                key = KeyCode.N,
                spriteId = "rotate_fan_" + 1,
				startIndex =0,
				types = new[]
				{
					randomColor ,
					new BrushData{layerId = LayerId.Items, typeId = "e", spriteId = "rotate_fan_" + 1,options = '0'},
					new BrushData{layerId = LayerId.Items, typeId = "e", spriteId = "rotate_fan_" + 2,options = '1'},
					new BrushData{layerId = LayerId.Items, typeId = "e", spriteId = "rotate_fan_" + 3,options = '2'},
					new BrushData{layerId = LayerId.Items, typeId = "e", spriteId = "rotate_fan_" + 4,options = '3'},
					new BrushData{layerId = LayerId.Items, typeId = "e", spriteId = "rotate_fan_" + 5,options = '4'},
					new BrushData{layerId = LayerId.Items, typeId = "e", spriteId = "rotate_fan_" + 6,options = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "question",
                key = KeyCode.Q,
                spriteId = "question_random",
				startIndex =0,
				types = new[]
				{
					randomColor ,
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_random" ,color='?'},
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_lightblue",color='0'},
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_pink",color='1'},
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_yellow",color='2'},
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_red",color='3'},
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_blue",color='4'},
                    new BrushData{layerId = LayerId.Items, typeId = "Q", spriteId = "question_green",color='5'}
                }
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_start_0",
				key = KeyCode.P,
				spriteId = "pipe_start_0",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_1", hitpoints = '1',options = '0',color = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_2", hitpoints = '1',options = '0',color = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_3", hitpoints = '1',options = '0',color = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_4", hitpoints = '1',options = '0',color = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_5", hitpoints = '1',options = '0',color = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_start_1",
				key = KeyCode.P,
				spriteId = "pipe_start_1",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_2", hitpoints = '1',options = '1',color = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_3", hitpoints = '1',options = '1',color = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_4", hitpoints = '1',options = '1',color = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_5", hitpoints = '1',options = '1',color = '5'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_0", hitpoints = '1',options = '1',color = '0'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_start_2",
				key = KeyCode.P,
				spriteId = "pipe_start_2",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_3", hitpoints = '1',options = '2',color = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_4", hitpoints = '1',options = '2',color = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_5", hitpoints = '1',options = '2',color = '5'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_0", hitpoints = '1',options = '2',color = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_1", hitpoints = '1',options = '2',color = '1'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_start_3",
				key = KeyCode.P,
				spriteId = "pipe_start_3",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_4", hitpoints = '1',options = '3',color = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_5", hitpoints = '1',options = '3',color = '5'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_0", hitpoints = '1',options = '3',color = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_1", hitpoints = '1',options = '3',color = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_2", hitpoints = '1',options = '3',color = '2'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_start_4",
				key = KeyCode.P,
				spriteId = "pipe_start_4",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_5", hitpoints = '1',options = '4',color = '5'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_0", hitpoints = '1',options = '4',color = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_1", hitpoints = '1',options = '4',color = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_2", hitpoints = '1',options = '4',color = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_3", hitpoints = '1',options = '4',color = '3'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_start_5",
				key = KeyCode.P,
				spriteId = "pipe_start_5",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_0", hitpoints = '1',options = '5',color = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_1", hitpoints = '1',options = '5',color = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_2", hitpoints = '1',options = '5',color = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_3", hitpoints = '1',options = '5',color = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_4", hitpoints = '1',options = '5',color = '4'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "pipe_part",
				key = KeyCode.P,
				spriteId = "pipe_part_0",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_0", hitpoints = '2',options = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_1", hitpoints = '2',options = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_2", hitpoints = '2',options = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_3", hitpoints = '2',options = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_4", hitpoints = '2',options = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_part_5", hitpoints = '2',options = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "line_end",
				key = KeyCode.P,
				spriteId = "pipe_end_0",
				startIndex =0,
				types = new[]
				{
					normalField ,
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_end_0", hitpoints = '3',options = '0'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_end_1", hitpoints = '3',options = '1'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_end_2", hitpoints = '3',options = '2'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_end_3", hitpoints = '3',options = '3'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_end_4", hitpoints = '3',options = '4'},
					new BrushData{layerId = LayerId.Fields, typeId = "P", editor_spriteId = "pipe_end_5", hitpoints = '3',options = '5'}
				}
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "block_edge",
				key = KeyCode.P,
				spriteId = "block_edge_0",
				startIndex =0,
				types = new[]
				{
 					new BrushData{editor_spriteId = "block_edge_0",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_1",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_2",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_3",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_4",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_5",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_6",editForBlockEdge=true},
                    new BrushData{editor_spriteId = "block_edge_7",editForBlockEdge=true}
                }
			});

			//@formatter:on
			brushCategories.Add(new BrushCategory()
			{
				name = "element_bottle",
				key = KeyCode.P,
				spriteId = "element_bottle",
				startIndex =0,
				types = new[]
				{
					randomColor ,
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "doublerainbow", color='R'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "doublebomb", color='B'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "bulletbomb", color='Z'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "diamond3", color=':'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "diamond1", color='!'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "dirt_" + 1, color='d'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "dirt_" + 2, color='e'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "dirt_" + 3, color='f'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "dirt_" + 4, color='i'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "dirt_" + 5, color='j'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "bullet", color='s'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "rainbow", color='r'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "diamond2", color='|'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "bulletstar", color='S'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "bomb", color='b'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "cannon_gem_random", color='g'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "yellow", color='n'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "green", color='p'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "blue", color='h'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "pink", color='t'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "lightblue", color='o'},
                    new BrushData{layerId = LayerId.Items, typeId = "J", editor_spriteId = "red", color='u'},
                    new BrushData{editor_spriteId = "lock_green"+1,elementBottleEdit = true}
                }
			});
            //@formatter:off

            this._brushCategories = brushCategories;
			// Only selectedIndex is set here. categoryIndex and brushIndex keep their default of
			// 0, so right after construction currentBrush is types[0] of blocker/window, the
			// shared randomColor. The three bool flags likewise start false.
			this.selectedIndex = -1;
		}

		/// <summary>
		/// Returns one key per category in category order, so keys[i] belongs to
		/// brushCategories[i]. Keys are not unique. KeyCode.P appears 11 times (portals, six
		/// line_start categories, pipe_part, line_end, block_edge, element_bottle). KeyCode.F
		/// appears 7 times (the six lock categories and layered). KeyCode.B, KeyCode.N and
		/// KeyCode.C appear 3 times each. A single key can therefore match several category
		/// indexes.
		/// </summary>
		public IList<KeyCode> GetCategoryKeys()
		{
		    // A new list is built on every call, so callers can change the result without
		    // affecting the categories. It also reflects any change made through brushCategories
		    // since the last call.
		    var keys = new List<KeyCode>();
			// Walks the live field in list order, so position in the result equals categoryIndex;
			// an empty category list yields an empty result.
			foreach (var category in _brushCategories)
			{
				// Added without removing duplicates. This keeps the result the same length as the
				// category list (47 for the catalogue built here), so each position still lines up
				// with a category.
				keys.Add(category.key);
			}
			// The caller receives the filled list; with the constructor's catalogue it holds 47
			// keys, starting with KeyCode.W for blocker/window.
			return keys;
		}
	}
}
