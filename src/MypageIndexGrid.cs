/*
 * Builds and highlights a row of indicators. SetIndex instantiates num copies of indexObj into the
 * grid, lays them out and highlights the first. Toggle turns on the indicator at one position and
 * turns every other one off.
 */
using UnityEngine;
using System.Collections.Generic;

public class MypageIndexGrid : MonoBehaviour
{
    [HideInInspector]
    List<Transform> indexList;

    public UIGrid grid;
    public GameObject indexObj;

    public void SetIndex(int num)
    {
        indexList = grid.GetChildList();

        if(num > 0)
        {
            for (int i = 0; i < num; i++)
            {
                GameObject item = CreateItem(indexObj);
                grid.AddChild(item.transform);
                item.transform.localScale = Vector3.one;
            }
    
            grid.repositionNow = true;
            grid.Reposition();
    
            // The list is read again after adding so Toggle sees the new items; children already
            // in the grid are kept, so indicators pile up unless Clear has run.
            indexList = grid.GetChildList();
            Toggle(0);
        }
    }

    public void Clear()
    {
        NGUITools.DestroyChildren(grid.transform);
    }

    GameObject CreateItem(GameObject src)
    {
        var ret = Instantiate(src);
        return ret;
    }

    public void Toggle(int index)
    {
        // Every child must carry MypageIndex; an index outside the list turns all indicators off.
        for(int i = 0; indexList != null && i < indexList.Count; i++)
        {
            MypageIndex mi = indexList[i].GetComponent<MypageIndex>();
            if(i == index)
            {
                mi.SetIndexState(true);
            }
            else
            {
                mi.SetIndexState(false);
            }
        }
    }
}
