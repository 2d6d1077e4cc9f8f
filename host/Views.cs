// The host's part in a view prefab (no art ships, so a prefab loads as a blank placeholder): a prefab that the code
// loads on its own, not as a part of another, is given the view that Unity's prefab would carry. Its Resources path
// names the view class: its last part is the class itself ("HighscoreView"), or its name with "View" added
// ("Prefabs/Game/Board" is a BoardView), or with a "Screen" ending turned into "View" ("NetScoutScreen" is a
// NetScoutView), or else the class that implements the I...View interface of that name (the one the mediators are
// registered for). A screen class (a WireableView) is not put on the prefab itself: the prefab is a ManagedView
// container whose portrait screen is the prefab PATH/CLASS with the screen on it, as the orientated mediators expect
// (a screen that a plain mediator serves goes on the prefab itself). The view's fields are filled as the host fills a
// scene's (SceneRoot.Add). A prefab that already has its view (or its screen's container) from the host's prefab table
// is kept as it is; one that holds another view (the game screen's container) gets its own beside it.
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor.Host
{
    public static class Views
    {
        private const string SCREEN_SUFFIX = "Screen";
        private const string VIEW_SUFFIX = "View";

        // How deep the placeholder being made sits: the parts a prefab's view or table entry loads are made inside it.
        private static int nesting;

        // Gives the placeholder made for path the host's parts: the prefab table's entries, then its view.
        public static void PlaceholderMade(string path, GameObject go)
        {
            nesting++;
            try
            {
                foreach (var prefab in Boot.prefabs)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(path, prefab.Key))
                    {
                        prefab.Value(path, go);
                    }
                }
                if (nesting == 1)
                {
                    AddView(path, go);
                }
            }
            finally
            {
                nesting--;
            }
        }

        private static void AddView(string path, GameObject prefab)
        {
            var viewType = LookUpViewType(path);
            if (viewType == null || prefab.GetComponent(viewType) != null || prefab.GetComponent(typeof(ManagedView)) != null)
            {
                return;
            }
            if (typeof(WireableView).IsAssignableFrom(viewType) && !HasPlainMediator(viewType))
            {
                var screenPrefab = (GameObject)Resources.Load(path + "/" + viewType.Name, typeof(GameObject));
                prefab.AddComponent<ManagedView>()._portraitScreen = (WireableView)SceneRoot.Add(screenPrefab, viewType.FullName, path + "/" + viewType.Name);
            }
            else
            {
                SceneRoot.Add(prefab, viewType.FullName, path);
            }
        }

        private static Type LookUpViewType(string path)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var names = new List<string> { name, name + VIEW_SUFFIX };
            if (name.EndsWith(SCREEN_SUFFIX, StringComparison.Ordinal) && name.Length > SCREEN_SUFFIX.Length)
            {
                names.Add(name.Substring(0, name.Length - SCREEN_SUFFIX.Length) + VIEW_SUFFIX);
            }
            var assembly = typeof(Engine).Assembly;
            foreach (var candidate in names)
            {
                var type = assembly.GetType("TorreDor." + candidate) ?? assembly.GetType(candidate);
                if (IsViewComponent(type))
                {
                    return type;
                }
            }
            foreach (var candidate in names)
            {
                var contract = assembly.GetType("TorreDor.I" + candidate);
                if (contract == null || !contract.IsInterface)
                {
                    continue;
                }
                foreach (var type in assembly.GetTypes())
                {
                    if (contract.IsAssignableFrom(type) && IsViewComponent(type))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        // True when a mediator that is not an orientated one (a plain Mediator of one of the view's interfaces, as the
        // inbox's) serves the view class: such a screen is mediated itself, so it goes on the prefab with no container.
        private static bool HasPlainMediator(Type viewType)
        {
            foreach (var type in typeof(Engine).Assembly.GetTypes())
            {
                if (!type.IsAbstract && !typeof(IOrientatedMediator).IsAssignableFrom(type) && Array.Exists(type.GetInterfaces(), contract =>
                    contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(IMediator<>) && contract.GetGenericArguments()[0].IsAssignableFrom(viewType)))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsViewComponent(Type type)
        {
            return type != null && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)
                && typeof(IMediatableView).IsAssignableFrom(type);
        }
    }
}
