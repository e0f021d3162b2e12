// Stand-in for the XNA Framework (content): thrown when an asset cannot be loaded.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException()
        {
        }

        public ContentLoadException(string message)
            : base(message)
        {
        }
    }
}
