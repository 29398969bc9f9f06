/*
 * Level marker on the reward track: Show places it at an x position with y 0 and prints a number;
 * LevelRewards passes the experience needed for that level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.LevelRewards
{
	public class RewardPoint : MonoBehaviour
	{
		[SerializeField] private RectTransform myTransform;
		[SerializeField] private Text value;

		public RectTransform transfrom
		{
			get
			{
				return myTransform;
			}
		}

		public void Show(float position, int value)
		{
			myTransform.anchoredPosition = new Vector2(position, 0);
			this.value.text = value.ToString();
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
