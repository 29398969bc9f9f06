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
        [SerializeField] private int m_Depth = 24;
        public int depth { get => m_Depth; set => m_Depth = value; }

        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; m_Depth = depth; }
        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth) { name = textureToCopy.name; }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_MainTextureOffset;
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] internal Renderer owner;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            m_MainTextureOffset = source.m_MainTextureOffset;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }

        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 mainTextureOffset { get => m_MainTextureOffset; set => m_MainTextureOffset = value; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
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
            if (m.owner != this) m_Materials[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }

        public Material sharedMaterial { get => Slots()[0]; set => Slots()[0] = value; }
        public Material material { get => Own(0); set => Slots()[0] = value; }
        public Material[] materials
        {
            get { var all = new Material[Slots().Length]; for (int i = 0; i < all.Length; i++) all[i] = Own(i); return all; }
            set => m_Materials = (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer { }
}
