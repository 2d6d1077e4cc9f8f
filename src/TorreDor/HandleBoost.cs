/*
 * Base command for boost input taps on a board cell. Execute ignores negative indices and cells
 * the subclass rejects. Tapping a selected cell deselects it, and tapping any other cell adds it
 * as input. The action is accepted once the boost reports its input complete.
 */
using strange.extensions.command.impl;
namespace TorreDor
{
    public abstract class HandleBoost : Command
    {
        [Inject]
        public int index { get; set; }

        [Inject]
        public IBoost boost { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public SetSelectionSignal setSelection { get; set; }

        public override void Execute()
        {
            if (index >= 0 && IsSelectable(index))
            {
                // On the deselect path the selection layer is cleared before the input is removed,
                // and completeness is not checked again.
                if (boost.IsSelected(index))
                {
                    this.AddSelectionLayer(index);
                    boost.RemoveInput(index);
                }
                else
                {
					SelectInput();
                    if (boost.isInputComplete)
                    {
                        boost.AcceptAction();
                    }
                }
            }
        }

        private void SelectInput()
        {
            boost.AddInput(index);

            this.AddSelectionLayer(index, true);
        }

        protected abstract bool IsSelectable(int index);

        protected void AddSelectionLayer(int itemIndex, bool selected = false)
        {
            this.setSelection.Dispatch(itemIndex, selected);
        }
    }
}
