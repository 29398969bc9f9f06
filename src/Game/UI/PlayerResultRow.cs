/*
 * Fills one results-table row from the GameInfo tallies kept per unit controller, and can restyle
 * the row to mark it as the player's.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Unit;
using Game.UI;

namespace Game.UI
{
	public class PlayerResultRow : MonoBehaviour 
	{
		[SerializeField] Image field;
		[SerializeField] Image icon;
		[SerializeField] Text name;
		[SerializeField] Text kill;
		[SerializeField] Text damage;
		[SerializeField] Text death;

		public void Show(UnitObject tank)
		{
			name.text = tank.UnitController.Name;
			kill.text = GameInfo.Kills[tank.UnitController].ToString();
			damage.text = GameInfo.DamageDone[tank.UnitController].ToString("F0");
			death.text = GameInfo.Deaths[tank.UnitController].ToString();
		}
        
        public void SetPlayer(Sprite fieldSprite, Color textColor)
        {
			// Without a sprite the row keeps its normal look, and the text color is not applied
			// either.
			if(fieldSprite!=null) 
			{
				field.sprite = fieldSprite;
				death.color = damage.color = kill.color = name.color = textColor;
			}
		}
	}
}
