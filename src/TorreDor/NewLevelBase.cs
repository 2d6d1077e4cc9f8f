/*
 * A base command that makes level ids not yet used by any level in the current level list.
 */
using System;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class NewLevelBase : Command 
    {
        [Inject] 
        public ILevelList levelList { get; set; }

        /// <summary>
        /// Collects every existing id, then draws GUIDs in "N" form (32 hex digits, no hyphens)
        /// until one is not among them; a collision only costs another draw.
        /// </summary>
        protected string CreateNewLevelId()
        {
            var existingIds = new System.Collections.Generic.List<String>();
            for(var i = 0; i < levelList.levels.Count; i++)
            {
                ILevel tmp = levelList.levels[i];
                existingIds.Add(tmp.id);
            }

            String newId;
            do
            {
                newId = Guid.NewGuid().ToString("N");
            } 
            while (existingIds.Contains(newId));

            return newId;
        }
    }
}
