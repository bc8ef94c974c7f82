namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Where images are placed on the paper: their distance from each other and the step by which
    /// they are moved.
    /// </summary>
    public class ImagePlacement
    {
        public double DistanceX { get; set; }

        public double DistanceY { get; set; }

        public double ImageMovementStep { get; set; }
    }
}
