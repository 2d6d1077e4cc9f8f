/*
 * Connects the board view to the rest of the game through injected signals and shared game state.
 * OnRegister subscribes signal listeners and view events, and OnRemove detaches the same set after
 * first switching off view input. Drag and tap events from the view are checked against the
 * current phase here and become drag, tap or editor-tap signals. Incoming signals drive the view
 * to create components, touch colliders and block edges, to clear itself, or to ignore input for a
 * time. The view's acceptingInput flag is the shared switch that the lock and game-start handlers
 * turn off and later back on through Loom.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using System;
using Alsanor.Strange.Mediators;



using Alsanor.Foundation.Json;

namespace TorreDor
{
  using Entitas;
  using Entitas.Unity;
  using Object = UnityEngine.Object;
  using strange.extensions.dispatcher.eventdispatcher.api;

  public class BoardMediator : Mediator<IBoardView>
  {
    

    [Inject]
    public AddViewComponentSignal addViewComponent { get; set; }

    [Inject]
    public AddTouchColliderSignal addTouchCollider { get; set; }

    [Inject]
    public GameStartedSignal gameStarted { get; set; }


    [Inject]
    public InitBlockEdgeSignal initBlockEdge { get; set; }
    [Inject]
    public AddBlockEdgeEditorSignal addBlockEdgeEditor { get; set; }


    [Inject]
    public HandleDragInputSignal handleDragInput { get; set; }

    [Inject]
    public HandleTapInputSignal handleTapInput { get; set; }

    [Inject]
    public HandleEditorTapInputSignal handleEditorTapInput { get; set; }

    [Inject]
    public IGamePhases phases { get; set; }

    [Inject]
    public ICurrentMove move { get; set; }

    [Inject]
    public IPassiveSkillDataPerRound passiveSkillData { get; set; }

    [Inject]
    public LockBoardTapAndDrag lockBoardTapandDrag { get; set; }

    [Inject]
    public RemoveGameSignal removeGameSignal { get; set; }

    [Inject]
    public EscSignal escSignal { get; set; }

    [Inject]
    public ILevelList levelList { get; set; }

    [Inject]
    public IBoard board { get; set; }

    public override void OnRegister()
    {
      // The view's own method is registered directly, so touch collider requests reach the view
      // without passing through the mediator.
      this.addTouchCollider.AddListener(new Action<float, float, int>(this.view.AddTouchCollider));
      this.addViewComponent.AddListener(new Action<ViewComponent, string>(this.AddViewComponent));
      this.gameStarted.AddListener(new Action(this.GameStarted));
      this.initBlockEdge.AddListener(new Action(this.InitBlockEdge));
      this.addBlockEdgeEditor.AddListener(new Action<int, string>(this.AddBlockEdge));
      this.view.onDragStarted += new Action<int>(this.OnDragStarted);
      this.view.onDragged += new Action<int, int>(this.OnDragged);
      this.view.onTapped += new Action<int>(this.OnTapped);
      this.lockBoardTapandDrag.AddListener(new Action<float>(this.OnLockBoard));
      this.removeGameSignal.AddListener(new Action(this.OnRemoveGame));
      base.OnRegister();
      this.view.onApplicationQuit += new Action(this.OnApplicationQuit);
    }

    public override void OnRemove()
    {
      // Input is switched off before listeners are detached, so the view drops any gesture that
      // arrives during teardown.
      this.view.acceptingInput = false;
      this.addTouchCollider.RemoveListener(new Action<float, float, int>(this.view.AddTouchCollider));
      this.addViewComponent.RemoveListener(new Action<ViewComponent, string>(this.AddViewComponent));
      this.gameStarted.RemoveListener(new Action(this.GameStarted));
      this.initBlockEdge.RemoveListener(new Action(this.InitBlockEdge));
      this.addBlockEdgeEditor.RemoveListener(new Action<int, string>(this.AddBlockEdge));
      this.view.onDragStarted -= new Action<int>(this.OnDragStarted);
      this.view.onDragged -= new Action<int, int>(this.OnDragged);
      this.view.onTapped -= new Action<int>(this.OnTapped);
      this.lockBoardTapandDrag.RemoveListener(new Action<float>(this.OnLockBoard));
      this.removeGameSignal.RemoveListener(new Action(this.OnRemoveGame));
      base.OnRemove();
      this.view.onApplicationQuit -= new Action(this.OnApplicationQuit);
    }

    /// <summary>
    /// Raised by the view when Escape is pressed; the escape signal is held back while NGUITools
    /// reports a load in progress.
    /// </summary>
    private void OnApplicationQuit()
    {
      if (!NGUITools.IsLoading)
      {
        this.escSignal.Dispatch();
      }
    }

    private void OnRemoveGame()
    {
      this.view.ClearBoard();
    }

    /// <summary>
    /// Blocks board gestures for lockTime seconds, then reopens them through a delayed main-thread
    /// callback; the 2.5 sent by the boost flow keeps taps and drags ignored for 2.5 seconds.
    /// </summary>
    private void OnLockBoard(float lockTime)
    {
      this.view.acceptingInput = false;
      Loom.QueueOnMainThread(() => { this.view.acceptingInput = true; }, lockTime);
    }

    private void InitBlockEdge()
    {
      this.view.CreatBlockEdge(levelList,board);
    }
    private void AddBlockEdge(int index ,string dirStr)
    {
      this.view.AddBlockEdge(index, dirStr);
    }

    /// <summary>
    /// Keeps the board closed to input for the first 4.5 seconds after the game starts.
    /// </summary>
    private void GameStarted()
    {
      view.acceptingInput = false;
      Loom.QueueOnMainThread(() => { view.acceptingInput = true; }, 4.5f);
    }

    /// <summary>
    /// A drag that begins during the ReceivingInput phase starts a move; in any other phase the
    /// start cell is handled as a tap instead.
    /// </summary>
    private void OnDragStarted(int startIndex)
    {
      if (phases.currentType == PhaseType.ReceivingInput)
      {
        // Int32.MinValue can never equal a cell index, so the first OnDragged of this drag always
        // dispatches.
        this._target = Int32.MinValue;
        this.move.dragStarted = true;
      }
      else
      {
        this.OnTapped(startIndex);
      }
    }

    /// <summary>
    /// Last target index dispatched during the current drag; used to drop repeated drag updates
    /// over the same cell.
    /// </summary>
    private int _target;
    /// <summary>
    /// The view reports the drag on every gesture update, so a signal goes out only when the
    /// pointer reaches a new cell; updates over cells 5, 5 and 6 from origin 4 dispatch the pairs
    /// (4,5) and (4,6).
    /// </summary>
    private void OnDragged(int originIndex, int targetIndex)
    {
      if (_target != targetIndex)
      {
        _target = targetIndex;
        var data = new PairData(originIndex, targetIndex);
        this.handleDragInput.Dispatch(data);
      }
    }

    /// <summary>
    /// Also reached from OnDragStarted when a drag begins outside the ReceivingInput phase.
    /// </summary>
    private void OnTapped(int index)
    {
      // The editor's input phase (ActivateEditorInput) places the brush instead of playing.
      if (phases.currentType == PhaseType.Running)
        this.handleEditorTapInput.Dispatch(index);
      else
        this.handleTapInput.Dispatch(index);
    }


    /// <summary>
    /// The created view is stored back on the component, linking the game-side component to its
    /// board object; the id becomes part of the object's name.
    /// </summary>
    private void AddViewComponent(ViewComponent comp, string id)
    {
      comp.view = view.CreateViewComponent(comp.prefabId, id);
    }
  }
}
