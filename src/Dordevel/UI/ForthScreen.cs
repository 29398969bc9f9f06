using UnityEngine;

namespace Dordevel.UI
{
    public class ForthScreen : AbstractScreen {

        /// <summary>
        /// This is a specific show method for this type of screen.
        /// You can define more fields to the call this method for
        /// getting any information from other screens, which can be helpful.
        /// Also, I recommend using object[] args, when you're showing just only one screen.
        /// It's the easiest way to transfer information between screens
        /// </summary>
        public override void Show(object[] args) {
            base.Show(args);
            // args is null when the screen is reached through Return, and in that case args[0] is
            // not read.
            if (args != null)
            {
                // The cast throws if args[0] is not a string.
                Debug.Log("ForthScreen says: " + (string) args[0]);
            }
            else
            {
                Debug.Log("ForthScreen says nothing!");
            }
        }

        public override void Return() {
            // After a back navigation, the screen shows itself again with no arguments.
            base.Return();
            Show(null);
        }

        /// <summary>
        /// This method is showing MainMenuScreen
        /// </summary>
        public void GoToNext() {
            // Loads ExampleScene first, unless it is already the active scene, and then opens
            // MainMenuScreen there.
            ScreenController.Show<MainMenuScreen>(null, "ExampleScene");
        }

        /// <summary>
        /// This method goes back
        /// </summary>
        public void GoBack() {
            OnBackPressed();
        }
    }
}
