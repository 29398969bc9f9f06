namespace Dordevel
{
    /// <summary>
    /// An int kept xor-ed with a random key, so the plain value is never in memory.
    /// </summary>
    public class SInt
    {
        private static readonly System.Random random = new System.Random();

        private readonly int key;
        private int value;

        public SInt(int value)
        {
            key = random.Next(int.MinValue, int.MaxValue);
            Value = value;
        }

        public int Value
        {
            get => value ^ key;
            set => this.value = value ^ key;
        }
    }
}
