/*
 * Contract for one configured activity record: an argument string, a numeric type, start and end
 * times, a minimum version string and a usable flag, all settable. Export returns the record as a
 * string-to-string dictionary.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{	
	public interface IActivity : IUpdateable
	{
		string arg {get;set;}
        int type { get; set; }
        DateTime start_time { get; set; }
        DateTime over_time { get; set; }
        string minVer { get; set; }
        int usable { get; set; }

        IDictionary<string,string> Export();
	}
}
