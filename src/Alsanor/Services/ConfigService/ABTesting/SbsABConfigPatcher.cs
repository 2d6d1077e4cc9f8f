/*
 * Applies A/B test patches to a parsed JSON config in place. Each patch's value is parsed and its
 * dotted key is split into path segments, then the tree is walked to the parent of the last
 * segment and only an existing value there is replaced. Patches run in list order, so a later
 * patch on the same path overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace Alsanor.Services.ConfigService.ABTesting
{
    public static class SbsABConfigPatcher
    {
        /// <summary>
        /// Every patch key must begin with this segment. It marks the config root and is skipped
        /// during the walk.
        /// </summary>
        public const string AB_CONFIG_START_STRING = "$";
        public const char AB_CONFIG_SPLIT_CHAR = '.';

        public static void RewriteConfig(JSONNode config, List<List<SbsAbTestPatchConfig>> patchSets)
        {
            if (config == null || patchSets == null)
            {
                return;
            }

            foreach (List<SbsAbTestPatchConfig> patches in patchSets)
            {
                RewriteConfig(config, patches);
            }
        }

        public static void RewriteConfig(JSONNode config, List<SbsAbTestPatchConfig> patches)
        {
            if (config == null || patches == null)
            {
                return;
            }

            foreach (SbsAbTestPatchConfig patch in patches)
            {
                RewritePatch(patch, config);
            }
        }

        private static void RewritePatch(SbsAbTestPatchConfig patch, JSONNode config)
        {
            string key = patch.key ?? "";
            JSONNode valueNode = patch.value;

            JSONNode value = null;
            try
            {
                // Wrapping the value's text in brackets lets any JSON text, even a bare number or
                // string, parse as the single element of an array. If parsing fails, the original
                // node is used as it is.
                value = ((JSONArray)JSON.Deserialize("[" + valueNode + "]"))[0];
            }

            catch (Exception)
            {
                value = valueNode;
            }

            if (key == null || value == null)
            {
                return;
            }

            // Example: "$.levels.3.moves.*" becomes "$.levels.3.moves", which splits into "$",
            // "levels", "3" and "moves".
            key = key.Replace(".*", "");

            string[] keys = key.Split(AB_CONFIG_SPLIT_CHAR);
            if (keys == null || keys.Length <= 1 || !keys[0].Equals(AB_CONFIG_START_STRING))
            {
                return;
            }

            FindConfigLeafAndRewrite(config, keys, value);
        }

        /// <summary>
        /// The loop starts at segment 1 to skip the root marker. A missing segment ends the walk
        /// silently, so keys are never added. The last segment is checked with GetChildForKey and
        /// then replaced on its parent.
        /// </summary>
        private static void FindConfigLeafAndRewrite(JSONNode current, string[] keys, JSONNode value)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                JSONNode next = GetChildForKey(current, keys[i]);

                if (next == null)
                {
                    break;
                }

                if (i == keys.Length - 1)
                {
                    RewriteValue(current, keys[i], value);
                }
                else
                {
                    current = next;
                }
            }
        }

        private static JSONNode GetChildForKey(JSONNode node, string key)
        {
            int index;

            // A numeric segment indexes a collection only when it is within range. On a dictionary
            // it falls through and is looked up as an ordinary key.
            if (int.TryParse(key, out index) && node.IsCollection() && node.AsCollection().Count > index)
            {
                return node.AsCollection()[index];
            }

            if (node.IsDictionary() && node.AsDictionary()[key] != null)
            {
                return (node.AsDictionary()[key]);
            }

            return null;
        }

        private static void RewriteValue(JSONNode node, string key, JSONNode value)
        {
            int index;

            if (int.TryParse(key, out index) && node.IsCollection() && node.AsCollection().Count > index)
            {
                node.AsCollection()[index] = value;
            }
            else if (node.IsDictionary() && node.AsDictionary()[key] != null)
            {
                node.AsDictionary()[key] = value;
            }
        }
    }
}
