/*
 * Button handler that opens the unit selector screen.
 */
using UnityEngine;
using Dordevel.UI;

namespace Hangar.UnitsSelector
{

	public class ShowUnitsSelectorButton : MonoBehaviour
	{
		public void ShowUnitsSelector()
		{
			ScreenController.Show<UnitsSelectorScreen>();
		}
	}
}
