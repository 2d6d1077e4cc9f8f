/*
 * Slides world map pages sideways each frame while callers hold the state at Dragging or Auto. For
 * a page change, callers set direction, register the leaving and arriving pages with
 * InitFadeOutMap and InitFadeInMap, then switch to Auto. TweenMap eases both pages and returns the
 * state to None once both have settled. For a drag, callers set dragMap, dragTargetPos and
 * Dragging, and DragMap chases the target. Parallax layers follow the dragged page and are
 * restored whenever a page settles.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class WorldMapTween : MonoBehaviour
    {
        /// <summary>
        /// In None nothing moves.
        /// </summary>
        private void Update()
        {
            if (this.currentTweenState == WorldMapTween.TweenState.Dragging)
            {
                this.DragMap();
            }
            else if (this.currentTweenState == WorldMapTween.TweenState.Auto)
            {
                this.TweenMap();
            }
        }

        /// <summary>
        /// Each frame the page covers deltaTime * 20 of its remaining gap, about a third at 60 fps,
        /// so a 300 unit gap shrinks to 200, then to about 133. Only x is checked, and within 1
        /// unit the page stops where it is without snapping. dragMap is then cleared and onDragEnd
        /// runs, while the state stays Dragging.
        /// </summary>
        private void DragMap()
        {
            if (this.dragMap != null)
            {
                if (Mathf.Abs(this.dragMap.transform.localPosition.x - this.dragTargetPos.x) > 1f)
                {
                    this.dragMap.transform.localPosition = Vector3.Lerp(this.dragMap.transform.localPosition, this.dragTargetPos, Time.deltaTime * WorldMapTween.TWEEN_RATE);
                    this.MoveMapLayers(this.dragMap);
                }
                else
                {
                    this.dragMap = null;
                    this.onDragEnd();
                }
            }
        }

        /// <summary>
        /// Both pages advance independently in the same frame.
        /// </summary>
        private void TweenMap()
        {
            if (this.fadeOutMap != null)
            {
                if (Mathf.Abs(this.fadeOutMap.transform.localPosition.x - this.fadeOutTargetPos.x) > 1f)
                {
                    this.fadeOutMap.transform.localPosition = Vector3.Lerp(this.fadeOutMap.transform.localPosition, this.fadeOutTargetPos, Time.deltaTime * WorldMapTween.TWEEN_RATE);
                    UIWidget widget = this.fadeOutMap.GetComponent<UIWidget>();
                    Color color = widget.color;
                    // Alpha eases at 0.7 of the slide rate, so at 60 fps it drops about 23 percent
                    // of what remains each frame. It is not exactly 0 when the slide ends, so the
                    // finish branch forces it.
                    color.a = Mathf.Lerp(color.a, 0f, Time.deltaTime * WorldMapTween.TWEEN_RATE * 0.7f);
                    widget.color = color;
                }
                else
                {
                    UIWidget widget = this.fadeOutMap.GetComponent<UIWidget>();
                    Color color = widget.color;
                    color.a = 0f;
                    widget.color = color;
                    // With its layers reset, the finished page is parked one full width off screen
                    // and made opaque again: at +2048 when direction is above 0, at -2048
                    // otherwise.
                    this.ResetMapLayers(this.fadeOutMap);
                    if (this.direction > 0)
                    {
                        this.fadeOutMap.transform.localPosition = new Vector3(WorldMapTween.HORIZONTAL_WIDTH, 0f, 0f);
                    }
                    else
                    {
                        this.fadeOutMap.transform.localPosition = new Vector3(-WorldMapTween.HORIZONTAL_WIDTH, 0f, 0f);
                    }
                    color.a = 1f;
                    widget.color = color;
                    this.fadeOutMap = null;
                }
            }
            if (this.fadeInMap != null)
            {
                if (Mathf.Abs(this.fadeInMap.transform.localPosition.x - this.fadeInTargetPos.x) > 1f)
                {
                    this.fadeInMap.transform.localPosition = Vector3.Lerp(this.fadeInMap.transform.localPosition, this.fadeInTargetPos, Time.deltaTime * WorldMapTween.TWEEN_RATE);
                    UIWidget widget = this.fadeInMap.GetComponent<UIWidget>();
                    Color color = widget.color;
                    color.a = Mathf.Lerp(color.a, 1f, Time.deltaTime * WorldMapTween.TWEEN_RATE * 0.7f);
                    widget.color = color;
                }
                else
                {
                    UIWidget widget = this.fadeInMap.GetComponent<UIWidget>();
                    Color color = widget.color;
                    color.a = 1f;
                    widget.color = color;
                    this.ResetMapLayers(this.fadeInMap);
                    this.fadeInMap = null;
                    this.onFadeInTweenEnd();
                }
            }
            if (this.fadeInMap == null && this.fadeOutMap == null)
            {
                this.currentTweenState = WorldMapTween.TweenState.None;
            }
        }

        /// <summary>
        /// A layer's x is its initial x plus the page's x times offset_x, while y and z stay at
        /// their initial values. For a page at -100 and an offset_x of 0.5, the layer sits 50 units
        /// left of its initial x.
        /// </summary>
        private void MoveMapLayers(WorldMapPath_New map)
        {
            WorldMapLayer[] componentsInChildren = map.GetComponentsInChildren<WorldMapLayer>();
            foreach (WorldMapLayer worldMapLayer in componentsInChildren)
            {
                float offsetX = map.transform.localPosition.x * worldMapLayer.offset_x;
                worldMapLayer.transform.localPosition = new Vector3(worldMapLayer.initPostion.x + offsetX, worldMapLayer.initPostion.y, worldMapLayer.initPostion.z);
            }
        }

        private void ResetMapLayers(WorldMapPath_New map)
        {
            WorldMapLayer[] componentsInChildren = map.GetComponentsInChildren<WorldMapLayer>();
            foreach (WorldMapLayer worldMapLayer in componentsInChildren)
            {
                worldMapLayer.Reset();
            }
        }

        /// <summary>
        /// Only the sign matters: values above 0 and values at or below 0 choose opposite sides.
        /// </summary>
        public int direction
        {
            get
            {
                return this._direction;
            }
            set
            {
                this._direction = value;
            }
        }

        /// <summary>
        /// The page turns transparent and starts 200 units off the origin, which is its target: at
        /// -200 when direction is above 0, at +200 otherwise. If an exception is thrown, for
        /// example by a missing UIWidget, it is swallowed before fadeInMap is assigned, and the
        /// page is never animated.
        /// </summary>
        public void InitFadeInMap(WorldMapPath_New map)
        {
            try
            {
                UIWidget widget = map.GetComponent<UIWidget>();
                Color color = widget.color;
                color.a = 0f;
                widget.color = color;
                float x = (this.direction <= 0) ? WorldMapTween.TWEEN_SPAN : -200f;
                map.transform.localPosition = new Vector3(x, 0f, 0f);
                this.fadeInTargetPos = Vector3.zero;
                this.fadeInMap = map;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The target is 200 units from the page's current x, in the same direction the arriving
        /// page travels. An exception leaves fadeOutMap unset.
        /// </summary>
        public void InitFadeOutMap(WorldMapPath_New map)
        {
            try
            {
                UIWidget widget = map.GetComponent<UIWidget>();
                Color color = widget.color;
                color.a = 1f;
                widget.color = color;
                float offsetX = (this.direction <= 0) ? -200f : WorldMapTween.TWEEN_SPAN;
                this.fadeOutTargetPos = new Vector3(map.transform.localPosition.x + offsetX, 0f, 0f);
                this.fadeOutMap = map;
            }
            catch (Exception)
            {
            }
        }

        public event Action onFadeInTweenEnd;

        public event Action onDragEnd;

        public static float HORIZONTAL_WIDTH = 2048f;

        /// <summary>
        /// TweenMap clears Auto, but nothing here clears Dragging.
        /// </summary>
        public WorldMapTween.TweenState currentTweenState;

        public const float TWEEN_SPAN = 200f;

        public const float TWEEN_RATE = 20f;

        public const float MAP_TWEEN_RATE = 0.7f;

        [HideInInspector]
        public Vector3 fadeInTargetPos;

        [HideInInspector]
        public Vector3 fadeOutTargetPos;

        [HideInInspector]
        public Vector3 dragTargetPos;

        [HideInInspector]
        public WorldMapPath_New fadeInMap;

        [HideInInspector]
        public WorldMapPath_New fadeOutMap;

        [HideInInspector]
        public WorldMapPath_New dragMap;

        private int _direction;

        public enum TweenState
        {
            None,
            Dragging,
            Auto
        }
    }
}
