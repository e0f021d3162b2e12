// Stand-in for the XNA Framework (content): marks a member for the intermediate serializer;
// Optional members may be absent from the XML.
using System;

namespace Microsoft.Xna.Framework.Content
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerAttribute : Attribute
    {
        public bool Optional { get; set; }
    }
}
