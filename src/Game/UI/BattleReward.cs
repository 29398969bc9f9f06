/*
 * Shows a post-battle popup that counts up three experience values and then, if a case was
 * awarded, reveals the case icon. The static Show finds or creates one shared instance and hands
 * it the data; ShowWindow resets the window and starts the count-up. The step field drives a
 * click-through sequence: each finished animation advances it, and Click either skips the running
 * animation, starts the case reveal, or hides the window and runs onClose. Tweens run on unscaled
 * time, so they still play while the game's time scale is zero.
 */
using UnityEngine;
using Hangar;
using Game.UI;
using UnityEngine.UI;
using Game.Unit;
using DG.Tweening;
using Dordevel;
using Game;

namespace Game.UI
{
	public class BattleReward : AnimatorHolder 
	{
		[SerializeField] Image caseIcon;
		[SerializeField] CanvasGroup expObject;
		[SerializeField] Text winLable;
		[SerializeField] Text winValue;
		[SerializeField] Text killsValue;
		[SerializeField] Text damageValue;

		static BattleReward instance;

		System.Action onClose;

		Sequence showSequence;

		/// <summary>
		/// An instance already in the scene is used as it is; only a copy loaded from the
		/// "BattleReward" resource has Init called on it.
		/// </summary>
		static void CheckInstance()
		{
			if(instance!=null) return;
			instance = FindObjectOfType<BattleReward>();
			if(instance==null) 
			{
				instance = Instantiate(Resources.Load<BattleReward>("BattleReward"));
				instance.Init();
			}
		}

		public static void Show(Case @case, bool winState, int[] values, System.Action onClose)
		{
			CheckInstance();
			instance.ShowWindow(@case, winState, values, onClose);
		}

		Case @case;
		int[] values;

		/// <summary>
		/// values must hold at least three entries, read as win, kill and damage experience. The
		/// case icon stays hidden until ShowCase, and step returns to 0 so Click starts from the
		/// counting stage.
		/// </summary>
		void ShowWindow(Case @case, bool winState, int[] values, System.Action onClose)
		{
			this.onClose = onClose;
			this.@case = @case;
			this.values = values;

		    if (@case != null)
		    {
		        caseIcon.sprite = @case.Icon;
		    }
            caseIcon.gameObject.SetActive(false);
		    string lable = Dordevel.Localizator.s(winState ? "win" : "match_over");
		    // The returned label must be non-empty, since its first character is read and
		    // upper-cased before the rest is appended.
		    winLable.text = char.ToUpper(lable[0]) + lable.Substring(1);
            winValue.text = "0";
			killsValue.text = "0";
			damageValue.text = "0";
			expObject.alpha = 0;
            step = 0;
			ShowExp();
		}

		int step =0;
		/// <summary>
		/// Fades the stats in over 0.2 s, then runs the three counters together for 2 s; F0 rounds
		/// each frame's value to a whole number. On completion the exact values are written and
		/// step moves from 0 to 1.
		/// </summary>
		void ShowExp()
		{
			if(showSequence!=null) showSequence.Kill();
			showSequence = DOTween.Sequence();
			showSequence.Append(expObject.DOFade(1, 0.2f));
			showSequence.Append(DOVirtual.Float(0, values[0], 2, val => winValue.text = val.ToString("F0")));
			showSequence.Join(DOVirtual.Float(0, values[1], 2, val => killsValue.text = val.ToString("F0")));
			showSequence.Join(DOVirtual.Float(0, values[2], 2, val => damageValue.text = val.ToString("F0")));
			showSequence.SetUpdate(true);
			showSequence.OnComplete(() => {
				expObject.alpha = 1;
				winValue.text = values[0].ToString();
				killsValue.text = values[1].ToString();
				damageValue.text = values[2].ToString();
                step++;
                });
		}

        /// <summary>
        /// Fades the stats out while the icon grows from zero scale over 0.5 s; completion moves
        /// step from 2 to 3.
        /// </summary>
        void ShowCase()
        {
            if (showSequence != null) showSequence.Kill();
            showSequence = DOTween.Sequence();
            caseIcon.gameObject.SetActive(true);
            showSequence.Append(expObject.DOFade(0, 0.2f));
            caseIcon.rectTransform.localScale = Vector3.zero;
            showSequence.Append(caseIcon.rectTransform.DOScale(1, 0.5f));
            showSequence.SetUpdate(true);
            showSequence.OnComplete(() => {
                expObject.alpha = 0;
                step++;
                caseIcon.rectTransform.localScale = Vector3.one;
            });
        }

        /// <summary>
        /// Step 0 skips the count-up, step 1 starts the case reveal or closes when there is no
        /// case, step 2 skips the reveal or closes, and step 3 or higher closes.
        /// </summary>
        public void Click()
        {
            switch (step)
            {
                case 0:
                    // skip exp animation
                    if (showSequence!=null && showSequence.IsActive() && showSequence.IsPlaying())
                    {
                        // Calling the completion callback by hand writes the final values and
                        // advances step; Kill does not complete the tween, so the callback does
                        // not run a second time.
                        showSequence.onComplete();
                        showSequence.Kill();
                        return;
                    }
                    break;

                case 1:
                    // show case
                    if (@case != null)
                    {
                        step++;
                        ShowCase();
                        break;
                    }
                    Hide();
                    if(onClose!=null) onClose();
                    break;

                case 2:
                    // skip case animation
                    if (@case != null && showSequence != null && showSequence.IsActive() && showSequence.IsPlaying())
                    {
                        showSequence.onComplete();
                        showSequence.Kill();
                        return;
                    }
                    Hide();
                    if(onClose!=null) onClose();
                    break;

                default:
                    Hide();
                    if(onClose!=null) onClose();
                    break;
            }
        }
	}
}
