/*
 * Adds up a total score and per-field scores. Each AddScore is scaled by the current multiplier
 * and truncated to an int. fieldScores grows with zeros up to the given index, and a read past its
 * end returns 0. Reset clears only the field scores, while PostReset also zeroes the totals and
 * sets the multiplier back to 1.
 */
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class Score : IScore
	{
		private int _amount;
		private int _amountBySkill;

		[PostConstruct]
		public void PostReset()
		{
			_amount = 0;
		    _amountBySkill = 0;
			_multiplier = 1;
			fieldScores.Clear();
		}

		public int amount
		{
			get { return _amount; }
			set { _amount = value; }
		}

		public int amountBySkill
		{
			get { return _amountBySkill; }
			set { _amountBySkill = value; }
		}

		public void Reset()
		{
			fieldScores.Clear();
		}

		public void AddScore(int amount, int fieldIndex)
		{
			// For example, an amount of 15 with a multiplier of 1.5 adds 22.
			var score = (int)(amount * _multiplier);
			_amount += score;
			for(var i = fieldScores.Count; i <= fieldIndex; ++i) {
				fieldScores.Add(0);
			}
			fieldScores[fieldIndex] += score;
		}
		private float _multiplier = 1;

		public void SetMultiplier(float multiplier)
		{
			_multiplier = multiplier;
		}

		public int GetFieldScore(int fieldIndex) {
			if(fieldIndex >= fieldScores.Count) {
				return 0;
			}
			return fieldScores[fieldIndex];
		}

		private List<int> fieldScores = new List<int>();
	}
}
