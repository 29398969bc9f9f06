using UnityEngine;

/// <summary>
/// A pooled effect: shown at a point or on a target (optionally following it), it hides itself
/// after its duration so the pool can use it again.
/// </summary>
public class Explosion : MonoBehaviour
{
    [SerializeField] private float duration = 1f;

    private Transform target;
    private float timeLeft;

    public void Show(Vector3 position)
    {
        target = null;
        transform.position = position;
        Play();
    }

    public void Show(Transform target, bool follow)
    {
        this.target = follow ? target : null;
        transform.position = target.position;
        Play();
    }

    public void Hide()
    {
        target = null;
        gameObject.SetActive(false);
    }

    private void Play()
    {
        timeLeft = duration;
        // Re-enabling restarts the effect when it was still playing.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (target)
            transform.position = target.position;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
            Hide();
    }
}
