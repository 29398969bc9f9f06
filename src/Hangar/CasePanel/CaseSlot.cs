/*
 * Shows one case slot as empty, locked with a countdown, or ready to open, and routes a tap to a
 * note, the speed-up screen or the opening popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using PlayerInfo;
using System;

namespace Hangar.CasePanel
{
	public class CaseSlot : MonoBehaviour
	{
		[SerializeField]
		private Image		icon;
		[SerializeField]
		private Timer		timer;
		[SerializeField]
		private GameObject openText;
		[SerializeField]
		private	GameObject speedUpButton;
		[SerializeField]
		private GameObject bottomShadow;
		[SerializeField]
		private GameObject emptyMessage;

		private PlayerCases.CaseRow	caseRow;
		private Case			@case;

		/// <summary>
		/// A null row clears the slot; otherwise the case is looked up by CaseID, and a missing
		/// definition also shows the slot as empty.
		/// </summary>
		public void Show(PlayerCases.CaseRow caseRow)
		{
			this.caseRow = caseRow;
			if (caseRow == null)
				@case = null;
			else
				@case = Data.CaseList.GetCase(caseRow.CaseID);
			Refresh();
		}

		public void Refresh()
		{
			if (@case == null)
			{
				bottomShadow.SetActive(false);
				speedUpButton.SetActive(false);
				icon.gameObject.SetActive(false);
				timer.Hide();
				openText.SetActive(false);
				emptyMessage.SetActive(true);
				return;
			}
			emptyMessage.SetActive(false);
			bottomShadow.SetActive(true);
			icon.sprite = @case.Icon;
			icon.gameObject.SetActive(true);
			if ((caseRow.OpenAt - Default.Utils.SynchronizedTime.Time).TotalSeconds > 0.0)
			{
				// The timer calls Refresh back when it runs out, which switches the slot to the
				// ready state.
				timer.Show(caseRow.OpenAt, Refresh);
				openText.SetActive(false);
				speedUpButton.SetActive(true);
			}
			else
			{
				timer.Hide();
				openText.SetActive(true);
				speedUpButton.SetActive(false);
			}
		}

		public void Click()
		{
			if (@case == null)
			{
				NotePopup.Show(transform.position, new Vector3(140f, 0, 0), NotePopup.Allow.LeftCenter, Localizator.s("empty_slot_note").ToUpper());
				return;
			}
			if ((caseRow.OpenAt - Default.Utils.SynchronizedTime.Time).TotalSeconds > 0.0)
				SpeedUp();
			else
				Open(caseRow);
		}

		private void SpeedUp()
		{
			if (@case == null)
				return;
			if ((caseRow.OpenAt - Default.Utils.SynchronizedTime.Time).TotalSeconds <= 0.0)
				return;
			// Open is handed over as a callback; since Open re-checks the unlock time, calling it
			// before OpenAt does nothing.
			ScreenController.Show<CaseBoost>(new object[] { caseRow, new System.Action<PlayerCases.CaseRow>(Open)});
		}

		private void Open(PlayerCases.CaseRow row)
		{
			if (row == null || (row.OpenAt - Default.Utils.SynchronizedTime.Time).TotalSeconds > 0.0)
				return;
			Case caseInfo = Data.CaseList.GetCase(row.CaseID);
			// PlayerCases.OpenCase runs before the popup shows, and its result becomes the reward
			// CaseOpen reads from args[0]; the Case goes in args[1].
			ScreenController.Show<CaseOpen>(new object[]
			{
				PlayerCases.OpenCase(row),
				caseInfo
			});
		}
	}
}
