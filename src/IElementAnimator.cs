/// <summary>
/// Show and hide animation of a UI element (ElementAnimator).
/// </summary>
public interface IElementAnimator
{
}
