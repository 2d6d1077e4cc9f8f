/*
 * Tracks a row-by-column grid of numbered child slots and picks free horizontal runs of a given
 * length. Awake collects the slots, sorts the item slots and calls ResetGrid, which fills the grid
 * and the sorted name list that GetValidPositions and GetRandomPosition scan. A non-null grid cell
 * means the slot is free. RemovePosition nulls a placed run and AddPosition restores one cell, so
 * callers must pair them to keep the grid accurate. Slot names must parse as integers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PositionGrid : MonoBehaviour
{
    /// <summary>
    /// Grid bounds: every AStartIndex child needs i below row and j below column, or ResetGrid
    /// throws.
    /// </summary>
    public int row;
    public int column;
    [HideInInspector] public HidePositionField[] itemPositions;
    public GameObject itemPositionGroup;
    public GameObject avatarPositionGroup;
    private AStartIndex[] indies;
    /// <summary>
    /// Free slots by (i, j); a null cell is either taken or has no slot.
    /// </summary>
    private AStartIndex[,] grid;
    /// <summary>
    /// Slot names in the order GetValidPositions scans them; IsContainForbiddenPos treats
    /// consecutive entries as one run.
    /// </summary>
    private List<string> index_keys = new List<string>();
    private Dictionary<string, AStartIndex> name_index_map = new Dictionary<string, AStartIndex>();

    void Awake()
    {
        indies = GetComponentsInChildren<AStartIndex>();
        itemPositions = itemPositionGroup.GetComponentsInChildren<HidePositionField>();
        // Orders item slots by the numeric value of their names, so "2" comes before "10".
        Array.Sort(itemPositions, new CompareTransformName());
        ResetGrid();
    }

    public void ClearItems()
    {
        for(int i = 0; i < itemPositions.Length; i++)
        {
            NGUITools.DestroyChildren (itemPositions [i].transform.transform);
        }
    }

    public void ClearAvatar()
    {
        for(int i = 0; i < indies.Length; i++)
        {
            NGUITools.DestroyChildren (indies [i].transform);
        }
    }


    public void ResetGrid()
    {
        grid = null;
        grid = new AStartIndex[row, column];
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                grid[i, j] = null;
            }
        }
        name_index_map.Clear ();
        index_keys.Clear ();
        //填充grid和name map
        for (int i = 0; i < indies.Length; i++)
        {
            AStartIndex index = indies[i];

            // A second slot with the same i and j overwrites the first here.
            grid[index.i, index.j] = index;
            
            string name = index.gameObject.name;
            name_index_map [name] = index;
            index_keys.Add (name);
        }

        index_keys.Sort ((a, b) => int.Parse (a.Trim ()).CompareTo (int.Parse (b.Trim ())));
        
    }

    //取出所有含有连续num个空位的position
    public List<AStartIndex> GetValidPositions(int num, List<int> forbiddenPos)
    {
        List<AStartIndex> validPositions = new List<AStartIndex>();

        for (int i = 0; i < index_keys.Count; i++)
        {
            AStartIndex pos = GetPositionByName (index_keys[i]);
            
            
            if (IsSpaceOKByNum(pos, num, forbiddenPos) == true)
            {
                // Also rejects the run when any of the num names listed from this start in
                // index_keys is forbidden.
                if (IsContainForbiddenPos (i, num, forbiddenPos) == false) {
                    validPositions.Add (pos);
                }
            }
        }
        return validPositions;
    }

    bool IsContainForbiddenPos(int start, int num, List<int> forbiddenPos)
    {
        for(int i = 0;i < num;i++)
        {
            int index = start + i;
            if (index < index_keys.Count) {
                string s = index_keys [index];
                int pos = int.Parse (s.Trim ());
                if (forbiddenPos != null && forbiddenPos.Contains (pos)) {
                    return true;
                }
            }
        }

        return false;
    }

    public AStartIndex GetPositionByName(string name)
    {
        return name_index_map [name];
    }

    //检查方格开始起连续num个position是不是空“”
    bool IsSpaceOKByNum(AStartIndex start, int num, List<int> forbiddenPos)
    {
        // The start's own number is checked first; int.Parse throws if the name is not numeric.
        int position = int.Parse(start.name.Trim ());
        if (forbiddenPos != null && forbiddenPos.Contains (position)) {
            return false;
        }
        int i = start.i;
        int j = start.j;
        //是否连续空置position
        for (int x = 0; x < num; x++)
        {
            // Example: with column 5, start j 3 and num 2, cells 3 and 4 are checked; with num 3,
            // k reaches 5 and the run fails.
            int k = j + x;
            //target position 超出了头不满足条件
            if (k >= column)
            {
                return false;
            }
            //如果position之间有空位不满足条件
            if (grid[i, k] == null)
            {
                return false;
            }
        }

        return true;
    }

    public AStartIndex GetRandomPosition(int num, List<int> forbiddenPos)
    {
        List<AStartIndex> validPositions = GetValidPositions(num, forbiddenPos);
        if (validPositions.Count == 0)
            return null;
        // The upper bound is exclusive for ints, so every list entry can be picked.
        int randomVal = UnityEngine.Random.Range(0, validPositions.Count);
        return validPositions[randomVal];
    }

    public void RemovePosition(AStartIndex start, int num)
    {
        int i = start.i;
        int j = start.j;

        for (int x = 0; x < num; x++)
        {
            int k = j + x;
            //target position 超出了头不满足条件
            if (k >= column)
            {
                break;
            }
            string name = start.gameObject.name;
            // Only the start's name leaves index_keys; the other covered cells stay listed but
            // fail IsSpaceOKByNum because their cells are now null.
            index_keys.Remove (name);
            grid[i, k] = null;
        }
    }

    public void AddPosition(int i, int j)
    {
        AStartIndex index = GetIndex (i, j);
        grid [i, j] = index;

        string name = index.gameObject.name;
        if (index_keys.Contains (name) == false) {
            // A restored name goes to the end of index_keys, not back to its sorted place.
            index_keys.Add (name);
        }

    }

    AStartIndex GetIndex(int i, int j)
    {
        AStartIndex index = null;

        for (int x = 0; x < indies.Length; x++) {
            index = indies [x];
            if (index.i == i && index.j == j) {
                return index;
            }
        }
        return index;
    }


    // Use this for initialization
    void Start()
    {

    }
}

public class CompareTransformName : IComparer<HidePositionField>
{
    public int Compare(HidePositionField a, HidePositionField b)
    {
        int aint = int.Parse (a.name);
        int bint = int.Parse (b.name);
        // Compares the integer values of the names; a non-numeric name makes int.Parse throw.
        return Math.Sign (aint - bint);
    }
}
