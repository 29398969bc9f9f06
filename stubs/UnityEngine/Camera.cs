// Stand-in for Unity's UnityEngine.Camera and UnityEngine.Screen: no rendering, a plain perspective projection on a 1280 x 720 screen.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60;
        [SerializeField] private RenderTexture m_TargetTexture;

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public int pixelWidth => m_TargetTexture ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture ? m_TargetTexture.height : Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var camera in Object.FindObjectsOfType<Camera>())
                    if (camera.isActiveAndEnabled && camera.gameObject.tag == "MainCamera") return camera;
                return null;
            }
        }

        public static Camera[] allCameras => Array.FindAll(Object.FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled);

        // Pixels per unit of sideways offset at depth 1.
        private float Focal => pixelHeight * 0.5f / (float)Math.Tan(m_FieldOfView * 0.5 * Math.PI / 180);

        // x, y in pixels from the bottom-left corner; z = depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            float x = Vector3.Dot(d, transform.right), y = Vector3.Dot(d, transform.up), z = Vector3.Dot(d, transform.forward);
            float f = Focal;
            return new Vector3(pixelWidth * 0.5f + x * f / z, pixelHeight * 0.5f + y * f / z, z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float f = Focal;
            var dir = transform.forward + transform.right * ((pos.x - pixelWidth * 0.5f) / f) + transform.up * ((pos.y - pixelHeight * 0.5f) / f);
            return new Ray(transform.position, dir.normalized);
        }
    }
}
