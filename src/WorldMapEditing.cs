using System;
using UnityEngine;
using Object = UnityEngine.Object;

#if SIMPLEJSON
using Alsanor.Foundation.Json;
#endif



public class WorldMapEditing : MonoBehaviour
{


    private void Start()
    {

    }


    private void Update()
    {

    }





}
