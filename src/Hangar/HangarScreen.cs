using Data;
using Dordevel;
using Dordevel.UI;
using UnityEngine;

namespace Hangar
{
	/// <summary>
	/// The hangar's first screen: the player bar, the right bar and the case slots, with the way
	/// to the maps and into battle. The screens opened from here go back to it.
	/// </summary>
	public class HangarScreen : AbstractScreen
	{
		[SerializeField] private PlayerBar playerBar;
		[SerializeField] private RightBar rightBar;
		[SerializeField] private CasePanel.CasePanel casePanel;

		public override void Init()
		{
			base.Init();
			playerBar.Init();
			rightBar.Init();
			casePanel.Init();
		}

		public override void Show(object[] args = null)
		{
			base.Show(args);
			playerBar.Show();
			rightBar.Show();
			casePanel.Show();
		}

		public void Maps()
		{
			ScreenController.Show<MapsScreen.MapsScreen>();
			SoundManager.PlayClick();
		}

		/// <summary>
		/// Teams are made again around the selected tank, then the chosen map's scene loads.
		/// </summary>
		public void Battle()
		{
			Game.TeamsInfo.GenerateTeams();
			Default.LoadLevel.Show(MapList.GetMap(Game.LoadParams.MapId).Scene);
		}
	}
}
