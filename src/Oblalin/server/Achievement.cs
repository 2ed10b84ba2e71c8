/*
 * Holds one achievement's progress counter and its target, using PlayerPrefs as the lasting store
 * keyed by the achievement id. state is the in-memory counter and flush copies it to storage.
 * complete writes the target value, adds the achievement's xp to a shared "xp" total, and may
 * queue a one-time coin bonus. It then asks AchievementsManager to send pending coins and queues
 * itself in MonopolyScene.achievementsToShow.
 */
using UnityEngine;

namespace Oblalin.server {
    public class Achievement {

        public string id;
        public int xp;
        public int defaultState;
        public int state;
        public int completedState;
        public int coinsGive;

        /// <summary>
        /// defaultState keeps the starting value so callers can read it as the fallback for a
        /// missing PlayerPrefs key, or restore it.
        /// </summary>
        public Achievement(string id, int xp, int completedState=1, int state=0) {


            this.state = state;
            this.defaultState = state;
            this.completedState = completedState;
            this.id = id;
            this.xp = xp;
        }

        /// <summary>
        /// Checks only the in-memory counter, which may include progress that has not been flushed
        /// yet.
        /// </summary>
        public bool isCompleted() {
            return state >= completedState;
        }

        /// <summary>
        /// Reads the saved value instead, with 0 when the key is missing. Progress that was never
        /// flushed or completed does not count here.
        /// </summary>
        public bool isStorageCompleted() {
            int storedState = PlayerPrefs.GetInt(this.id, 0);
            return storedState >= completedState;
        }

        public void flush() {
            PlayerPrefs.SetInt(this.id, this.state);
        }

        public void complete() {

            // Stores the target value itself rather than the current state. Either way,
            // isStorageCompleted is true afterwards.
            PlayerPrefs.SetInt(this.id, this.completedState);

            PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp", 0) + xp);

            int totalXp = PlayerPrefs.GetInt("xp", 0);
            // Bonus tiers are checked from the highest down, and at most one tier pays per call.
            // For example, a total that moves from 9,900 to 10,100 while given_coins_50 is unset
            // adds 50 to coins_to_give. If the total passes several unpaid tiers at once, only the
            // highest one pays now and the lower ones pay on later completions. coinsGive keeps
            // its earlier value when no tier matches.
            if (totalXp >= 30000 && PlayerPrefs.GetInt("given_coins_200", 0) == 0)
            {
                PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give") + 200);
                PlayerPrefs.SetInt("given_coins_200", 1);
                this.coinsGive = 200;
            }
            else if (totalXp >= 20000 && PlayerPrefs.GetInt("given_coins_100", 0) == 0)
            {
                PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give") + 100);
                PlayerPrefs.SetInt("given_coins_100", 1);
                this.coinsGive = 100;
            }
            else if (totalXp >= 10000 && PlayerPrefs.GetInt("given_coins_50", 0) == 0)
            {
                PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give") + 50);
                PlayerPrefs.SetInt("given_coins_50", 1);
                this.coinsGive = 50;
            }
            else if (totalXp >= 5000 && PlayerPrefs.GetInt("given_coins_20", 0) == 0)
            {
                PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give") + 20);
                PlayerPrefs.SetInt("given_coins_20", 1);
                this.coinsGive = 20;
            }
            else if (totalXp >= 1000 && PlayerPrefs.GetInt("given_coins_5", 0) == 0)
            {
                PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give") + 5);
                PlayerPrefs.SetInt("given_coins_5", 1);
                this.coinsGive = 5;
            }

            AchievementsManager.getInstance().tryGiveCoins();
            MonopolyScene.achievementsToShow.Add(this);
        }

     }
}
