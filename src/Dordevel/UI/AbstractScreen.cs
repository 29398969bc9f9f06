namespace Dordevel.UI
{
    /// <summary>
    /// Base of every screen: it shows and hides as an AnimatorHolder, and the ScreenLocator calls
    /// Init once before the screen is first shown.
    /// </summary>
    public abstract class AbstractScreen : AnimatorHolder, IScreen
    {
        public virtual void Show(object[] args = null)
        {
            base.Show();
        }

        /// <summary>
        /// Going back to this screen shows it again
        /// </summary>
        public virtual void Return()
        {
            Show(null);
        }

        public virtual void OnBackPressed()
        {
            ScreenController.GoBack();
        }

        public virtual bool IsPopup()
        {
            return false;
        }

        public virtual bool IsPanel()
        {
            return false;
        }
    }
}
