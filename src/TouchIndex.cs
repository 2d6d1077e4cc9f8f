/*
 * A bare property with no logic, which reads 0 until something sets it.
 */
using UnityEngine;

//a script attached to a sprite record which touch index this sprite
//contains, -1 if not in use
public class TouchIndex : MonoBehaviour
{

    public int index { get; set; }
}
