// Stand-in for Unity's rendering types (Renderer, MeshRenderer, Material, Texture, RenderTexture, Sprite): settings kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] private int m_Width = 256, m_Height = 256;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(RenderTexture textureToCopy) { width = textureToCopy.width; height = textureToCopy.height; name = textureToCopy.name; }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_MainTextureOffset;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized] internal Renderer m_Owner;

        /// <summary>
        /// Unity's Material has no parameterless constructor and takes a Shader or a Material to
        /// copy; this stub allows a blank one.
        /// </summary>
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            m_MainTextureOffset = source.m_MainTextureOffset;
            foreach (var pair in source.m_Floats) m_Floats[pair.Key] = pair.Value;
        }

        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 mainTextureOffset { get => m_MainTextureOffset; set => m_MainTextureOffset = value; }
        /// <summary>
        /// Unlike Unity's Material, this stub has no GetFloat, so stored values are only carried
        /// over by the copy constructor.
        /// </summary>
        public void SetFloat(string name, float value) => m_Floats[name] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        // Missing materials are blank placeholders.
        private Material[] Slots()
        {
            if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
            for (int i = 0; i < m_Materials.Length; i++)
                if (!m_Materials[i]) m_Materials[i] = new Material { name = "Default-Material" };
            return m_Materials;
        }

        // As in Unity, reading material(s) gives this renderer its own copies of the shared ones.
        private Material Own(int i)
        {
            var m = Slots()[i];
            if (m.m_Owner != this) m_Materials[i] = m = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
            return m;
        }

        public Material sharedMaterial => Slots()[0];
        public Material material => Own(0);
        public Material[] materials
        {
            get { var all = new Material[Slots().Length]; for (int i = 0; i < all.Length; i++) all[i] = Own(i); return all; }
        }
    }

    public class MeshRenderer : Renderer { }
}
