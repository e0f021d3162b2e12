namespace Ralrarex.MapEditor
{
    /// <summary>
    /// The settings MakeGear passes to GearFactory.CreateGear.
    /// </summary>
    public class CreateGearProperties
    {
        public float Radius { get; set; }
        public int Teeth { get; set; }
        public float TipPercentage { get; set; }
        public float ToothDepth { get; set; }
    }
}
