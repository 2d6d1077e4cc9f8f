/*
 * Updateable config that resolves the current pici from a DateTime, checks a level id against a
 * pici, and returns a config by id.
 */
using Alsanor.Foundation.Json;
using System;

namespace TorreDor
{
    public interface ISerialVictoryPiciConfigList : IUpdateable
    {
        bool IsInLevelRange(int pici, int levelId);

        int CurrentPici(DateTime nowDate);

        SerialVictoryPiciItemConfig CurrentConfig(int id);
    }
}
