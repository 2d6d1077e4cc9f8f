/*
 * Holds the UI navigation model: screens and transitions loaded from JSON, plus the current screen
 * stack as one string. In that string ">" separates stacked levels and "|" separates screens shown
 * together on one level, for example "main>shop|popup". Each assignment to screenStack recomputes
 * which screens are visible (the last level) and which are in the background (earlier levels), and
 * appends the value to a history capped at 50 entries. GetEventFinalState finds the first
 * transition whose eventId and from pattern match the current stack and turns its to code into a
 * new stack string. The caller then assigns that string back to screenStack.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    public class UIFlow : IUIFlow, IUpdateable
    {
        public const string SCREEN_STACK_SEPARATOR = ">";

        public const string VISIBLE_SCREENS_SEPARATOR = "|";

        /// <summary>
        /// The history keeps the last 50 assigned stacks and drops the oldest first.
        /// </summary>
        private const uint SCREEN_STACK_HISTORY_MAX_SIZE = 50;

        private const string CONFIG_KEY_SCREENS = "screens";

        private const string CONFIG_KEY_ID = "id";

        private const string CONFIG_KEY_TRANSITIONS = "transitions";

        private const string CONFIG_KEY_DEFAULT_FINAL_STATE = "defaultFinalState";
        
        public enum ViewState
        {
            Undefined,
            Hidden,
            Visible,
            Background,
            AnimatingOut,
            /// <summary>
            /// This alias has the same value as Visible, so the two compare equal.
            /// </summary>
            VIEW_VISIBLE = Visible
        }

        public IDictionary<string, UIScreen> screens { get; private set; }

        public IList<UITransition> transitions { get; private set; }

        public string defaultFinalState { get; private set; }
        
        private string _screenStack;
        
        private List<string> _screenStackHistory;
        
        public string screenStack { 
            get {
                return _screenStack;
            }
            // Every assignment, even of an unchanged value, rebuilds the visible and background
            // lists and adds a history entry.
            set {
                _screenStack = value;
                UpdateScreenStackData();
            }
        }

        public IUIRootView[] uiRootViews { get; set; }

        public List<string> screenStackHistory
        {
            get
            {
                return _screenStackHistory;
            }
        }

        public bool autoTransitionsEnabled { get; set; }


        private List<string> _visibleScreens = new List<string>();
        
        private List<string> _backgroundScreens = new List<string>();
        
        public UIFlow()
        {
            screens = new Dictionary<string, UIScreen>();
            transitions = new List<UITransition>();
            _screenStack = "";
            _screenStackHistory = new List<string>();
            defaultFinalState = "";
            autoTransitionsEnabled = true;
        }

        /// <summary>
        /// Replaces the whole config while keeping the current stack and history.
        /// </summary>
        public void Update(JSONNode data)
        {
            screens.Clear();
            transitions.Clear();
            defaultFinalState = "";

            Add(data);
        }

        // Merge another UIFlow config in json
        public void Add(JSONNode data)
        {
            // Add screen data
            foreach (var entry in data.GetCollection(CONFIG_KEY_SCREENS))
            {
                UIScreen screen = new UIScreen();
                screen.Update(entry);
                // Dictionary.Add throws on a screen id that is already present, including one from
                // an earlier Add.
                screens.Add(entry.GetString(CONFIG_KEY_ID), screen);
            }
            
            // Add transition data
            foreach (var entry in data.GetCollection(CONFIG_KEY_TRANSITIONS))
            {
                UITransition transition = new UITransition();
                transition.Update(entry);
                // Order matters, because GetFinalScreenFromTransitions uses the first match.
                transitions.Add(transition);
            }

            // The previous default is kept when the key is absent.
            defaultFinalState = data.GetString(CONFIG_KEY_DEFAULT_FINAL_STATE, defaultFinalState);
        }
        
        /// <summary>
        /// Returns the first screen whose prefab id matches, or "" when none does.
        /// </summary>
        public string GetScreenId(string prefabId)
        {
            string screenId = "";
            foreach (var item in screens)
            {
                if (item.Value.prefabId == prefabId)
                {
                    screenId = item.Key;
                    break;
                }
            }

            return screenId;
        }
        
        public string GetEventFinalState(string eventId)
        {            
            string result = null;

            result = GetFinalScreenFromTransitions(eventId);

            if (result == null)
            {
                return result;
            }
            
            // Meaning of the to code, with current stack "a>b|c": "-" pops the last level, giving
            // "a". Any "<" steps back in history, and any "~" drops the last "|" screen, giving
            // "a>b". "|x" adds a screen, giving "a>b|c|x"; "#x" replaces c, giving "a>b|x"; "=x"
            // replaces the last level, giving "a>x". Anything else is used as the literal new
            // stack.
            if (result == "-")
            {
                result = PopScreen();
            }
            else if (result.Contains("<"))
            {
                result = PopHistory(result);
            }
            else if (result.Contains("~"))
            {
                result = HideLastScreen();
            }
            else if (result.Length > 1)
            {
                if (result[0] == '|') 
                {
                    result = screenStack + VISIBLE_SCREENS_SEPARATOR + result.Substring(1);
                }
                else if (result[0] == '#')
                {
                    result = HideLastScreen() + VISIBLE_SCREENS_SEPARATOR + result.Substring(1);
                }
                else if (result[0] == '=')
                {
                    string[] stack = screenStack.Split(SCREEN_STACK_SEPARATOR[0]);
                    // Split always returns at least one element, so the last level is always
                    // replaced.
                    if (stack.Length > 0)
                    {
                        stack[stack.Length - 1] = result.Substring(1);
                        result = string.Join(SCREEN_STACK_SEPARATOR, stack);
                    }
                }
            }

            return result;
        }
        
        public ViewState GetViewState(string screenId)
        {
            ViewState result = ViewState.Undefined;

            // A screen on the last level is reported Visible even if it also appears on an earlier
            // level.
            if (_visibleScreens.Contains(screenId))
            {
                result = ViewState.Visible;
            }
            else if (_backgroundScreens.Contains(screenId))
            {
                result = ViewState.Background;
            }
            else
            {
                result = ViewState.Hidden;
            }

            return result;
        }

        public IUIRootView GetRootView(UIScreenTypeId type)
        {
            IUIRootView result = null;
            
            // The roots stay null until InitManagedViews assigns them; after that, the first root
            // with the given type wins.
            if (uiRootViews != null)
            {
                foreach (var view in uiRootViews)
                {
                    if (view.rootType == type)
                    {
                        result = view;
                        break;
                    }    
                }
            }

            return result;
        }

        /// <summary>
        /// For "a&gt;b|c&gt;d|e" the background list is a, b, c and the visible list is d, e. An
        /// empty stack makes "" the only visible entry.
        /// </summary>
        private void UpdateScreenStackData()
        {
            _backgroundScreens.Clear();
            _visibleScreens.Clear();

            string[] stackScreens = _screenStack.Split(SCREEN_STACK_SEPARATOR[0]);
            for (int i = 0, iMax = stackScreens.Length - 1; i < iMax; i++)
            {
                string stackScreen = stackScreens[i];
                if (stackScreen.Contains(VISIBLE_SCREENS_SEPARATOR))
                {
                    foreach (var backgroundScreen in stackScreen.Split(VISIBLE_SCREENS_SEPARATOR[0]))
                    {
                        _backgroundScreens.Add(backgroundScreen);
                    }
                }
                else
                {
                    _backgroundScreens.Add(stackScreen);
                }
            }
            
            string lastStackScreen = stackScreens[stackScreens.Length - 1];
            string[] visibleScreens = lastStackScreen.Split(VISIBLE_SCREENS_SEPARATOR[0]);
            for (int i = 0, iMax = visibleScreens.Length; i < iMax; i++)
            {
                _visibleScreens.Add(visibleScreens[i]);
            }

            _screenStackHistory.Add(_screenStack);
            while (_screenStackHistory.Count > SCREEN_STACK_HISTORY_MAX_SIZE)
            {
                _screenStackHistory.RemoveAt(0);
            }
        }
        
        private string GetFinalScreenFromTransitions(string eventId)
        {
            string result = null;
            foreach (var transition in transitions)
            {
                if (transition.eventId == eventId && StackMatches(transition))
                {
                    result = transition.to;
                    break;
                }    
            }

            return result;
        }

        private bool StackMatches(UITransition transition)
        {
            // A from value of "*" matches any stack, and an exact string matches only itself.
            bool matches = transition.from == "*";
            matches |= transition.from == screenStack;
            if (!matches && transition.from.Contains("*"))
            {
                // For example "main>*" becomes the regex "main>\w*". Because IsMatch is
                // unanchored, it also matches when that text appears inside a longer stack such as
                // "x>main>shop>y".
                string pattern = transition.from.Replace("*", "\\w*").Replace("|", "\\|");
                matches = Regex.IsMatch(screenStack, pattern);
            }
            return matches;
        }
        
        private string HideLastScreen()
        {
            string result = "";

            // This splits the whole stack on "|" only: "a>b|c" gives "a>b", and a stack with no
            // "|" gives "".
            string[] visibleScreens = screenStack.Split(VISIBLE_SCREENS_SEPARATOR[0]);
            string separator = "";
            for (int i = 0, iMax = visibleScreens.Length - 1; i < iMax; i++)
            {
                result += separator + visibleScreens[i];
                separator = VISIBLE_SCREENS_SEPARATOR;
            }

            return result;
        }
        
        private string PopScreen()
        {
            string result = "";

            // For example "a>b|c" gives "a", and a single-level stack gives "".
            string[] screens = screenStack.Split(SCREEN_STACK_SEPARATOR[0]);
            string separator = "";
            for (int i = 0, iMax = screens.Length - 1; i < iMax; i++)
            {
                result += separator + screens[i];
                separator = SCREEN_STACK_SEPARATOR;
            }

            return result;
        }

		private string PopHistory(string targetState)
        {
            // An empty history yields defaultFinalState.
            string result = defaultFinalState;
            
            if (_screenStackHistory.Count > 0)
            {
                // Each "<" is one step back. With history [A, B, C], "<" removes C, returns B and
                // removes B too; B is added again when the caller assigns it to screenStack. "<<"
                // returns A.
                int historyAmount = targetState.Split('<').Length - 1;

                // At least one entry is kept, so the read below always has an entry to return.
                for (int i = 0; i < historyAmount && _screenStackHistory.Count > 1; i++)
                {
                    _screenStackHistory.RemoveAt(_screenStackHistory.Count - 1);    
                }
                
                result = _screenStackHistory[_screenStackHistory.Count - 1];
                _screenStackHistory.RemoveAt(_screenStackHistory.Count - 1);
            }
            
            return result;
        }
    }
}
