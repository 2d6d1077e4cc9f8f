using UnityEngine;



public class WorldMapLayer : MonoBehaviour
{
    [SerializeField]
    public float offset_x = 0;

    [HideInInspector]
    public Vector3 initPostion;

    private void Awake()
    {
        // Saves the starting local position so Reset can return the layer there later.
        initPostion = transform.localPosition;
    }

    public void Reset()
    {
        transform.localPosition = initPostion;
    }
}
