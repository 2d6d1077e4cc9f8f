/*
 * Command that hands the injected UI root views to the flow and prepares a view for every screen
 * created eagerly. It first merges the attached prefabs of all roots into one map keyed by prefab
 * id, keeping the first entry when roots share a key. Screens marked recreate or lazyInstantiate
 * are skipped here; HandleManagedViewEvent creates those during transitions. Every other screen
 * reuses its attached view if present, or is created under the root of its type. Each resulting
 * view is dispatched on the mediate signal.
 */
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class InitManagedViews : Command
    {
        [Inject]
        public IUIRootView[] uiRootViews { get; set; }
      
        [Inject]
        public IUIFlow uiFlow { get; set; }
          
        [Inject]
        public MediateViewSignal mediateViewSignal { get; set; }
        
        public override void Execute()
        {
            // The roots are stored first so that GetRootView, both below and in later transitions,
            // can find them.
            uiFlow.uiRootViews = uiRootViews;
            var existingPrefabs = new System.Collections.Generic.Dictionary<string, IMediatableView>();
            foreach (var uiRoot in uiRootViews)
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
            
            
            foreach (var item in uiFlow.screens)
            {
                UIScreen screenData = item.Value;
                
                if (screenData.recreate || screenData.lazyInstantiate)
                {
                    continue;
                }

                IMediatableView view = null;

                if (existingPrefabs.ContainsKey(screenData.prefabId))
                {
                    Log.Info("UI : FOUND SCREEN " + item.Key + 
                             " (" + screenData.prefabId + ":" + screenData.type + ")");
                    view = existingPrefabs[screenData.prefabId];
                    // An adopted view gets its prefab id as viewId, which is the key
                    // ManagedView.Remove uses to drop it from attachedPrefabs.
                    view.viewId = screenData.prefabId;
                }
                else if (uiFlow.GetRootView(screenData.type) != null)
                {   
                    // A creation that throws is logged, and the screen is left without a view
                    // rather than stopping the loop.
                    try
                    {
                        view = uiFlow.GetRootView(screenData.type).CreateSubView(screenData.prefabId);
                        
                        Log.Info("UI : CREATING SCREEN " + item.Key + " (" + screenData.prefabId + 
                                 ":" + screenData.type + ")");
                    }
                    catch (System.Exception) 
                    {
                        view = null;
                        Log.Info("No Prefab  " +  screenData.prefabId);
                    }
                }
                else
                {
                    Log.Error("UI : COULD NOT FIND UIROOT OF TYPE " + screenData.type + 
                              " REQUIRED BY " + screenData.prefabId);
                } 
                
                // Only views that were found or created get mediated; a failed or rootless screen
                // is skipped.
                if (view != null)
                {
                    mediateViewSignal.Dispatch(view);
                }
            }
        }
    }
}
