using UnityEngine;

namespace Dordevel.UI
{
    public class MainMenuScreen : AbstractScreen {
        public override void Show(object[] args) {
            base.Show (args);
            // Opens the SuperButton panel together with the menu. Panels are never pushed onto the
            // history.
            ScreenController.Show<SuperButton>();
        }

        public override void Hide(System.Action onComplete) {
            //Important: Hide your self after
            base.Hide(onComplete);
        }

        /// <summary>
        /// Calls when we're going back
        /// </summary>
        public override void Return() {
            base.Return();
            Show(null);
        }

        public override void OnBackPressed() {
            // The main menu overrides back handling, so the back key quits the app instead of
            // popping history.
            Application.Quit();
        }

        /// <summary>
        /// This method is showing SecondScreen
        /// </summary>
        public void GoToNext() {
            ScreenController.Show<SecondScreen>();
        }

        public void ShowPopup() {
            ScreenController.Show<PopupExample>();
        }
    }
}
