using System;
using UnityEngine;
using Object = UnityEngine.Object;
#if SIMPLEJSON
using Alsanor.Foundation.Json;
#endif



public class WorldMapPathNodes : MonoBehaviour
{


}
