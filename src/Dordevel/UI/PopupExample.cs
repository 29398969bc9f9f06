/*
 * A popup whose Close sends the controller back one step and whose GoNext opens SecondScreen; Show
 * and Hide only call the base.
 */
using System;


namespace Dordevel.UI
{
    public class PopupExample : AbstractPopup
    {
        public override void Show(object[] args)
        {
            base.Show(args);
        }

        public override void Hide(Action onComplete)
        {
            base.Hide(onComplete);
        }

        public void Close()
        {
            ScreenController.GoBack();
        }

        public void GoNext()
        {
            ScreenController.Show<SecondScreen>();
        }
    }
}
