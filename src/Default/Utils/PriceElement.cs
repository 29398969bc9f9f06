using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;

namespace Default.Utils
{
   /// <summary>
   /// Shows a price: the currency icon and the amount.
   /// </summary>
   public class PriceElement : MonoBehaviour
   {
      [SerializeField] private Image icon;
      [SerializeField] private Text value;

      public void Show(Price price)
      {
         icon.sprite = MoneyIconList.GetIcon(price.Type);
         value.text = price.Value.ToString();
      }
   }
}
