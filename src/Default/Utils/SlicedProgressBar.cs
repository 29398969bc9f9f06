using UnityEngine;

namespace Default.Utils
{
   /// <summary>
   /// Progress bar for a sliced image: the fill's right anchor follows the value, so the image is
   /// resized instead of cut.
   /// </summary>
   public class SlicedProgressBar : MonoBehaviour
   {
      [SerializeField] private RectTransform fill;

      private float value;

      public float fillAmount
      {
         get => value;
         set
         {
            this.value = Mathf.Clamp01(value);
            fill.anchorMax = new Vector2(this.value, fill.anchorMax.y);
         }
      }
   }
}
