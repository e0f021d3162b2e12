/*
 * Tracks a wrapping selection index over Count entries from vertical stick events. A press moves
 * one step at once: negative Y increments, and anything else decrements. While the stick is held,
 * the move repeats each time the hold duration passes another StickRate seconds. StickMovements
 * counts the repeats so far, negative for downward moves and positive for upward ones.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DraveTo;

namespace Antioch.Base
{
    public class StickMenu
    {
        private int StickMovements;
        private int Count;

        public int Place { get; private set; }

        public float StickRate = 0.3f;

        public StickMenu(int Count)
        {
            this.Count = Count;
        }

        /// <summary>
        /// Wraps below 0 to Count-1; with Count 0 the index becomes -1.
        /// </summary>
        private void DecPlace()
        {
            this.Place -= 1;
            if (this.Place < 0)
                this.Place = this.Count - 1;
        }

        private void IncPlace()
        {
            this.Place += 1;
            if (this.Place >= this.Count)
                this.Place = 0;
        }

        public void Update(EventBasedInput.EventTypes type, Vector2 delta, TimeSpan duration)
        {
            // A fresh press moves one step right away
            if (type == EventBasedInput.EventTypes.Pressed)
            {
                this.StickMovements = 0;
                // A Y of exactly 0 counts as upward.
                if (delta.Y < 0)
                    this.IncPlace();
                else
                    this.DecPlace();
                return;
            }

            // Holding the stick repeats the move every StickRate seconds
            if (delta.Y < 0)
            {
                // A switch from upward to downward while held resets the count, so repeats are
                // timed from the start of the hold.
                if (this.StickMovements > 0)
                    this.StickMovements = 0;

                // With StickRate 0.3 and no repeats yet, a hold lasting 0.35 s passes (0.35 - 0 >
                // 0.3) and sets StickMovements to -1. The next repeat then needs a duration above
                // 0.6 s.
                float Elapsed = -this.StickMovements * this.StickRate;
                if (duration.TotalSeconds - Elapsed > this.StickRate)
                {
                    this.IncPlace();
                    this.StickMovements--;
                }
            }
            else
            {
                // A switch from downward to upward while held resets the count in the same way.
                if (this.StickMovements < 0)
                    this.StickMovements = 0;

                float Elapsed = this.StickMovements * this.StickRate;
                if (duration.TotalSeconds - Elapsed > this.StickRate)
                {
                    this.DecPlace();
                    this.StickMovements++;
                }
            }
        }
    }
}
