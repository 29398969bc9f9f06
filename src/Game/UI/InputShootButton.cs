/*
 * A weapon button that shows its weapon's icon, fills with cooldown progress every frame, grows
 * while selected, and can be hidden by switching off every child graphic.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Unit;
using static Weapon;

namespace Game.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public class InputShootButton : MonoBehaviour
	{
		[SerializeField] Image fill;
	    [SerializeField] Image icon;
		[SerializeField] Purpose purpose;
		Graphic[] renderers;
		bool isSelected;
		InputWeapon owner;

		public Purpose Purpose { get { return purpose; } }
		public RectTransform RectTransform { get; private set; }

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				isSelected = value;
				transform.localScale = isSelected ? Vector3.one * 1.25f : Vector3.one;
			}
		}

		/// <summary>
		/// True when any child graphic is enabled; setting it turns all of them on or off,
		/// including icon and fill.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i].enabled)
						return true;
				}
				return false;
			}
			set
			{
				for (int i = 0; i < renderers.Length; i++)
					renderers[i].enabled = value;
			}
		}

		private void Awake()
		{
			RectTransform = GetComponent<RectTransform>();
			renderers = GetComponentsInChildren<Graphic>();
		}

		public void Init(InputWeapon owner)
		{
			this.owner = owner;
			icon.sprite = owner.WeaponController.Weapons[purpose].Icon;
		    gameObject.SetActive(icon != null);
		}

		private void Update()
		{
			if(fill && owner)
			{
				float comboMaxTime = owner.WeaponController.GetComboMax(purpose);
                float cooldown = owner.WeaponController.GetCooldown(purpose);
                // Cooldown over combo maximum; for example, 1.5 of 3 gives a half-filled image.
                fill.fillAmount = cooldown / comboMaxTime;
			}
		}
	}
}
