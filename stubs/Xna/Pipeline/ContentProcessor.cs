// Stand-in for the XNA Framework content pipeline: the processor base class, its attribute and
// context. A processor turns an importer's object into the asset that is written out.
using System;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public interface IContentProcessor
    {
        object Process(object input, ContentProcessorContext context);
    }

    public abstract class ContentProcessor<TInput, TOutput> : IContentProcessor
    {
        public abstract TOutput Process(TInput input, ContentProcessorContext context);

        object IContentProcessor.Process(object input, ContentProcessorContext context)
        {
            return Process((TInput)input, context);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentProcessorAttribute : Attribute
    {
        public string DisplayName { get; set; }
    }

    public class ContentProcessorContext
    {
        public void AddDependency(string filename)
        {
            // Every build here rebuilds every item, so a dependency needs no record.
        }
    }
}
