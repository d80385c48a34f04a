// Stand-in for the Unity engine: Camera (settings held, Render does nothing, real perspective projection for screen/world conversions).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left, Right, Mono }

        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, stereoSeparation = 0.022f, depth;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public DepthTextureMode depthTextureMode;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public int targetDisplay;
        public MonoOrStereoscopicEye stereoActiveEye = MonoOrStereoscopicEye.Mono;
        Matrix4x4? customProjection;

        public int pixelWidth => Mathf.RoundToInt(rect.width * (targetTexture != null ? targetTexture.width : Screen.width));
        public int pixelHeight => Mathf.RoundToInt(rect.height * (targetTexture != null ? targetTexture.height : Screen.height));
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        float PixelX => rect.x * (targetTexture != null ? targetTexture.width : Screen.width);
        float PixelY => rect.y * (targetTexture != null ? targetTexture.height : Screen.height);

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection.HasValue) return customProjection.Value;
                float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), n = nearClipPlane, fa = farClipPlane;
                var m = new Matrix4x4();
                m[0, 0] = f / aspect; m[1, 1] = f;
                m[2, 2] = -(fa + n) / (fa - n); m[2, 3] = -2f * fa * n / (fa - n); m[3, 2] = -1f;
                return m;
            }
            set => customProjection = value;
        }

        // Lengyel's oblique near-plane clipping; clipPlane is in camera space.
        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            Matrix4x4 p = projectionMatrix;
            Vector4 q = p.inverse * new Vector4(Mathf.Sign(clipPlane.x), Mathf.Sign(clipPlane.y), 1f, 1f);
            Vector4 c = clipPlane * (2f / Vector4.Dot(clipPlane, q));
            p[2, 0] = c.x - p[3, 0]; p[2, 1] = c.y - p[3, 1]; p[2, 2] = c.z - p[3, 2]; p[2, 3] = c.w - p[3, 3];
            return p;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // Works from fieldOfView and aspect alone, so a matrix set through projectionMatrix
            // does not change the result here as it does in Unity.
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Mathf.Abs(l.z) < 1e-7f ? 1e-7f : l.z;
            float x = l.x / (z * t * aspect), y = l.y / (z * t);
            return new Vector3(PixelX + (x + 1f) * 0.5f * pixelWidth, PixelY + (y + 1f) * 0.5f * pixelHeight, l.z);
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, where it renders the camera's view into its
        /// target texture or the screen.
        /// </summary>
        public void Render() { }
        /// <summary>
        /// Always returns true and leaves the cubemap untouched here; Unity renders into it from
        /// the camera's position and returns false when that fails.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cubemap) => true;

        // The engine's CopyFrom takes every setting of the other camera, its transform included.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; stereoSeparation = other.stereoSeparation;
            depth = other.depth; rect = other.rect; targetTexture = other.targetTexture; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            depthTextureMode = other.depthTextureMode; renderingPath = other.renderingPath; targetDisplay = other.targetDisplay;
            customProjection = other.customProjection;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }
    }
}
