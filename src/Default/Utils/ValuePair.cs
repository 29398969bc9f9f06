using System.Collections.Generic;

namespace Default.Utils
{
   /// <summary>
   /// A key and a value; as a comparer it orders pairs by key.
   /// </summary>
   public class ValuePair<TKey, TValue> : IComparer<ValuePair<TKey, TValue>>
   {
      public TKey Key;
      public TValue Value;

      public ValuePair(TKey key, TValue value)
      {
         Key = key;
         Value = value;
      }

      public int Compare(ValuePair<TKey, TValue> x, ValuePair<TKey, TValue> y)
      {
         return Comparer<TKey>.Default.Compare(x.Key, y.Key);
      }
   }
}
