using System;

namespace Pitaya.Services
{
	[Serializable]
	public class CodeData
	{
		public int status { get; set; } // 0 - wait login, 1 - begin to use, 2 - using,  3 - used, 4 - expire
		public int type { get; set; }
		public string content { get; set; }
		public string code { get; set; }
		public FacebookData facebook { get; set; }
	}
}
