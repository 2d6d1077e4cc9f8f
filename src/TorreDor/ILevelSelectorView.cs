/*
 * Contract for the editor's level selector: it is given the keys to listen for and raises
 * onLevelKey for each one pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ILevelSelectorView : IMediatableView
    {
        event Action<KeyCode> onLevelKey;

        HashSet<KeyCode> levelKeys { set; }
    }
}
