// Stand-in for the XNA Framework: the time of one frame, made by the host.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime(TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
    }
}
