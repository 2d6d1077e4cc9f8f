/*
 * Final teardown for entities marked Recycle. It drops the entity from the hinted items, asks its
 * view, if there is one, to remove itself after the DelayDestroy delay, strips every component and
 * hands the entity to the entity cache. Before the view goes, an entity with AddMovesByHit starts
 * the extra-moves fly animation from just above its board position.
 */
using Entitas;
using System;
using System.Collections.Generic;
using Alsanor.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TorreDor
{
    public class RecycleSystem : Hex4System
    {
        [Inject]
        public IEntityCache cache { get; set; }

        [Inject]
        public IHint hint { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public AddMovesFlyUISignal addMovesFlyUI { get; set; }

        [Inject]
        public IBoard board { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.Recycle };
        }

        protected override void Process(Entity item)
        {

            if (hint.hintedItems.Contains(item))
            {
                hint.hintedItems.Remove(item);
            }
            if (item.HasComponent(CId.ViewComponent))
            {
                var viewComp = item.GetComponent<ViewComponent>(CId.ViewComponent);
                if (viewComp.view != null)
                {

                    if (item.HasComponent(CId.AddMovesByHit))
                    {
                        var addMovesComponent = item.EnsureComponent<AddMovesComponent>(CId.AddMoves);
                        var boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);

                        var destPosScreen = board.GetScreenPos(boardPosition.index);

                        // The 1.4 world-unit offset places the start of the animation above the
                        // item.
                        destPosScreen.y += 1.4f;
                        // The point is converted to screen space by the main camera and back to
                        // world space by the UI camera, so the flying element starts where the
                        // item appears on screen. z is set to 0 so it sits on the UI plane.
                        var beginPos = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(destPosScreen));
                        beginPos.z = 0;
                        addMovesFlyUI.Dispatch(beginPos, addMovesComponent.moves, round, updateGameUI);
                        item.RemoveComponent(CId.AddMovesByHit);
                    }

                    // EnsureComponent gives a Delay even when none was set, so the view always
                    // receives a delay value.
                    var delayComponent = item.EnsureComponent<Delay>(CId.DelayDestroy);
                    viewComp.view.Remove(delayComponent.delay);
                }
            }
            // Every component is cleared first, so the entity holds none when the cache receives
            // it.
            item.RemoveAllComponents();

            cache.DestroyEntity(item);
        }
    }
}
