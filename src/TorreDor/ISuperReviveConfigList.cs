/*
 * Declares four random pickers refreshed through Update; GetRandomItemExcept takes a List<string>
 * of entries to skip.
 */
using System.Collections.Generic;

namespace TorreDor {
    public interface ISuperReviveConfigList : IUpdateable {
        int GetRandomBuffId();
        SuperReviveItemConfig GetRandomItem();
        SuperReviveItemConfig GetRandomItemExceptCharge();
        SuperReviveItemConfig GetRandomItemExcept(List<string> except);
    }
}
