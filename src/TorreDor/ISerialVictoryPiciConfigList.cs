using Alsanor.Foundation.Json;
using System;
using TorreDor.Level;

namespace TorreDor
{
    public interface ISerialVictoryPiciConfigList : IUpdateable
    {
        bool IsInLevelRange(int pici, int levelId);

        int CurrentPici(DateTime nowDate);

        SerialVictoryPiciItemConfig CurrentConfig(int id);
    }
}
