using System;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
    /// <summary>
    /// Compounds stick movements together to allow for a more seamless and controlled menu experience with a controller.
    /// </summary>
    public class StickMenu
    {
        /// <summary>
        /// The menu element that the stick is currently becoming.
        /// </summary>
        public int Place { get; private set; }

        /// <summary>
        /// The amount of time in seconds that need to pass before the menu moves in the stick direction
        /// </summary>
        public float StickRate = 0.3f;

        /// <summary>
        /// Number of movements the stick has committed this time.
        /// </summary>
        private int StickMovements;

        private int Count;

        public StickMenu(int Count)
        {
            this.Count = Count;
        }

        private void DecPlace()
        {
            Place -= 1;
            // Place wraps around, so moving before the first entry selects the last, and moving
            // past the last selects the first.
            if (Place < 0) Place = Count - 1;
        }

        private void IncPlace()
        {
            Place += 1;
            if (Place >= Count) Place = 0;
        }

        public void Update(EventBasedInput.ButtonInfo Info)
        {
            Update(Info.LastEvent, Info.StickPosition, Info.Duration);
        }

        public void Update(EventBasedInput.EventTypes type, Vector2 delta, TimeSpan duration)
        {
            if (type == EventBasedInput.EventTypes.Pressed)
            {
                // A fresh press moves one step immediately; a negative Y moves forward and any
                // other value moves back.
                StickMovements = 0; // reset stick movements on a new click press
                if (delta.Y < 0)
                    IncPlace();
                else
                    DecPlace();
            }
            else if (type != EventBasedInput.EventTypes.None)
            {
                if (delta.Y < 0)
                {
                    // Changing direction discards the count built up in the other direction, so
                    // the repeat timing restarts.
                    if (StickMovements > 0) StickMovements = 0; // ensures StickMovements flips signs correctly
                    // While holding, a further step is taken every StickRate seconds; with 0.3 the
                    // steps come at 0.3, 0.6 and 0.9 s of hold time, since each step adds one
                    // StickRate to the threshold.
                    double time_to_add_to_timer = 0f + -1.0f * StickMovements * StickRate; // previous time that reset our timer
                    if (duration.TotalSeconds - time_to_add_to_timer > StickRate)
                    {
                        IncPlace();
                        --StickMovements;   // important to reset here for scenario when player jumps back and forth over the 0 stick point quickly to normalize back to 0
                    }
                }
                else
                {
                    if (StickMovements < 0) StickMovements = 0; // ensures StickMovements flips signs correctly
                    float time_to_add_to_timer = 0 + StickMovements * StickRate; // previous time that reset our timer
                    if (duration.TotalSeconds - time_to_add_to_timer > StickRate)
                    {
                        DecPlace();
                        ++StickMovements;   // important to reset here for scenario when player jumps back and forth over the 0 stick point quickly to normalize back to 0
                    }
                }

            }
        }
    }
}
