using UnityEngine;
using UnityEngine.UI;

namespace Default.Utils
{
   /// <summary>
   /// A label whose text is set from code.
   /// </summary>
   public class NameTextField : MonoBehaviour
   {
      [SerializeField] private Text textComponent;

      public Text TextComponent => textComponent;

      public string text
      {
         get => textComponent.text;
         set => textComponent.text = value;
      }
   }
}
