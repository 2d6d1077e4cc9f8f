/*
 * Loads all level chapters, counts visible event and normal chapters, and sorts the chapters by
 * start level so lookups by level and by id can scan one list.
 */
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;
using System;

namespace TorreDor
{
    public class ThemeLevelList : IThemeLevelList, IUpdateable
    {
        public List<IThemeLevel>    themeLevels{
            get{return this._themeLevels;}

            set{this._themeLevels = value;}
        }

        private List<IThemeLevel> _themeLevels = new List<IThemeLevel>();

		private int eventCount;
		private int normalCount;
        /// <summary>
        /// Starts from the first chapter, so the list must not be empty, and scans all chapters so
        /// the last match wins. A chapter covers start_level through start_level plus star/3; with
        /// start 30 and star 180 that is levels 30 to 90.
        /// </summary>
        public IThemeLevel getThemeByLevel(int level)
        
        {
            IThemeLevel rst = null;
            
            rst = themeLevels[0];

            for(int index =0;index< themeLevels.Count;index++)
            {

                IThemeLevel temp = themeLevels[index];
                
                if(level >= temp.start_level &&level <= temp.start_level+temp.star/3){
                    rst = temp;
                }
                

            }
            
            return rst;
        }
        public IThemeLevel getThemeByID(int id){

            for(int index =0;index< themeLevels.Count;index++)
            {
                IThemeLevel temp = themeLevels[index];
                if(temp.themeID == id){
                    return temp;
                }
            }
            return null;
        }

        public void Update(JSONNode data)
        {

            this.themeLevels.Clear();
            eventCount = 0;
            normalCount = 0;
            foreach(JSONNode item in data.GetCollection("content"))
            {
                var themeLevel = new ThemeLevel();
                themeLevel.Update(item);
				// Only chapters with a positive order are counted. Ids above 50 count as event
				// books, ids below 50 as normal books, and id 50 as neither.
				if(themeLevel.themeID>50  &&  themeLevel.order >0){
					eventCount ++;
				}else if(themeLevel.themeID<50 && themeLevel.order>0){
					normalCount ++;
				}
                this.themeLevels.Add(themeLevel);
            }
			// Because the list is sorted ascending, getThemeByLevel returns the covering chapter
			// with the highest start when ranges overlap.
			themeLevels.Sort((IThemeLevel a,IThemeLevel b)=>{
					return a.start_level.CompareTo(b.start_level);
			});
        }
		public int GetTotalEventBooks(){
			return eventCount;
		}
		public int GetTotalNormalBooks(){
			return normalCount;
		}
    }
}
