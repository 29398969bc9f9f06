using System;

/// <summary>
/// Show and hide animation of a UI element (ElementAnimator).
/// </summary>
public interface IElementAnimator
{
    Action OnShow { get; set; }
    Action OnHide { get; set; }

    void Show();
    void Hide();
    void Hide(Action onHideCallback);
    void InstantShow();
    void InstantHide();
}
