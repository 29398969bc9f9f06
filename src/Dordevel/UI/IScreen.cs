using System;

namespace Dordevel.UI
{
    /// <summary>
    /// What ScreenController asks of a screen, popup or panel
    /// </summary>
    public interface IScreen
    {
        void Show(object[] args);

        void Hide(Action onComplete);

        /// <summary>
        /// Called on the previous screen when the one above it was closed by going back
        /// </summary>
        void Return();

        void OnBackPressed();

        bool IsPopup();

        bool IsPanel();
    }
}
