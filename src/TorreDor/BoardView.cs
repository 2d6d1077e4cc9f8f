/*
 * Displays the game board and turns touch gestures on it into cell indices. Each touch collider
 * child carries its cell index in a TouchIndex component, and OnDrag and OnTap read it back and
 * raise the view's events, but only while acceptingInput is true. Component views are spawned from
 * pools and parented under the board, and ClearBoard tears all of them down. Block edge overlays
 * are instantiated per cell from a bitmask and tracked per index in blockEdges so that an edit can
 * replace them. They are placed with a grid-to-screen mapping built from the default width and
 * height.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using UnityEngine;
using PathologicalGames;
using calmefen;

namespace TorreDor
{
  public class BoardView : MediatableView, IBoardView
  {
    public GameObject BlockEdge1;
    public GameObject BlockEdge2;
    public GameObject BlockEdge4;
    /// <summary>
    /// Maps a cell index to the edge objects spawned for it, so AddBlockEdge and ClearBlockEdge can
    /// destroy exactly those objects.
    /// </summary>
    private Dictionary<int, List<GameObject>> blockEdges = new Dictionary<int, List<GameObject>>();

    public event Action<int> onDragStarted;
    public event Action<int, int> onDragged;
    public event Action<int> onTapped;
    public event Action onApplicationQuit;

    public bool acceptingInput { get; set; }

    /// <summary>
    /// The pool key is the last path segment, so "Items/Gems/Red" is looked up as "Red". The Gems
    /// pool is used when it already knows the key; otherwise the prefab is loaded and registered
    /// with GamePool on first use and spawned from there.
    /// </summary>
    public IComponentView CreateViewComponent(string prefabPath_str, string id = null)
    {
      GameObject view = null;

      string[] cutted_str = prefabPath_str.Trim().Split('/');
      string prefabKey_str = cutted_str[cutted_str.Length - 1];

      if (PoolManager.Pools["Gems"].prefabs.ContainsKey(prefabKey_str))
      {
        view = PoolManager.Pools["Gems"].Spawn(prefabKey_str, transform).
            gameObject;
        ViewUtilitites.SetLayerRecursively(view, view.layer);
        
      }
      else
      {
        if (!GamePool.instance.HasPrefabPool(prefabKey_str))
        {
          GameObject prefab_go = ResourcesEx.LoadResourcesOrLocal<GameObject>(prefabPath_str);
          GamePool.instance.AddPrefab(prefab_go.transform);
        }
        view = GamePool.instance.Spawn(prefabKey_str).gameObject;
        view.AttachGameObjectAsChild(this.gameObject);
      }
      // With a null id the name is just the key, since concatenating null adds nothing.
      view.name = prefabKey_str + id;

      var componentView = view.GetComponent<ComponentView>();
      var spiderComponent = view.GetComponent<SpiderComponentView>();
      // ComponentView is preferred over SpiderComponentView, and a plain ComponentView is added
      // when the prefab has neither, so the caller gets a view reset to its initial state.
      if (componentView == null && spiderComponent == null)
      {
        componentView = view.AddComponent<ComponentView>();
      }

      if (componentView != null)
      {
        componentView.SetToInitalState();
        return componentView;
      }
      else if (spiderComponent != null)
      {
        spiderComponent.SetToInitalState();
        return spiderComponent;
      }
      else
      {
        Debug.LogError("BoardView CreateViewComponent null " + prefabPath_str);
        return null;
      }
    }

    protected override void Awake()
    {
      
    }

    void Update()
    {
      // Escape is acted on only while the board is active in the hierarchy, so a hidden board does
      // not raise the quit event.
      if (gameObject.activeInHierarchy && Input.GetKeyDown(KeyCode.Escape))
      {
        onApplicationQuit();
      }
    }

    /// <summary>
    /// Each collider keeps the prefab's local z and takes x and y from the caller; the index
    /// written here is what GetIndex returns when a gesture later selects this collider.
    /// </summary>
    public void AddTouchCollider(float x, float y, int index)
    {
      var touchCollider = ViewUtilitites.CreateChildObjectFromPrefab("Prefabs/Game/TouchCollider", gameObject);
      var pos = touchCollider.transform.localPosition;
      pos.x = x;
      pos.y = y;
      touchCollider.transform.localPosition = pos;
      touchCollider.GetComponent<TouchIndex>().index = index;
    }


    /// <summary>
    /// Every drag update reports the origin and the current cell; the start event is raised only in
    /// the gesture's Started state, before the first onDragged of that gesture.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
      if (!acceptingInput || gesture == null || gesture.StartSelection == null)
      {
        return;
      }
      var startSelection = gesture.StartSelection;
      var originIndex = GetIndex(startSelection);

      if (gesture.State == GestureRecognitionState.Started && onDragStarted != null)
      {
        onDragStarted(originIndex);
      }
      var selection = gesture.Selection;
      if (startSelection != null && selection != null && onDragged != null)
      {
        var targetIndex = GetIndex(selection);
        onDragged(originIndex, targetIndex);
      }
    }

    private void OnTap(TapGesture gesture)
    {
      if (!acceptingInput || gesture == null)
      {
        return;
      }
      if (gesture.Selection != null && onTapped != null)
      {
        onTapped(GetIndex(gesture.Selection));
      }
    }

    /// <summary>
    /// Selections are expected to be touch colliders made by AddTouchCollider, which carry a
    /// TouchIndex.
    /// </summary>
    private int GetIndex(GameObject selection)
    {
      return selection.GetComponent<TouchIndex>().index;
    }

    /// <summary>
    /// Pooled temporary objects are cleared first. Then every ComponentView under the board,
    /// inactive ones included, is told to remove itself at once, and after that all children are
    /// destroyed. Any exception is logged and not rethrown.
    /// </summary>
    public void ClearBoard()
    {
      try
      {
        GamePool.instance.ClearTmpPool();

        if (this.transform != null)
        {
          var views = GetComponentsInChildren<ComponentView>(true);
          if (views != null)
          {
            for (int i = 0; views != null && i < views.Length; i++)
            {
              views[i].Remove(0f);
            }
          }
          NGUITools.DestroyChildren(this.transform);
        }
      }
      catch (Exception e)
      {
        Log.Error("BoardView Clear null " + this.transform);
      }
    }

    public override void Remove()
    {
      
    }

    public void ResetBoard()
    {
      transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Each cell's edge value is a bitmask read from the level at the cell's grid position. Bits 1,
    /// 2 and 4 each add their own overlay, so a value of 5 spawns BlockEdge1 and BlockEdge4 at the
    /// same position, and 0 spawns none. Grid coordinates and positions come from the injected
    /// board.
    /// </summary>
    public void CreatBlockEdge(ILevelList LevelList, IBoard board)
    {
      var level = LevelList.level;
      for (int index = 0; index < board.count; index++)
      {
        var x = board.GetGridX(index);
        var y = board.GetGridY(index);
        int d = int.Parse(level.GetFromBlockEdge(x, y));
        if ((d & 1) > 0)
        {
          var cover = Instantiate(BlockEdge1, transform);
          cover.transform.localPosition = board.GetScreenPos( index);
          AddBlockDic(index, cover);
        }
        if ((d & 2) > 0)
        {
          var cover = Instantiate(BlockEdge2, transform);
          cover.transform.localPosition = board.GetScreenPos(index);
          AddBlockDic(index, cover);
        }
        if ((d & 4) > 0)
        {
          var cover = Instantiate(BlockEdge4, transform);
          cover.transform.localPosition = board.GetScreenPos(index);
          AddBlockDic(index, cover);
        }
      }
    }

    /// <summary>
    /// Appends to the cell's list, creating that list on first use of the index.
    /// </summary>
    void AddBlockDic(int index ,GameObject go)
    {
      if(blockEdges.ContainsKey(index))
        blockEdges[index].Add(go);
      else
      {
        blockEdges.Add(index, new List<GameObject>());
        blockEdges[index].Add(go);
      }
    }
    /// <summary>
    /// Writes the new value into the level data, then destroys the cell's existing overlays before
    /// spawning new ones, so repeated edits of one cell never stack objects. Grid and screen
    /// positions here come from this view's own mapping rather than from IBoard. The value is saved
    /// as d.ToString(), so an input of "05" is stored as "5".
    /// </summary>
    public void AddBlockEdge(int index, string dirStr)
    {
      var x = GetGridX(index);
      var y = GetGridY(index);
      int d = int.Parse(dirStr);
      ModelInstance.Instance.levelListService.level.SetToBlockEdge(x, y, d.ToString());
      
      if (blockEdges.ContainsKey(index))
      {
        foreach (var go in blockEdges[index])
        {
          Destroy(go);
        }
        blockEdges[index].Clear();
      }

          if ((d & 1) > 0)
          {
            var cover = Instantiate(BlockEdge1, transform);
            cover.transform.localPosition = GetScreenPos(index);
          AddBlockDic(index, cover);
          }
          if ((d & 2) > 0)
          {
            var cover = Instantiate(BlockEdge2, transform);
            cover.transform.localPosition = GetScreenPos(index);
          AddBlockDic(index, cover);
          }
          if ((d & 4) > 0)
          {
            var cover = Instantiate(BlockEdge4, transform);
            cover.transform.localPosition = GetScreenPos(index);
          AddBlockDic(index, cover);
          }
        }
 

    public void ClearBlockEdge()
    {
      // Only the lists are cleared while the keys are iterated; the dictionary itself is emptied
      // after the loop.
      foreach(var index in blockEdges.Keys)
      {
        foreach (var go in blockEdges[index])
        {
          Destroy(go);
        }
        blockEdges[index].Clear();
      }
      blockEdges.Clear();
    }



    /// <summary>
    /// Column of a cell in a row-major grid of DEFAULT_WIDTH columns; a negative remainder is
    /// wrapped, so with 9 columns index -1 gives -1 + 9 = 8.
    /// </summary>
    int GetGridX(int index)
    {

      int columns = AppConstants.DEFAULT_WIDTH;
      var x = index % columns;
      if (x < 0)
      {
        x += columns;
      }
      return Mathf.Abs(x);
    }

    /// <summary>
    /// Row by floored division, so with 9 columns index 20 gives 2 and index -1 gives -1.
    /// </summary>
    int GetGridY(int index)
    {
      int columns = AppConstants.DEFAULT_WIDTH;
      var y = Mathf.FloorToInt(index / (float)columns);
      return y;
    }
    /// <summary>
    /// columns / -2 is integer division that truncates toward zero, so with 9 columns the offset is
    /// -4 and column 0 maps to screen x -4.
    /// </summary>
    public float GetScreenX(float x)
    {
      int columns = AppConstants.DEFAULT_WIDTH;
      float screenX = Math.Abs(x) + columns / -2;
      return screenX;
    }

    /// <summary>
    /// Odd columns are shifted by half a cell. With 9 rows, y 2 in an even column gives -(2 - 4) -
    /// 1 = 1, while in an odd column y becomes 1.5 and gives 1.5. A fractional x adds a further
    /// offset of up to half a cell, with its sign flipped in odd columns.
    /// </summary>
    public float GetScreenY(float y, float x)
    {
      int floorX = Mathf.FloorToInt(x);
      int rows = AppConstants.DEFAULT_HEIGHT;
      float offsetY = (x % 1) * -.5f;
      if (floorX % 2 != 0)
      {
        offsetY = -offsetY;
        y = y - .5f;
      }
      y = y + offsetY;
      float screenY = -(y + rows / -2) + -1;
      return screenY;
    }

    /// <summary>
    /// Combines the two mappings for one cell index; because grid x is whole here, only the
    /// odd-column half-cell shift applies.
    /// </summary>
    public Vector2 GetScreenPos(int index)
    {
      var _x = GetGridX(index);
      var _y = GetGridY(index);
      float x = GetScreenX(_x);
      float y = GetScreenY(_y, _x);
      return new Vector2(x, y);
    }
  }
}
