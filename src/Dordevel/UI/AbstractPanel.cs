namespace Dordevel.UI
{
    /// <summary>
    /// A panel is shown beside the screens and never enters the history
    /// </summary>
    public abstract class AbstractPanel : AbstractScreen
    {
        public override bool IsPanel()
        {
            return true;
        }
    }
}
