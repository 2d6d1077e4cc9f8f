/*
 * A helper that fills a caller-supplied list of possible moves for the given indices, and can
 * reduce a move list to unique entries.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public interface IFindPossibleMovesHelper
    {
        void Execute(IList<PossibleMove> possibleMoves, IList<int> indices, bool quitEarly, bool checkAlwaysSwappable = true);
        List<PossibleMove> FilterUniquePossibleMoves(List<PossibleMove> possibleMoves);
    }
}
