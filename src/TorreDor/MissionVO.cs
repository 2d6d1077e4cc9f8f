/*
 * Carries one progress report: the mission type, a parameter, a count, and whether the count
 * replaces stored progress instead of adding to it.
 */
namespace TorreDor {

	public class MissionVO {

		public int mission_type;
		public int mission_param;
		public int done_times;
		public bool replace;

		public MissionVO(int type, int param, int done_times = 1, bool replace = false) {
			this.mission_type = type;
			this.mission_param = param;
			this.done_times = done_times;
			this.replace = replace;
		}
	}
}
