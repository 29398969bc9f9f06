/*
 * Counts down to an end time on three text fields, refreshing every frame and blinking the
 * separators every half second.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CasePanel
{
	public class Timer : MonoBehaviour
	{
		private const float seporatorInterval = 0.5f; // sec
		[SerializeField]
		private Text hours;
		[SerializeField]
		private Text minutes;
		[SerializeField]
		private Text seconds;
		[SerializeField]
		private GameObject[] seporators;

		private bool	seporatorActive = true;
		private DateTime endTime;
		private Action	onTimerEnd;
		private Tween	seporatorAnimation;
		private bool	timerEnded;

		/// <summary>
		/// Each Show restarts the blink loop and re-arms the one-time end callback.
		/// </summary>
		public void Show(DateTime endTime, Action onTimerEnd)
		{
			this.endTime = endTime;
			this.onTimerEnd = onTimerEnd;
			if (seporatorAnimation != null)
				seporatorAnimation.Kill();
			timerEnded = false;
			Refresh();
			gameObject.SetActive(true);
			// SetLoops(-1) repeats the delayed toggle until Hide or OnDestroy kills it.
			seporatorAnimation = DOVirtual.DelayedCall(seporatorInterval, SeporatorAction).SetLoops(-1);
		}

		public void Hide()
		{
			if (seporatorAnimation != null)
				seporatorAnimation.Kill();
			gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			if (seporatorAnimation != null)
				seporatorAnimation.Kill();
		}

		public void Refresh()
		{
			TimeSpan timeLeft = endTime - Default.Utils.SynchronizedTime.Time;
			// Once time runs out the fields read 00, and onTimerEnd fires only once per Show even
			// though Update keeps calling this.
			if (timeLeft.TotalSeconds < 0)
			{
				minutes.text = seconds.text = hours.text = "00";
				if (!timerEnded)
				{
					if (onTimerEnd != null)
						onTimerEnd();
					timerEnded = true;
				}
				return;
			}
			// Hours come from TotalHours, so they are not wrapped at a day: 26 h 5 min shows
			// 26:05:xx.
			hours.text = ((int)timeLeft.TotalHours).ToString("00");
			minutes.text = timeLeft.Minutes.ToString("00");
			seconds.text = timeLeft.Seconds.ToString("00");
		}

		private void Update()
		{
			Refresh();
		}

		private void SeporatorAction()
		{
			seporatorActive = !seporatorActive;
			for (int i = 0; i < seporators.Length; i++)
				seporators[i].SetActive(seporatorActive);
		}
	}
}
