using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using PlayerInfo;

namespace Hangar.CasePanel
{
	/// <summary>
	/// Popup that opens a locked case at once for crystals: every started secondsPerCrystal left
	/// on its timer costs one crystal.
	/// </summary>
	public class CaseBoost : AbstractPopup
	{
		[SerializeField]
		private Text	price;
		[SerializeField]
		private Timer	timer;
		[SerializeField]
		private float	secondsPerCrystal = 600;

		private PlayerCases.CaseRow caseRow;
		private Action<PlayerCases.CaseRow> onOpen;

		/// <summary>
		/// Expects args[0] as the CaseRow and args[1] as the callback that opens it.
		/// </summary>
		public override void Show(object[] args = null)
		{
			if (args != null && args.Length > 1)
			{
				caseRow = args[0] as PlayerCases.CaseRow;
				onOpen = args[1] as Action<PlayerCases.CaseRow>;
			}
			base.Show(args);
			timer.Show(caseRow.OpenAt, null);
			Refresh();
		}

		private Price GetPrice()
		{
			Price cost = new Price();
			cost.Type = Money.Param.PremiumMoney;
			cost.Value = Mathf.Max(0, Mathf.CeilToInt((float)(caseRow.OpenAt - Default.Utils.SynchronizedTime.Time).TotalSeconds / secondsPerCrystal));
			return cost;
		}

		private void Refresh()
		{
			price.text = GetPrice().Value.ToString();
		}

		private void Update()
		{
			// The price falls while the case timer runs.
			if (caseRow != null)
				Refresh();
		}

		public void Boost()
		{
			// A second tap while the popup hides finds the case already boosted.
			if (caseRow == null)
				return;
			Price cost = GetPrice();
			if (!Money.Check(cost))
			{
				SoundManager.PlayClick();
				NotePopup.Show(price.transform.position, new Vector3(0, 100f, 0), NotePopup.Allow.CenterBottom, Localizator.s("no_crystal"));
				return;
			}

			Money.Add(-cost);
			// PlayerCases.CaseBoost saves the row, so it must be open by now.
			var row = caseRow;
			caseRow = null;
			row.OpenAt = Default.Utils.SynchronizedTime.Time;
			PlayerCases.CaseBoost(row);

			// Closed before the callback, so the case opening does not stack on this popup.
			OnBackPressed();
			if (onOpen != null)
				onOpen(row);
		}
	}
}
