/*
 * Command that fades out every tutorial cover on the board: each cover gets an Opacity with alpha
 * 0 and tween time 0.3, plus an UpdateOpacity flag.
 */
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
    public class TutorialGemSwapHappend : Command {
        [Inject]
        public IBoard board { get; set; }

        public override void Execute() {
            this.TweenCoverOpacity();
        }

        private void TweenCoverOpacity()
        {
            // Walks every board cell and skips cells with no tutorial-layer item.
            for (var i = 0; i < board.count; i++) {
                var cover = board.GetItemAt(LayerId.Tutorial, i);
                if (cover != null) {
                    var opacity = cover.AddComponent<Opacity>(CId.Opacity);
                    opacity.alpha = 0f;
                    opacity.tweenTime = 0.3f;
                    cover.EnsureComponent(CId.UpdateOpacity);
                }

            }
        }
    }

}
