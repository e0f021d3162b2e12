// Stand-in for the XNA Framework (content): keeps a member out of the intermediate serializer.
using System;

namespace Microsoft.Xna.Framework.Content
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerIgnoreAttribute : Attribute
    {
    }
}
