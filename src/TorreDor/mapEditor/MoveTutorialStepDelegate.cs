/*
 * Makes the tutorial step that shows the move to play with the given map item (its text, board
 * and helping hand), or returns null when that item has no move to show.
 */
using Entitas;

namespace TorreDor.mapEditor
{
    public delegate TutorialStep MoveTutorialStepDelegate(Entity item);
}
