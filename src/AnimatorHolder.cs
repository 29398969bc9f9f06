using UnityEngine;

/// <summary>
/// Base of the bars and windows: they show and hide through the ElementAnimator on their object
/// when it has one, otherwise they are only switched on and off.
/// </summary>
public class AnimatorHolder : MonoBehaviour
{
    private ElementAnimator animator;

    public virtual void Init()
    {
        animator = GetComponent<ElementAnimator>();
        if (animator != null)
        {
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
        if (animator != null && gameObject.activeInHierarchy)
        {
            animator.Hide();
        }
        else
        {
            gameObject.SetActive(false);
        }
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
