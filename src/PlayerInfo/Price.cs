using System;

namespace PlayerInfo
{
    /// <summary>
    /// An amount of one balance; negated, it is a charge.
    /// </summary>
    [Serializable]
    public class Price
    {
        public Money.Param Type;
        public int Value;

        public static Price operator -(Price price)
        {
            return new Price {Type = price.Type, Value = -price.Value};
        }
    }
}
