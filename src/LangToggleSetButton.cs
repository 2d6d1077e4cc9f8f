/*
 * Setting isToggle activates the on object and deactivates the off object, or the reverse, and
 * stores the value.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// Language toggle set button.
/// </summary>
public class LangToggleSetButton: MonoBehaviour
{
    public string lang;
    public GameObject on;
    public GameObject off;
    bool _isToggle = false;

    public bool isToggle
    {
        get{ return _isToggle; }
        set
        {
            _isToggle = value;
            on.SetActive(value);
            off.SetActive(!value);
        }
    }
}
