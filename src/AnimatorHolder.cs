using System;
using UnityEngine;

/// <summary>
/// Base of the bars, windows and screens: they show and hide through the ElementAnimator on their
/// object when it has one, otherwise they are only switched on and off.
/// </summary>
public class AnimatorHolder : MonoBehaviour
{
    private ElementAnimator animator;

    public virtual void Init()
    {
        animator = GetComponent<ElementAnimator>();
        if (animator != null)
        {
            // The hide callback waits for the hide animation to finish.
            animator.Init(true);
        }
    }

    public virtual void Show()
    {
        if (animator != null)
        {
            animator.Show();
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public virtual void InstantShow()
    {
        gameObject.SetActive(true);
        if (animator != null)
        {
            animator.InstantShow();
        }
    }

    public virtual void Hide()
    {
        Hide(null);
    }

    public virtual void Hide(Action onHideCallback)
    {
        // An object that is not on view has nothing to animate, so the callback runs at once.
        if (animator != null && gameObject.activeInHierarchy)
        {
            animator.Hide(onHideCallback);
            return;
        }
        gameObject.SetActive(false);
        if (onHideCallback != null) onHideCallback();
    }

    public virtual void InstantHide()
    {
        if (animator != null)
        {
            animator.InstantHide();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
