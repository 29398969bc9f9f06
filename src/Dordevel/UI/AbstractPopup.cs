namespace Dordevel.UI
{
    /// <summary>
    /// A popup opens over the current screen, which stays visible underneath
    /// </summary>
    public abstract class AbstractPopup : AbstractScreen
    {
        public override bool IsPopup()
        {
            return true;
        }
    }
}
