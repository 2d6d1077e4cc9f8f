/*
 * Shows the boost info bubble with its text, icon, buttons and an optional countdown for
 * time-limited boosts. The mediator fills it through the properties and SetLayout, and hears back
 * through the accept, cancel and time-out events. SetLayout hides a particle effect that the
 * accept and cancel paths show again, and it starts the once-a-second countdown that Update
 * refreshes until the time runs out.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
  public class BoostBubbleView : MediatableView, IBoostBubbleView
  {
    public UILabel infoBubbleLabel;

    /// <summary>
    /// Starting with empty handlers lets the bubble raise these events with no subscriber and no
    /// null check.
    /// </summary>
    public event System.Action cancelBoost = () => { };
    public event System.Action acceptBoost = () => { };

    public UIButton acceptButton;
    public UIButton cancelButton;
    public float infoLabelOffset;
    public ParticleSystem particlesToHideWhenBecomeActive;
    public UISprite itemIcon;
    public GameObject timeLimitObj;
    public UILabel timeLabel;
    public bool visible
    {
      get
      {
        return gameObject.activeSelf;
      }
      set
      {
        NGUITools.SetActive(gameObject, value);
      }
    }


    public string infoBubbleText
    {
      set
      {
        infoBubbleLabel.text = value;
      }
    }

    public string iconName
    {
      set
      {
        this.itemIcon.spriteName = value;
      }
    }

    private long timelong;
    private bool timeLimited;
    public event System.Action onTimeOut;
    public override void Init()
    {
      base.Init();
      NGUITools.SetActive(gameObject, false);
    }
    
    /// <summary>
    /// The particles and the cancel event wait 0.2 seconds on the main thread after the press.
    /// </summary>
    public void CancelBoost()
    {
      Loom.QueueOnMainThread(() =>
      {
      if (particlesToHideWhenBecomeActive != null)
      {
        particlesToHideWhenBecomeActive.gameObject.SetActive(true);
      }
        cancelBoost();
      }, 0.2f);
    }

    public void AcceptBoost()
    {
      if (particlesToHideWhenBecomeActive != null)
      {
        particlesToHideWhenBecomeActive.gameObject.SetActive(true);
      }
      this.acceptBoost();
    }


    public void SetLayout(BoostType type, bool requiresSelections, bool isCanceable, bool isTimeLimited = false, long num = 0)
    {
      timeLimited = isTimeLimited;
      timelong = num;
      if (timeLimited)
      {
        timeLabel.text = GetTime();
        timeLimitObj.SetActive(true);
      }
      else
        timeLimitObj.SetActive(false);
      
      NGUITools.SetActive(acceptButton.gameObject, !requiresSelections);
      var infoPos = infoBubbleLabel.transform.localPosition;
      // The label sits at 0 only when the boost needs selections and has no timer; in every other
      // layout it moves to infoLabelOffset.
      infoPos.y = requiresSelections && !timeLimited ? 0f : infoLabelOffset;
      infoBubbleLabel.transform.localPosition = infoPos;
      NGUITools.SetActive(cancelButton.gameObject, isCanceable);

      if (particlesToHideWhenBecomeActive != null)
      {
        particlesToHideWhenBecomeActive.gameObject.SetActive(false);
      }
    }
    
    /// <summary>
    /// Shows the seconds left to the stored expiry as d:hh:mm, hh:mm or mm:ss, depending on size:
    /// 90061 gives 1:01:01, 3725 gives 01:02 and 125 gives 02:05. Once expired it shows zero, stops
    /// the countdown and raises onTimeOut. That happens only once, because Update stops calling
    /// here.
    /// </summary>
    string GetTime()
    {
      string temp = "";
      int m = (int)(timelong - ModelInstance.Instance.pitayaService.GetCurrentServerTimestampSeconds());
      if (m < 0)
      {
        m = 0;
        timeLimited = false;
        if (onTimeOut != null)
          onTimeOut();
      }
      int d = m / 3600 / 24;
      int h = m%(3600*24)/3600;
      int minute = m % 3600 / 60;
      int s = m % 60;
      if (d > 0)
      {
        temp = d + ":" + (h  < 10 ? "0"+h : h + "")+ ":" + (minute < 10 ? "0" + minute : minute + "");
      }
      else if (h > 0)
      {
        temp = (h < 10 ? "0" + h : h + "")+ ":" + (minute < 10 ? "0" + minute : minute + "");
      }
      else
      {
        temp = (minute < 10 ? "0" + minute : minute + "")+ ":" + (s < 10 ? "0" + s : s + "");
      }
      return string.Format(ModelInstance.Instance.localizationService.GetText("boost_button_timelimit"), temp);
    }
    void Update()
    {
      if (!timeLimited)
        return;
      // Subtracting one instead of resetting keeps the leftover fraction, so the label refreshes
      // once per second without drift.
      tick += Time.deltaTime;
      if (tick >= 1)
      {
        tick -= 1;
        UpdateTimeLable();
      }
    }

    void UpdateTimeLable()
    {
      timeLabel.text = GetTime();
    }

    private float tick;
  }
}
