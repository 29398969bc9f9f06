/*
 * Money panel whose shop buttons only log money_shop_click or crystal_shop_click events to
 * Amplitude.
 */
using UnityEngine;
using Dordevel.UI;

namespace Hangar
{
	public class MoneyBar : AbstractPanel
	{
		[SerializeField] private UnityEngine.Transform moneyPlus;
		[SerializeField] private UnityEngine.Transform premiumPlus;

		public void BuyMoney()
		{
			Amplitude.Instance.logEvent("money_shop_click");
		}

		public void BuyPremiumMoney()
		{
			Amplitude.Instance.logEvent("crystal_shop_click");
		}
	}
}
