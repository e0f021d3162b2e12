/*
 * Tracks which frame of a fixed-rate animation to show. Play or HotPlay set the rate and frame
 * count, Update adds up elapsed time, and GetFrame reports the current index.
 */
namespace Ralrarex.Animation
{
    public class AnimationPlayer
    {
        float rateSeconds;
        float totalElapsedSeconds;
        int frameCount;
        int currentFrame;
        bool Loop;

        public AnimationPlayer()
        {
            rateSeconds = 0.0f;
            totalElapsedSeconds = 0.0f;
            frameCount = 0;
            currentFrame = 0;
            Loop = false;
        }

        /// <summary>
        /// Rate is in frames per second. A Rate of 0 makes the interval infinite, so the frame
        /// never advances.
        /// </summary>
        public void Play(int Rate, int Frames, bool Loop)
        {
            this.rateSeconds = 1.0f / Rate;
            this.frameCount = Frames;
            this.currentFrame = 0;
            this.totalElapsedSeconds = 0.0f;
            this.Loop = Loop;
        }

        /// <summary>
        /// Keeps the current frame and the accumulated time, and resets the frame only if it falls
        /// outside the new frame count.
        /// </summary>
        public void HotPlay(int Rate, int Frames, bool Loop)
        {
            this.rateSeconds = 1.0f / Rate;
            this.frameCount = Frames;
            if (this.currentFrame >= Frames)
                currentFrame = 0;
            this.Loop = Loop;
        }

        public void Update(float elapsedSeconds)
        {
            totalElapsedSeconds += elapsedSeconds;

            // At most one frame advances per call. At Rate 10 the interval is 0.1 s, so
            // Update(0.25) advances once and carries 0.15 s forward.
            if (totalElapsedSeconds >= rateSeconds)
            {
                totalElapsedSeconds -= rateSeconds;
                AdvanceFrame();
            }
        }

        /// <summary>
        /// Without Loop the player stays on the last frame.
        /// </summary>
        private void AdvanceFrame()
        {
            if (currentFrame < (frameCount - 1))
                currentFrame++;
            else
                if (Loop == true)
                    currentFrame = 0;
        }

        public int GetFrame()
        {
            return this.currentFrame;
        }
    }
}
