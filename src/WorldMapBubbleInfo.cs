/*
 * Holds the sprite and two position offsets for a world-map bubble.
 */
using UnityEngine;


public class WorldMapBubbleInfo : MonoBehaviour
{

    [SerializeField]
    public UISprite sprite;

    [SerializeField]
    public Vector3 bubbleOffset = Vector3.zero;

    public Vector3 heartBubbleOffset = Vector3.zero;
}
