/*
 * Asks the controller for ThirdScreen in scene ExampleScene2, so a scene load comes first when
 * another scene is active.
 */
using System;
using UnityEngine;

namespace Dordevel.UI
{
    public class SecondScreen : AbstractScreen {
        public override void Show(object[] args) {
            base.Show(args);
        }

        public override void Hide(System.Action onComplete) {
            base.Hide(onComplete);
        }

        public override void Return() {
            base.Return();
            // Shows itself again after the base call, because going back passes Return as the hide
            // callback of the screen above.
            Show(null);
        }
            
        /// <summary>
        /// This method is showing ThirdScreen
        /// </summary>
        public void GoToNext() {
            ScreenController.Show<ThirdScreen>(null, "ExampleScene2");
        }

        /// <summary>
        /// This method goes back
        /// </summary>
        public void GoBack() {
            OnBackPressed();
        }
    }
}
