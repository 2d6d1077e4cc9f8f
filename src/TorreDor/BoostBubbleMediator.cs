/*
 * Drives the boost info bubble and applies the boosts the player picks. A show signal fills the
 * bubble from a skill, activates the boost and lays out its buttons, including the earliest expiry
 * among the user's time-limited copies. Accepting, cancelling, board input and timer expiry arrive
 * as view events or signals. The change-all-color boost is delayed behind a locked UI and an
 * animation, while other boosts apply at once. After a boost is applied, its use is reported
 * through the tracking signal, using the skill kept from the last show.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.Strange.Mediators;
using System;
using System.Collections.Generic;
using Alsanor.Strange;

namespace TorreDor
{
  using Entitas;
  using strange.extensions.dispatcher.eventdispatcher.api;

  public class BoostBubbleMediator : Mediator<IBoostBubbleView>
  {

    [Inject]
    public ShowBoostBubbleSignal showBoostBubble { get; set; }
    [Inject]
    public IBoost boost { get; set; }
    [Inject]
    public ILocalizationService localizationService { get; set; }
    [Inject]
    public EnterReceivingInputSignal enterReceivingInput { get; set; }
    [Inject]
    public ResetBoostSelectionSignal resetBoostSelection { get; set; }
    [Inject]
    public ITutorial tutorial { get; set; }
    [Inject]
    public AdvanceTutorialSignal advanceTutorial { get; set; }
    [Inject]
    public IColors colors { get; set; }
    [Inject]
    public ILevel level { get; set; }
    [Inject]
    public ICompanion companion { get; set; }
    [Inject]
    public IObjectives objectives { get; set; }
    [Inject]
    public IBoard board { get; set; }
    [Inject]
    public ResetCompanionTargetsSignal resetCompanionTargets { get; set; }
    [Inject]
    public ISkillDic skillDic { get; set; }
    [Inject]
    public PlayUIAnimationSignal playUIAnimationSignal { get; set; }
    [Inject]
    public BoostInputSignal boostInputSignal { get; set; }
    [Inject]
    public IUser user { get; set; }
    [Inject]
    public TrackBoostSignalCrossContex trackBoostSignal { get; set; }
    [Inject]
    public LockBoardTapAndDrag lockBardTapAndDrag { get; set; }
    [Inject]
    public PrepareHintSignal prepareHint { get; set; }
    [Inject]
    public InitGameViews initGameViews { get; set; }
    [Inject]
    public Pitaya.Services.IPitayaService pitaya { get; set; }

    /// <summary>
    /// Set each time the bubble is shown; AddBoostTrack reads it to build the tracking data.
    /// </summary>
    private ISkill currentSkill { get; set; }
    public override void OnRegister()
    {
      this.showBoostBubble.AddListener(new Action<bool, BoostType, ISkill>(this.ShowBoostBubble));
      this.view.cancelBoost += new Action(this.OnCancel);
      this.view.acceptBoost += new Action(this.OnAccept);
      this.view.onTimeOut += new Action(this.BoostTimeOut);
      this.boostInputSignal.AddListener(new Action<IBoost, int, strange.extensions.signal.impl.Signal>(this.OnBoostInput));
      this.initGameViews.AddListener(new Action(this.RefreshViews));
      base.OnRegister();
    }

    private void ShowBoostBubble(bool visible, BoostType type, ISkill skill)
    {
      view.visible = visible;
      if (visible)
      {
        this.currentSkill = skill;
        view.infoBubbleText = localizationService.GetText(skill.user_guide_key);
        view.iconName = skill.icon;
        boost.Activate(type);
        // Looked up with boost.type after Activate, and the smallest timestamp is kept, so for
        // entries 300, 100 and 200 the bubble counts down to 100.
        List<long> _timeL= user.timeLimitedBoosts[boost.type];
        bool isTimeLimited = _timeL.Count > 0;
        long num = 0;
        if (isTimeLimited)
        {
          num = _timeL[0];
          foreach (var l in _timeL)
          {
            if (num > l)
              num = l;
          }
        }
        
        // The accept button is hidden when the boost needs board selections, and cancel is offered
        // only while no tutorial is running.
        view.SetLayout(boost.type, boost.currentInfo.requiredSelections > 0,!tutorial.isActive,isTimeLimited,num);
      }
    }

    public override void OnRemove()
    {
      this.showBoostBubble.RemoveListener(new Action<bool, BoostType, ISkill>(this.ShowBoostBubble));
      this.view.cancelBoost -= new Action(this.OnCancel);
      this.view.acceptBoost -= new Action(this.OnAccept);
      this.view.onTimeOut -= new Action(this.BoostTimeOut);
      this.boostInputSignal.RemoveListener(new Action<IBoost, int, strange.extensions.signal.impl.Signal>(this.OnBoostInput));
      this.initGameViews.RemoveListener(new Action(this.RefreshViews));
      base.OnRemove();
    }

    /// <summary>
    /// For ColorChanger the choice runs in order: the companion's color if objectives still need
    /// it, else the first board color that objectives need, else the companion's color if it is on
    /// the board, else the first color on the board. "First" follows the dictionary's enumeration
    /// order. Any other boost type, or a board with no colored items, falls back to the companion's
    /// color.
    /// </summary>
    private ColorId ReplaceColorIfNotPresentAndNeededAndOnBoard(BoostType type)
    {
      if (type == BoostType.ColorChanger)
      {
        var companionColor = companion.currentColor;
        var colorCounts = GetColorCountsOnBoard();
        if (IsNeededInObjectives(companionColor))
        {
          return companionColor;
        }
        foreach (var other in colorCounts)
        {
          var key = other.Key;
          if (IsNeededInObjectives(key))
          {
            return key;
          }
        }
        if (colorCounts.ContainsKey(companionColor))
        {
          return companionColor;
        }
        foreach (var other in colorCounts)
        {
          var key = other.Key;
          if (colorCounts.ContainsKey(key))
          {
            return key;
          }
        }
      }
      return companion.currentColor;
    }

    /// <summary>
    /// The first winning condition that lists the color decides. The color is needed while the
    /// required amount exceeds the collected count, so amount 10 with count 7 is needed and 10 with
    /// 10 is not. A color in no condition is never needed.
    /// </summary>
    private bool IsNeededInObjectives(ColorId colorId)
    {
      var colorWinningConditions = level.colorWinningConditions;
      var colorCount = objectives.GetColorCount(colorId);
      foreach (var colorWinningCondition in colorWinningConditions)
      {
        foreach (var color in colorWinningCondition.colors)
        {
          if (color == colorId)
          {
            return colorWinningCondition.amount > colorCount;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Counts only items-layer entities that have an item color, so colors absent from the board
    /// get no key; three red items give the single entry red = 3.
    /// </summary>
    private IDictionary<ColorId, int> GetColorCountsOnBoard()
    {
      var dict = new Dictionary<ColorId, int>();
      for (int i = 0; i < board.count; i++)
      {
        var entity = board.GetItemAt(LayerId.Items, i);
        if (entity.HasComponent(CId.ItemColor))
        {
          var itemColor = entity.GetComponent<ItemColor>(CId.ItemColor);
          var id = itemColor.id;
          if (!dict.ContainsKey(id))
          {
            dict[id] = 0;
          }
          dict[id]++;
        }
      }
      return dict;
    }

    private void RefreshViews()
    {
      resetBoostSelection.Dispatch();
    }

    /// <summary>
    /// Cancelling clears companion targets and the boost selection, returns the game to input, and
    /// prepares a new hint, in that order.
    /// </summary>
    private void OnCancel()
    {
      resetCompanionTargets.Dispatch();
      resetBoostSelection.Dispatch();
      enterReceivingInput.Dispatch();
      prepareHint.Dispatch();
    }

    /// <summary>
    /// Nothing is reported until a skill has been shown; the recorded price is the skill's first
    /// cost, with a fixed diamonds currency.
    /// </summary>
    private void AddBoostTrack()
    {
      if (currentSkill != null)
      {
        BoostType type = (BoostType)currentSkill.skill_type;
        int left = user.boosts[type].amount;
        var data = new TrackBoosts.TrackBoostData()
        {
          action_made = "use",
          boost_name = type.ToString(),
          price = currentSkill.cost_1,
          currency_type = "diamonds"
        };
        this.trackBoostSignal.Dispatch(data);
      }

    }

    private void BoostTimeOut()
    {
      Debug.LogError("Boost Time out..");
      CheckTimeLimitedBoost();
    }
    /// <summary>
    /// For each boost type, expired entries are removed earliest first until the earliest remaining
    /// one is not older than the server time. With entries 100, 200 and 900 at time 250, 100 and
    /// 200 are removed and 900 stays. The repeated scan also clears duplicate timestamps, since
    /// Remove drops one occurrence per pass.
    /// </summary>
    private void CheckTimeLimitedBoost()
    {
      foreach (var type in user.timeLimitedBoosts)
      {
        bool hasRemove = true;
        while (hasRemove)
        {
          hasRemove = false;
          if (type.Value.Count > 0)
          {
            long num = type.Value[0];
            foreach (var l in type.Value)
            {
              if (num > l)
                num = l;
            }
            if (num < pitaya.GetCurrentServerTimestampSeconds())
            {
              type.Value.Remove(num);
              hasRemove = true;
            }
          }
        }
      }
    }
    /// <summary>
    /// The change-all-color boost locks the UI and the board for 2.5 seconds and plays its
    /// animation, then applies the boost after 2 seconds, so it takes effect while input is still
    /// blocked.
    /// </summary>
    private void OnAccept()
    {
      var boostType = this.boost.type;
      if (boostType == BoostType.ChangeAllColor)
      {
        NGUIMask.CurrentInstance.LockUI(2.5f);
        this.lockBardTapAndDrag.Dispatch(2.5f);
        this.playUIAnimationSignal.Dispatch(UIAnimationID.STAGE_CHANGE_ALL_COLOR);
        Loom.QueueOnMainThread(() => { this.AcceptBoost(); }, 2f);
      }
      else
        this.AcceptBoost();
    }

    /// <summary>
    /// For change-all-color, a cell off the board is ignored entirely, so neither the boost nor the
    /// completion signal runs. Otherwise the boost handles the cell, then the caller's signal is
    /// dispatched, then the use is tracked.
    /// </summary>
    private void OnBoostInput(IBoost boost, int index, Signal signal)
    {
      var boostType = boost.type;
      if (boostType == BoostType.ChangeAllColor)
      {
        if (this.board.IsOnBoard(index))
        {
          NGUIMask.CurrentInstance.LockUI(2.5f);
          this.lockBardTapAndDrag.Dispatch(2.5f);
          this.playUIAnimationSignal.Dispatch(UIAnimationID.STAGE_CHANGE_ALL_COLOR);
          Loom.QueueOnMainThread(() =>
          {
            boost.HandleInput(index);
            signal.Dispatch();
            this.AddBoostTrack();
          }, 2f);
        }
      }
      else
      {
        boost.HandleInput(index);
        signal.Dispatch();
        this.AddBoostTrack();
      }
    }

    /// <summary>
    /// Shared end of both accept paths: apply the boost, advance the tutorial, then report the use.
    /// </summary>
    private void AcceptBoost()
    {
      boost.AcceptAction();
      this.advanceTutorial.Dispatch();
      this.AddBoostTrack();
    }
  }
}
