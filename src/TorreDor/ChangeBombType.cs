/*
 * Component data for bombs that change type: candidate type IDs, steps needed per change and an
 * init flag.
 */
using Entitas;
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor
{
	//改造成所有炸弹类型的回改变类型使用
	public class ChangeBombType : Hex4Component
	{
		public List<string> bombTypeIDs;
		public int stepCount;//改变类型需要的步数
		public bool init;
	}
}
