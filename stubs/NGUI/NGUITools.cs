// Stands in for NGUI's NGUITools helpers the game calls (AddChild, SetActive, Destroy, DestroyChildren, GetRoot,
// MarkParentAsChanged) and the game's own additions to it (IsLoading, LoadNGUITexture).
using UnityEngine;

public static class NGUITools
{
    // Set by the game while a level is being loaded.
    public static bool IsLoading { get; set; }

    // Instantiates prefab as a child of parent, keeping the prefab's name and taking the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform, false) : Object.Instantiate(prefab);
        go.name = prefab.name;
        if (parent != null)
        {
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    // A destroyed object is switched off and leaves its parent at once, so the parent's child list no longer holds it.
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        if (obj is GameObject go)
        {
            go.SetActive(false);
            go.transform.SetParent(null, true);
        }
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null)
        {
            Object.DestroyImmediate(obj);
        }
    }

    public static void DestroyChildren(Transform t)
    {
        while (t.childCount > 0)
        {
            Destroy(t.GetChild(0).gameObject);
        }
    }

    // The top object of go's hierarchy.
    public static GameObject GetRoot(GameObject go)
    {
        return go != null ? go.transform.root.gameObject : null;
    }

    // Widgets find their panel again after a move; there is nothing to redo here.
    public static void MarkParentAsChanged(GameObject go)
    {
    }

    // Loads the texture at path from Resources into the UITexture.
    public static void LoadNGUITexture(string path, UITexture texture)
    {
        if (texture != null)
        {
            texture.mainTexture = Resources.Load<Texture>(path);
        }
    }
}
