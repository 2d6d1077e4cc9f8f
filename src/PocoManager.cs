/*
 * An empty component that declares no fields or methods of its own.
 */
using TorreDor;

using UnityEngine;
using System.Diagnostics;
using GAF.Asset.Data;
using Debug = UnityEngine.Debug;

public class PocoManager : MonoBehaviour
{
	
}
