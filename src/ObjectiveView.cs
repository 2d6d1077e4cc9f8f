/*
 * Shows one goal as one or more icons with a count label, and can show a check mark, a failed mark
 * and hard or boss backgrounds. SetSprites builds and spreads out the icons and must run before
 * the background flags can do anything. SetValue sets the target count: a rise is shown at once,
 * while an animated drop is counted down by Update one step per tick. UpdateScoreText writes the
 * shown count to the label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;

public class ObjectiveView : MonoBehaviour
{
    private const string OBJECTIVES_SUBFOLDER = "";

    /// <summary>
    /// With 15, an animated drop from 10 to 7 shows 9, 8 and 7 about 0.067 seconds apart.
    /// </summary>
    private const float TICKS_PER_SECOND = 15f;

    public UILabel amountLabel;
    public UISprite checkMarkSprite;
    public UISprite objectiveFailedSprite;
    public UISprite iconSpritePrefab;

    public GameObject iconContainer;

    public float iconScale = 1;
    public float iconGap = 0.8f;

    /// <summary>
    /// Multiplies each icon's offset to get its horizontal spacing, in pixels.
    /// </summary>
    public int boxPadding = 175;

    private const int SPRITE_SIZE = 150;

    public IList<string> spriteNames { get; private set; }

    private UIWidget widget;

    void Awake()
    {
        this.widget = GetComponent<UIWidget>();
        if (iconSpritePrefab == null)
        {
            Log.Info(">>>>>>> missing icon prefab " + gameObject.name);
        }

        nextUpdateTime = 0f;
    }

    /// <summary>
    /// Taken from the most recently created icon, so they stay null until SetSprites runs.
    /// </summary>
    private Transform bgNormal;
    private Transform bgHard;
    private Transform bossHard;

    /// <summary>
    /// Does nothing unless the icon prefab has a "bg_hard" child, and it expects a "bg" child as
    /// well.
    /// </summary>
    public void SetDifficultyFlags(bool active)
    {
        if (null != bgHard)
        {
            bgHard.gameObject.SetActive(active);
            bgNormal.gameObject.SetActive(!active);
        }
    }

    public void SetBossFlags(bool active)
    {
        if (null != bossHard)
        {
            bossHard.gameObject.SetActive(active);
            bgNormal.gameObject.SetActive(!active);
        }
    }
 
    private int _value = 0;
    private int _targetValue = 0;
    private bool _hideLabel = false;

    float nextUpdateTime;

    /// <summary>
    /// Only an animated drop leaves the shown value above the target, which is what makes Update
    /// count down.
    /// </summary>
    public void SetValue(int value, bool animate, bool hideLabel)
    {
        _targetValue = value;
        _hideLabel = hideLabel;
        if (!animate || _value < _targetValue)
        {
            _value = _targetValue;
            UpdateScoreText(hideLabel);
        }
    }

    public void SetCheckmarkVisible(bool visible)
    {
        SetVisible(checkMarkSprite, visible);
    }

    public void SetObjectiveFailedVisible(bool visible)
    {
        SetVisible(objectiveFailedSprite, visible);
    }

    public void SetDepth(int depth)
    {
        widget.depth = depth;
        amountLabel.depth = depth;
    }

    private void SetVisible(UISprite sprite, bool visible)
    {
        NGUITools.SetActive(sprite.gameObject, visible);
    }

    public void SetSprites(IList<string> spriteNames)
    {
        int count = spriteNames.Count;
        // Centres the icons: three icons give offsets -1, 0 and 1.
        float offsetMax = (count - 1) / 2.0f;
        for (int i = 0; i < count; i++)
        {
            string spriteName = spriteNames[i];
            CreateSprite(spriteName, i - offsetMax);
        }

        if (count > 1)
        {
            // Three icons on a 100-wide widget give a width of 210.
            widget.width = (int)(widget.width * count * 0.7f);
        }

        this.spriteNames = spriteNames;
    }

    /// <summary>
    /// Adds the icon prefab under iconContainer if it is set, or else under this object.
    /// </summary>
    private void CreateSprite(string spriteName, float offset)
    {
        GameObject go = new GameObject();
        if (iconContainer != null)
        {
            GameObject.Destroy(go);
            go = NGUITools.AddChild(iconContainer, iconSpritePrefab.gameObject);
        }
        else 
        {
            GameObject.Destroy(go);
            go = NGUITools.AddChild(gameObject, iconSpritePrefab.gameObject);
        }

        // Each call replaces these, so the last icon's backgrounds are the ones that get toggled.
        bgHard = go.transform.Find("bg_hard");
        bossHard = go.transform.Find("bg_boss");
        bgNormal = go.transform.Find("bg");

        go.transform.localScale = new Vector3(iconScale, iconScale, 0);

        var sprite = go.GetComponent<UISprite>();
        sprite.spriteName = spriteName ?? "";

        var sprite_data = sprite.atlas.GetSprite(spriteName ?? "");
        float height = (sprite_data.height + sprite_data.paddingTop + sprite_data.paddingBottom);
        float width = (sprite_data.width + sprite_data.paddingLeft + sprite_data.paddingRight);
        // Padding counts toward the ratio, so a sprite 50 high and 100 wide keeps a 0.5
        // height-to-width ratio.
        var ratio = height / width;

        var spritePosition = sprite.transform.localPosition;
        // With the defaults, an offset of -1 gives x = -1 * 0.8 * 175 = -140.
        spritePosition.x = offset * this.iconGap * this.boxPadding;

        // Icons whose names contain "boss" get a fixed width of 280, whatever iconScale is.
        if(spriteName.Contains("boss")) {
            sprite.width = 280;
            sprite.height = (int)(280 * ratio);
        } else {
            sprite.width = this.spriteSize; // 150 * iconScale
            sprite.height = (int)(this.spriteSize * ratio);
        }
        sprite.transform.localPosition = spritePosition;
    }

    private int spriteSize
    {
        get { return (int)(SPRITE_SIZE * iconScale); }
    }

    void Update()
    {
        // Lowers the shown value by at most one step per tick, and only while it is above the
        // target.
        if (this._value > this._targetValue && Time.time > nextUpdateTime)
        {
            this._value--;
            UpdateScoreText(_hideLabel);
            nextUpdateTime = Time.time + 1f / TICKS_PER_SECOND;
        }
    }

    private void UpdateScoreText(bool hideLabel = false)
    {
        // A value of zero or less shows an empty label.
        amountLabel.text = (this._value > 0 ? this._value.ToString() : "");
        if (hideLabel)
        {
            amountLabel.text = "";
        }
    }
}
