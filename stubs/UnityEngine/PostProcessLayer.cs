// Stand-in for the Post Processing Stack v2's PostProcessLayer (on a camera): the antialiasing mode and the
// temporal antialiasing settings, held as data.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class TemporalAntialiasing
    {
        public float jitterSpread = 0.75f, sharpness = 0.25f, stationaryBlending = 0.95f, motionBlending = 0.85f;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }
        public Antialiasing antialiasingMode;
        public TemporalAntialiasing temporalAntialiasing = new TemporalAntialiasing();
    }
}
