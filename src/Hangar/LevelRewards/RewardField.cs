/*
 * Base for reward markers on the level track: Show sets the x position and keeps y, lets the
 * subclass fill itself from the reward's data string through Refresh, then activates the marker.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Hangar.LevelRewards
{
	public abstract class RewardField : MonoBehaviour
	{
		[SerializeField] protected RectTransform myTransform;

		protected abstract void Refresh(string data);

		public virtual void Show(float position, string data)
		{
			myTransform.anchoredPosition = new Vector2(position, myTransform.anchoredPosition.y);
			Refresh(data);
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
