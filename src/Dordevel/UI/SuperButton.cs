namespace Dordevel.UI
{
    /// <summary>
    /// A panel is shown beside the current screen and does not change the current screen or the
    /// history.
    /// </summary>
    public class SuperButton : AbstractPanel {
        /// <summary>
        /// This is a specific show method for this type of screen.
        /// You can define more fields to the call this method for
        /// getting any information from other screens, which can be helpful.
        /// Also, I recommend using object[] args, when you're showing just only one screen.
        /// It's the easiest way to transfer information between screens
        /// </summary>

        public override void Show(object[] args) {
            // This override only forwards to the base class.
            base.Show(args);
        }
    }
}
