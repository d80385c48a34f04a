// Stand-in for the Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): volumes and profiles holding effect
// settings whose parameters keep their values; nothing is drawn. A profile has only the settings added to it.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public enum GradingMode { LowDefinitionRange, HighDefinitionRange, External }

    public class ParameterOverride<T> { public T value; }
    public sealed class BoolParameter : ParameterOverride<bool> { }
    public sealed class FloatParameter : ParameterOverride<float> { }
    public sealed class TextureParameter : ParameterOverride<Texture> { }
    public sealed class GradingModeParameter : ParameterOverride<GradingMode> { }

    public class PostProcessEffectSettings : Object { public BoolParameter enabled = new BoolParameter { value = true }; }
    public sealed class AmbientOcclusion : PostProcessEffectSettings { }
    public sealed class Bloom : PostProcessEffectSettings { }
    public sealed class AutoExposure : PostProcessEffectSettings { }
    public sealed class DepthOfField : PostProcessEffectSettings { public FloatParameter focusDistance = new FloatParameter { value = 10f }; }
    public sealed class MotionBlur : PostProcessEffectSettings { public FloatParameter shutterAngle = new FloatParameter { value = 270f }; }
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public GradingModeParameter gradingMode = new GradingModeParameter { value = GradingMode.HighDefinitionRange };
        public TextureParameter ldrLut = new TextureParameter();
        public FloatParameter saturation = new FloatParameter(), temperature = new FloatParameter();
    }

    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        /// <summary>
        /// Adding a type the profile already holds appends a second copy here, where the Post
        /// Processing package throws instead.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new() { var s = new T(); settings.Add(s); return s; }
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (var s in settings) if (s is T t) { outSetting = t; return true; }
            outSetting = null;
            return false;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
        public float weight = 1f;
    }
}
