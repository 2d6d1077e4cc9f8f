/*
 * Command run for a UI event id of the form "caller!eventId". It drops the event if no transitions
 * are loaded, or if the caller screen is neither visible nor in the background. Otherwise it asks
 * the flow for the resulting stack and ignores the result when no transition matches or when it
 * equals the current stack. For a new stack, it first creates the screen views that stack needs
 * and sends each one to the mediate signal. Only then does it store the stack on the flow and
 * dispatch it on the transition signal.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class HandleManagedViewEvent : Command
    {
        /// <summary>
        /// These are the first characters of "&gt;" and "|", so splitting on them turns a stack
        /// string into single screen ids.
        /// </summary>
        private static char[] _separators = {UIFlow.SCREEN_STACK_SEPARATOR[0], UIFlow.VISIBLE_SCREENS_SEPARATOR[0]};
        
        [Inject]
        public string commandId { get; set; }
        
        [Inject]
        public IUIFlow uiFlow { get; set; }
        
        [Inject]
        public UITransitionSignal uiTransition { get; set; }
        
        [Inject]
        public MediateViewSignal mediateView { get; set; }
        
        public override void Execute()
        {
            Log.Debug("UI : CURRENT STACK = " + uiFlow.screenStack);
            // An empty transition list means no flow config has been loaded yet.
            if (uiFlow.transitions.Count == 0)
            {
                Log.Info("UI : NOT INITIALIZED. IGNORING " + commandId);
                return;
            }
            
            // For example "shop!close"; a caller of "" or "*" skips the caller check below.
            string[] parts = commandId.Split('!');
            Log.Assert(parts.Length == 2, "HandleManagedViewEvent : Event id should contain two strings separated by a !");

            string caller = parts[0];
            string eventId = parts[1];
            
            // With an empty stack any caller is accepted, which lets the first event start the
            // flow.
            if (uiFlow.screenStack.Length > 0 &&
                caller != "" && caller != "*" &&
                uiFlow.GetViewState(caller) != UIFlow.ViewState.Visible &&
                uiFlow.GetViewState(caller) != UIFlow.ViewState.Background)
            {
                Log.Info("UI : IGNORING " + commandId + " => INVALID CALLER");
                return;
            }
            
            string finalState = uiFlow.GetEventFinalState(eventId);
            // A null result means no transition matches this event from the current stack.
            if (finalState != null)
            {
                if (finalState == uiFlow.screenStack)
                {
                    Log.Info("UI : IGNORING DUPLICATED TRANSITION TO CURRENT STATE " + 
                        caller + "!" + eventId + "  ->  " + finalState);
                    return;
                }
                
                Log.Info("UI : TRANSITION   " + caller + "!" + eventId + "  ->  " + finalState);
                // This must run before the assignment below, because CheckRecreate compares each
                // screen against the old stack to decide which recreate screens are entering.
                CheckRecreate(finalState);
                uiFlow.screenStack = finalState;
                uiTransition.Dispatch(finalState);
            }

            
        }

        private void CheckRecreate(string finalStack)
        {
            if (finalStack == "")
            {
                return;
            }

            var screens = GetScreens(finalStack);
            var attachedPrefabs = GetAttachedPrefabs();
            
            for (int i = 0, iMax = screens.Length; i < iMax; i++)
            {
                string screenId = screens[i];
                if (!Log.Assert(uiFlow.screens.ContainsKey(screenId), "UIFlow.screens did not contain screenId " + screenId))
                {
                    continue;    
                }
                
                var screen = uiFlow.screens[screenId];

                // uiFlow.screenStack still holds the old stack at this point.
                bool inScreenStack = Array.IndexOf(uiFlow.screenStack.Split(_separators), screenId) > -1;
                bool createLazy = screen.lazyInstantiate && !attachedPrefabs.ContainsKey(screen.prefabId);
                // && binds tighter than ||, so this reads (not in the old stack and recreate) or
                // createLazy. For example, a recreate screen already on the stack is not rebuilt
                // unless it is also a lazy screen with no attached prefab.
                if (!inScreenStack && screen.recreate || createLazy)
                {
                    Log.Info("UI : CREATING SCREEN " + screenId + " (" + screen.prefabId + ")" + 
                             (createLazy ? " LAZY" : " RECREATE"));
                    IMediatableView view = null;
                    var uiRoot = uiFlow.GetRootView(screen.type);
                    if (uiRoot != null)
                    {
                        view = uiRoot.CreateSubView(screen.prefabId);
                        mediateView.Dispatch(view);
                    }
                    else
                    {
                        Log.Warning("UI : COULD NOT FIND UIROOT OF TYPE " + screen.type + 
                                    " REQUIRED BY " + screen.prefabId);
                    }        
                }
            }
        }

        private static string[] GetScreens(string stack)
        {
            string[] screens;
            
            if (stack.Contains(UIFlow.SCREEN_STACK_SEPARATOR) ||
                stack.Contains(UIFlow.VISIBLE_SCREENS_SEPARATOR))
            {
                screens = stack.Split(_separators);
            }
            else
            {
                screens = new string[] {stack};
            }
            
            return screens;
        }
        
        /// <summary>
        /// The map is rebuilt on each call, so views removed from a root since startup count as
        /// missing. With no roots set it is empty, and every lazy screen counts as missing.
        /// </summary>
        private Dictionary<string, IMediatableView> GetAttachedPrefabs()
        {
            var existingPrefabs = new Dictionary<string, IMediatableView>();
            if (uiFlow.uiRootViews != null)
            {
                foreach (var uiRoot in uiFlow.uiRootViews)
                {
                    foreach (var item in uiRoot.attachedPrefabs)
                    {
                        if (!existingPrefabs.ContainsKey(item.Key))
                        {
                            existingPrefabs[item.Key] = item.Value;
                        }
                        else
                        {
                            Log.Warning("UI : IGNORING DUPLICATED ATTACHED PREFAB " + item.Key);
                        }
                    }    
                }
            }
            
            return existingPrefabs;
        }
    }
}
