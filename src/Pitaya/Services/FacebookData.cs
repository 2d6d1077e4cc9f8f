/*
 * Serializable holder for one Facebook link string with public get and set.
 */
using System;


namespace Pitaya.Services{
	[Serializable]
	public class FacebookData{
		public  string link { get; set; }

	}
}
