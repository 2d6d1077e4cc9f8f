using System;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class NewLevelBase : Command 
    {
        [Inject] 
        public ILevelList levelList { get; set; }

        protected string CreateNewLevelId()
        {
            var list = new System.Collections.Generic.List<String>();
            for(var i = 0; i < levelList.levels.Count; i++)
            {
                ILevel tmp = levelList.levels[i];
                list.Add(tmp.id);
            }

            String newId;
            do
            {
                newId = Guid.NewGuid().ToString("N");
            } 
            while (list.Contains(newId));

            return newId;
        }
    }
}
