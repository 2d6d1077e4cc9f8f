/*
 * Reads one level chapter from JSON: its start level, id, name key, star count, display order and
 * a list of mini ids.
 */
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;
using System;

namespace TorreDor
{
    public class ThemeLevel : IThemeLevel, IUpdateable
    {
        private List<int>   _miniID = new List<int>();

        public int          start_level{get;set;}
        public int          themeID{get;set;}
        public string       themeName{get;set;}
        public string       themeName_key{get;set;}
        public List<int>    miniID{get{return _miniID;}}
        public int          star{get;private set;}
        public bool         isVisible{ get; private set;}
        public int          order{get;private set;}

        public void Update(JSONNode data)
		{
            this.start_level    = data.GetInt("start");
            // The stored start is one less than the JSON value; for example, a start of 31 is kept
            // as 30.
            this.start_level    -= 1;

            this.themeID        = data.GetInt("id");

            this.themeName_key  = data.GetString("name");

            this.InitMiniID(data.GetString("mini_id"));
            // Defaults to 180 when the key is missing.
            this.star           = data.GetInt("star", 180);
            // Only a positive order makes the chapter visible; zero or a negative order hides it.
            this.isVisible      = data.GetInt("order") > 0;
            this.order          = data.GetInt("order");
        }

        private void InitMiniID(string miniIDstr)
        {
            this.miniID.Clear();
            if(string.IsNullOrEmpty(miniIDstr))
            {
                return;
            }

            // Splits on '|' and parses each piece, so "3|7|12" yields 3, 7, 12; a non-numeric
            // piece makes int.Parse throw.
            string[] miniIdList = miniIDstr.Split(new char[]{'|'});
            foreach(string miniIdStr in miniIdList)
            {
                int miniId = int.Parse(miniIdStr);
                this.miniID.Add(miniId);
            }
        }
    }
}
