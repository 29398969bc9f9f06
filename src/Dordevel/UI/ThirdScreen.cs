using UnityEngine;

namespace Dordevel.UI
{
    public class ThirdScreen : AbstractScreen {

        /// <summary>
        /// This is a specific show method for this type of screen.
        /// You can define more fields to the call this method for
        /// getting any information from other screens, which can be helpful.
        /// Also, I recommend using object[] args, when you're showing just only one screen.
        /// It's the easiest way to transfer information between screens
        /// </summary>
        public override void Show(object[] args) {
            base.Show(args);
        }

        public override void Hide(System.Action onComplete) {
            base.Hide(onComplete);
        }

        public override void Return() {
            base.Return();
            // Shows itself again with no arguments after going back.
            Show(null);
        }

        /// <summary>
        /// This method is showing ForthScreen
        /// </summary>
        public void GoToNext() {
            // Passes a string as args[0], which ForthScreen logs.
            ScreenController.Show<ForthScreen>(new object[]{"This is argument!"});
        }

        public void GoBack() {
            OnBackPressed();
        }
    }
}
