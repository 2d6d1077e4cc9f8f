/*
 * A JSON-updateable store of dice bonus buffs that hands out a random buff filtered by gold, boss
 * and mini flags.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;




namespace TorreDor
{
	public interface IDiceBuffDic : IUpdateable
    {
        List<IDiceBuff> bonusBuffList { get; }
		void UpdateBonus (JSONNode data);
        IDiceBuff GetRandomBonusBuff(bool is_gold,bool hasBoss, bool isMini, IList<int> selectedBuffs = null, bool forceGoldBonus = false);
    }
		

}
