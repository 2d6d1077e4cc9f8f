/*
 * A helper that writes combos into a caller-supplied list for the given indices, with a quitEarly
 * flag.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public interface IFindCombosHelper
    {
        void Execute(IList<Combo> combos, IList<int> indices, bool quitEarly);
    }
}
