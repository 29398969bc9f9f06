namespace Framework
{
    /// <summary>
    /// An object that reacts to a tap.
    /// </summary>
    public interface IClickableObject
    {
    }
}
