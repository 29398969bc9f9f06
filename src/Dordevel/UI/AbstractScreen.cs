using System;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// Base of every screen. It shows and hides through the ElementAnimator on its object when it
    /// has one, otherwise it only switches the object on and off.
    /// </summary>
    public abstract class AbstractScreen : MonoBehaviour, IScreen
    {
        private ElementAnimator _animator;

        /// <summary>
        /// Called once by the ScreenLocator before the screen is first shown
        /// </summary>
        public virtual void Init()
        {
            _animator = GetComponent<ElementAnimator>();
            if (_animator != null)
            {
                // The hide callback waits for the hide animation to finish.
                _animator.Init(true);
            }
        }

        public virtual void Show(object[] args = null)
        {
            if (_animator != null)
            {
                _animator.Show();
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        public virtual void Hide(Action onHideCallback)
        {
            // A screen that is not on view has nothing to animate, so the callback runs at once.
            if (_animator != null && gameObject.activeInHierarchy)
            {
                _animator.Hide(onHideCallback);
                return;
            }
            gameObject.SetActive(false);
            if (onHideCallback != null) onHideCallback();
        }

        public void InstantHide()
        {
            if (_animator != null)
            {
                _animator.InstantHide();
            }
            else
            {
                gameObject.SetActive(false);
            }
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
