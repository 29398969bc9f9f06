/*
 * Loads the three balances from SavePrefs once, on first use, into a dictionary keyed by balance;
 * each Add then writes the new value back, saves at once and raises OnParamChanged. Spending is
 * done by checking a Price and then adding its negation.
 */
using System.Collections.Generic;
using Default.Utils;
using Dordevel;

namespace PlayerInfo
{
    /// <summary>
    /// The player's balances: coins, crystals and experience. Kept encrypted in SavePrefs and
    /// saved on every change.
    /// </summary>
    public static class Money
    {
        public enum Param
        {
            Money, PremiumMoney, Experience
        }

        /// <summary>
        /// Raised with the balance and its new value.
        /// </summary>
        public static readonly Event<Param, int> OnParamChanged = new Event<Param, int>();

        private static readonly Dictionary<Param, SInt> values = new Dictionary<Param, SInt>();

        private static string Key(Param param) => $"PlayerInfo_money_{param}";

        public static void Init()
        {
            // Get calls Init on every read, so this guard keeps the load from SavePrefs to one.
            if (values.Count > 0)
            {
                return;
            }

            foreach (Param param in System.Enum.GetValues(typeof(Param)))
            {
                values.Add(param, new SInt(SavePrefs.GetInt(Key(param), 0, true)));
            }
        }

        public static int Get(Param param)
        {
            Init();
            return values[param].Value;
        }

        public static void Add(Param param, int value)
        {
            // No floor applies: adding -50 to a balance of 30 saves -20, so callers spend only
            // after Check.
            var newValue = Get(param) + value;
            values[param].Value = newValue;
            SavePrefs.SetInt(Key(param), newValue, true);
            SavePrefs.Save();
            OnParamChanged.Invoke(param, newValue);
        }

        public static void Add(Price price)
        {
            Add(price.Type, price.Value);
        }

        public static bool Check(Price price)
        {
            // A balance of 5 crystals passes a Price of 5 crystals.
            return Get(price.Type) >= price.Value;
        }
    }
}
