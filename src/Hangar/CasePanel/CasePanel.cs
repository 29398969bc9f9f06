/*
 * Keeps the case slots in step with the player's cases, refreshing on show and on every
 * PlayerCases cases event.
 */
using UnityEngine;
using PlayerInfo;
using UnityEngine.Events;
using Default.UI;
using Dordevel.UI;

namespace Hangar.CasePanel
{
	public class CasePanel : AnimatorHolder
	{
		[SerializeField]
		private Transform slotsParent;
		private CaseSlot[] slots;

		private bool initialized;

		public override void Init()
		{
			slots = slotsParent.GetComponentsInChildren<CaseSlot>();

			// Slots are re-collected on every Init, but the listener is added only once.
			if (!initialized)
			{
				PlayerCases.OnCasesAction.AddListener(CaseChanged);
				initialized = true;
			}
			base.Init();
		}

		public override void Show()
		{
			base.Show();
			Refresh();
		}

		public override void InstantShow()
		{
			base.InstantShow();
			Refresh();
		}

		public void Refresh()
		{
			int slotsShowed = 0;
			// Null rows and rows with no catalog entry are skipped, so valid cases pack into the
			// leading slots. With row 1 of four null, rows 0, 2 and 3 fill slots 0 to 2.
			for (int i = 0; i < PlayerCases.CaseCount; i++)
			{
				var playerCase = PlayerCases.GetCase(i);
				if (playerCase == null)
					continue;
				var caseData = Data.CaseList.GetCase(playerCase.CaseID);
				if (caseData == null)
					continue;
				slots[slotsShowed].Show(playerCase);
				slotsShowed++;
			}

			while (slotsShowed < slots.Length)
				slots[slotsShowed++].Show(null);
		}

		private void CaseChanged(Case @case)
		{
			Refresh();
		}

		private void OnDestroy()
		{
			if (initialized)
				PlayerCases.OnCasesAction.RemoveListener(CaseChanged);
		}
	}
}
