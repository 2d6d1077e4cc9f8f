/*
 * Holds one settable loaded flag for the game, with no logic of its own.
 */
using UnityEngine;
using calmefen;

namespace TorreDor
{
	public class Game : IGame
	{
        public bool loaded
        {
            get;
            set;
        }
    }
}
