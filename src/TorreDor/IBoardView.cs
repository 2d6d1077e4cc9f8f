/*
 * Contract for the board's input and display surface. It reports drag starts, drags and taps as
 * cell indices through events, exposes acceptingInput, creates component views from a resource
 * name, adds touch colliders per index, and builds block edges from level data and the board.
 */
using System;
using Alsanor.Strange.Mediators;
using Entitas;

namespace TorreDor
{
    public interface IBoardView : IMediatableView
    {
        bool acceptingInput { get; set; }

        event Action<int> onDragStarted;
        event Action<int, int> onDragged;
        event Action<int> onTapped;

        IComponentView CreateViewComponent(string resource, string name = null);
        void AddTouchCollider(float x, float y, int index);
        
        void ClearBoard();
        event Action onApplicationQuit;
        void CreatBlockEdge(ILevelList levelList, IBoard board);
        void AddBlockEdge(int index, string dirStr);
        
    }    
}
