/*
 * Case reward marker: the data string is a case id, and the CaseList icon for it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Hangar.LevelRewards
{
	public class RewardFieldCase : RewardField
	{
		[SerializeField] private Image icon;

		protected override void Refresh(string data)
		{
			icon.sprite = CaseList.GetCase(data).Icon;
		}
	}
}
