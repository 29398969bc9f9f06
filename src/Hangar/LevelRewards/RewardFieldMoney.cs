/*
 * Money reward marker. GetPrice parses the "type,amount" data string and is also used by
 * LevelRewards.CheckRewards, so the shown amount matches the granted one.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayerInfo;

namespace Hangar.LevelRewards
{
	public class RewardFieldMoney : RewardField
	{
		[SerializeField] private Image icon;
		[SerializeField] private Text value;

		protected override void Refresh(string data)
		{
			var price = GetPrice(data);

			icon.sprite = MoneyIconList.GetIcon(price.Type);
			value.text = price.Value.ToString();
		}

		public static Price GetPrice(string data)
		{
			Price price = new Price();

			// "Coin,500" gives Money 500, and case does not matter; a missing or non-numeric
			// amount, as in "coin", becomes 0.
			var split = data.Split(',');
			switch (split[0].ToLower())
			{
				case "coin": price.Type = Money.Param.Money; break;
				case "crystal": price.Type = Money.Param.PremiumMoney; break;
			}
			try
			{
				price.Value = System.Convert.ToInt32(split[1]);
			}
			catch
			{
				price.Value = 0;
			}
			return price;
		}
	}
}
