/*
 * Tracks the current boss fight: the boss data and entity, the action index, whether an action
 * ran, and the wake, stun and hit counts. isStunned reads and writes the static BossView.stunned,
 * so every Boss instance shares that flag with whatever else reads it.
 */
using TorreDor;
using Entitas;

namespace TorreDor
{
    class Boss : IBoss
    {
        public BossData currentBossData
        {
            get;
            set;
        }

        public Entity currentBoss
        {
            get;
            set;
        }

        public int currentActionIndex
        {
            get;
            set;
        }

        public bool executedAction
        {
            get;
            set;
        }

        public bool isStunned
        {
            get
            {
                return BossView.stunned;
            }
            set
            {
                BossView.stunned = value;
                // Stunning always puts the boss to sleep; clearing the stun leaves isWake as it
                // is.
                if (value)
                {
                    isWake = false;
                }
            }
        }

        public bool isWake
        {
            get;
            set;
        }

        public int hitNumInStunned
        {
            get;
            set;
        }

        /// <summary>
        /// Runs after injection and also resets the static stun flag.
        /// </summary>
        [PostConstruct]
        public void Reset()
        {
            isWake = false;
            currentBossData = null;
            currentBoss = null;
            currentActionIndex = 0;
            executedAction = false;
            isStunned = false;
            hitNumInStunned = 0;
        }
    }
}
