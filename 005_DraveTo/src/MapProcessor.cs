namespace DraveTo
{
    /// <summary>
    /// Content processor that passes a MapData through unchanged
    /// </summary>
    public class MapProcessor : Microsoft.Xna.Framework.Content.Pipeline.ContentProcessor<Ralrarex.Data.MapData, Ralrarex.Data.MapData>
    {
        /// <summary>
        /// Process the imported map data
        /// </summary>
        /// <param name="input">Imported map data.</param>
        /// <param name="context">Context in pipeline.</param>
        /// <returns>The input, unchanged.</returns>
        public override Ralrarex.Data.MapData Process(Ralrarex.Data.MapData input, Microsoft.Xna.Framework.Content.Pipeline.ContentProcessorContext context)
        {
            // Returns the same instance with no copy or validation, so the pipeline serializes
            // exactly what the importer produced; a null input is passed on as null.
            return input;
        }
    }
}
