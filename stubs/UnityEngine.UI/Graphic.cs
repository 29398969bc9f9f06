// Stand-in for Unity's uGUI graphics (UnityEngine.UI.Graphic, Image, RawImage, Text): headless, nothing is drawn.
using System;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget => m_RaycastTarget;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }

        // Plain metrics: a glyph is half the font size wide, a line 1.15 font sizes high.
        float LineWidth(string line) => line.Length * m_FontSize * 0.5f;
        public virtual float preferredWidth { get { float w = 0; foreach (var l in m_Text.Split('\n')) w = Math.Max(w, LineWidth(l)); return w; } }
        // Lines wider than the rect wrap onto more rows, as a wrapping Text does.
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int rows = 0;
                foreach (var l in m_Text.Split('\n'))
                    rows += width > 0 ? Math.Max(1, Mathf.CeilToInt(LineWidth(l) / width)) : 1;
                return rows * m_FontSize * 1.15f;
            }
        }
    }
}
