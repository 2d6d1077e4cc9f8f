using System;
using System.Collections.Generic;

namespace TorreDor
{
	public class CommandQueue : ICommandQueue
	{
		private Queue<Action> _queue = new Queue<Action>();
		private Queue<Action> _queueTurnEnd = new Queue<Action>();

		public void Add(Action commandCall)
		{
			_queue.Enqueue (commandCall);
		}

		public bool HasNext()
		{
			return _queue.Count != 0;
		}

		public void ExecuteNext()
		{
			if(HasNext())
			{
				_queue.Dequeue()();
			}
		}

		/// <summary>
		/// Add a command call not to the move queue, but rather to the
		/// turn ending queue.
		/// </summary>
		/// <param name="commandCall">The command call.</param>
		public void AddTE(Action commandCall)
		{
			_queueTurnEnd.Enqueue (commandCall);
		}

		/// <summary>
		/// Checks if there is next turn-ending action to be executed.
		/// </summary>
		/// <returns><c>true</c>, if next turn-ending action can be executed, <c>false</c> otherwise.</returns>
		public bool HasNextTE()
		{
			return _queueTurnEnd.Count != 0;
		}

		/// <summary>
		/// Executes next turn-ending action.
		/// </summary>
		public void ExecuteNextTE()
		{
			if (HasNextTE ()) {
				_queueTurnEnd.Dequeue ()();    
			}
		}
	}
}
