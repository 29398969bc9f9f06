/*
 * Slides, scales or fades a UI element in and out. Initialization runs once, from Init or lazily
 * from the first Show, Hide or instant call. When the object has a Canvas, it first moves the
 * content under a generated child, then records the shown position, scale and alpha and derives
 * off-screen positions for ShowType and HideType. Show and Hide stop running tweens and start
 * coroutines stepped by unscaled frame time, whose end callbacks call InstantShow or InstantHide
 * to settle exact values before OnShow or OnHide. The shared _active flag lets a finishing show
 * tween notice a hide that started since.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ElementAnimator : MonoBehaviour, IElementAnimator
{
    /// <summary>
    /// Invoked synchronously at the start of Show and Hide, before any tween runs; OnShow and
    /// OnHide come later, once the tween and its settling call are done.
    /// </summary>
    public Action OnStartShow;
    public Action OnStartHide;

    public Action OnShow
    {
        get;
        set;
    }

    public Action OnHide
    {
        get;
        set;
    }

    /// <summary>
    /// ShowType picks the tweened property and the side a show comes from, HideType does the same
    /// for hiding, and any two Move values count as the same property (see IsMoveType).
    /// </summary>
    public HideSideType ShowType = HideSideType.MoveTop;
    /// <summary>
    /// Durations in seconds of unscaled time, so tweens keep running when Time.timeScale is zero.
    /// </summary>
    public float ShowTime = 0.5f;
    public HideSideType HideType = HideSideType.MoveTop;

    public float HideTime = 0.5f;
    /// <summary>
    /// When set, each move-hide swaps _startPosition and _hidePosition at its end; with ShowType
    /// MoveLeft and HideType MoveRight, the element next comes back in from the right and the
    /// following hide leaves to the left.
    /// </summary>
    public bool ShowFromHide;
    /// <summary>
    /// Elastic adds a decaying sine overshoot after each show tween reaches its target, lasting up
    /// to ElasticTime seconds.
    /// </summary>
    public bool Elastic;
    public float ElasticTime = 0.5f;

    protected Coroutine _showCoroutine;
    protected Coroutine _hideCoroutine;

    /// <summary>
    /// Positions are in anchoredPosition space when the moving transform is a RectTransform and in
    /// world space otherwise; _startPosition is where a show begins and where InstantHide parks a
    /// move-shown element, _hidePosition is where a move-hide ends.
    /// </summary>
    protected Vector3 _showPosition;
    protected Vector3 _hidePosition;
    protected Vector3 _startPosition;
    protected Vector3 _showSize;
    /// <summary>
    /// CanvasGroup alpha read at initialization and used as the fully shown alpha.
    /// </summary>
    protected float _startAlpha;

    /// <summary>
    /// Set only in PositionByHideSide's Alpha case, so it exists only when ShowType or HideType is
    /// Alpha; every use of it sits under an Alpha case.
    /// </summary>
    protected CanvasGroup _canvasGroup;
    /// <summary>
    /// True from the start of a show to the start of a hide; show-end callbacks check it.
    /// </summary>
    protected bool _active;
    protected bool _initialized;
    /// <summary>
    /// The transform actually moved and scaled: a generated child holding the content when this
    /// object has a Canvas, otherwise this transform.
    /// </summary>
    private Transform _screenMovingTransfrom;
    private RectTransform _screenMovingRectTransfrom;

    /// <summary>
    /// When true, Hide's callback runs after the hide tween and InstantHide; when false, it runs
    /// before Hide returns, while the tween is still playing.
    /// </summary>
    private bool _showNextAfterAnimation = false;

    /// <summary>
    /// Call before the first Show or Hide when hide callbacks should wait for the tween; without it
    /// the flag stays false and initialization happens lazily.
    /// </summary>
    public void Init(bool showNextAfterAnim)
    {
        _showNextAfterAnimation = showNextAfterAnim;

        DetectIfScreenOnCanvas();
    }

    public virtual void Show()
    {
        if (gameObject == null)
        {
            return;
        }
        if (!_initialized) DetectIfScreenOnCanvas();

        gameObject.SetActive(true);
        _active = true;

        // Both tweens are stopped so a show that interrupts a hide continues from the values the
        // hide left, for example a half-faded alpha.
        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        if (OnStartShow != null) OnStartShow();

        // When show and hide drive different properties, a second tween returns the hide property
        // to its shown value alongside the show tween; for ShowType Scale and HideType Alpha,
        // alpha fades back to _startAlpha while scale grows to _showSize. It is kept in
        // _hideCoroutine so the next Show or Hide stops it.
        if (ShowType != HideType)
        {
            if (!IsMoveType(ShowType) || !IsMoveType(HideType))
            {
                switch (HideType)
                {
                    case HideSideType.Alpha:
                        _hideCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true));
                        break;
                    case HideSideType.Scale:
                        _hideCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true));
                        break;
                    case HideSideType.MoveTop:
                    case HideSideType.MoveBottom:
                    case HideSideType.MoveLeft:
                    case HideSideType.MoveRight:
                        _hideCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true));
                        break;
                }
            }
        }

        // Each show tween starts from the current value, which after a hide is where InstantHide
        // parked the element; the end callback then calls InstantShow to set exact shown values.
        switch (ShowType)
        {
            case HideSideType.Alpha:
                _showCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true, () =>
                {
                    // A hide started meanwhile owns the element; its tween is left running.
                    if (!_active) return;
                    InstantShow();
                    if (OnShow != null) OnShow();
                }));
                break;
            case HideSideType.Scale:
                _showCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true, () =>
                {
                    if (!_active) return;
                    InstantShow();
                    if (OnShow != null) OnShow();
                }));
                break;
            case HideSideType.MoveTop:
            case HideSideType.MoveBottom:
            case HideSideType.MoveLeft:
            case HideSideType.MoveRight:
                _showCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true, () =>
                {
                    if (!_active) return;
                    InstantShow();
                    if (OnShow != null) OnShow();
                }));
                break;
            // None shows at once and calls OnShow before Show returns.
            default:
                InstantShow();
                if (OnShow != null) OnShow();
                break;
        }

    }

    public virtual void Hide()
    {
        Hide(null);
    }

    /// <summary>
    /// With _showNextAfterAnimation set, the callback is tied to the tween's end, so it runs only
    /// if that tween completes rather than being stopped by a later Show or Hide.
    /// </summary>
    public virtual void Hide(Action onHideCallback)
    {
        // A missing object still gets its callback, so a caller that continues in the callback is
        // not left waiting.
        if (gameObject == null)
        {
            if (onHideCallback != null) onHideCallback();
            return;
        }
        if (!_initialized) DetectIfScreenOnCanvas();

        // Cleared before tweens are touched, so a show tween still running on another property
        // skips its end callback.
        _active = false;
        // A running show tween is only stopped when both tweens drive the same property. A
        // fade-out must not freeze a slide-in that is still running; that slide-in then ends
        // without showing the element again.
        if (ShowType == HideType || (IsMoveType(ShowType) && IsMoveType(HideType)))
        {
            if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        }
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        if (OnStartHide != null) OnStartHide();

        // Hide targets are alpha 0, scale zero or _hidePosition; each end callback runs
        // InstantHide, which also deactivates the object.
        switch (HideType)
        {
            case HideSideType.Alpha:
                _hideCoroutine = StartCoroutine(AlphaCoroutine(0, false, () =>
                {
                    InstantHide();
                    if (OnHide != null) OnHide();
                    if (_showNextAfterAnimation && onHideCallback != null) onHideCallback();
                }));
                break;
            case HideSideType.Scale:
                _hideCoroutine = StartCoroutine(ScaleCoroutine(Vector3.zero, false, () =>
                {
                    InstantHide();
                    if (OnHide != null) OnHide();
                    if (_showNextAfterAnimation && onHideCallback != null) onHideCallback();
                }));
                break;
            case HideSideType.MoveTop:
            case HideSideType.MoveBottom:
            case HideSideType.MoveLeft:
            case HideSideType.MoveRight:
                _hideCoroutine = StartCoroutine(MoveCoroutine(_hidePosition, false, () =>
                {
                    if (!ShowFromHide) _screenMovingTransfrom.position = _startPosition;
                    InstantHide();
                    if (OnHide != null) OnHide();
                    if (_showNextAfterAnimation && onHideCallback != null) onHideCallback();
                }));
                break;
            default:
                InstantHide();
                if (OnHide != null) OnHide();
                if (_showNextAfterAnimation && onHideCallback != null) onHideCallback();
                break;
        }
        if(!_showNextAfterAnimation && onHideCallback != null) onHideCallback();
    }

    /// <summary>
    /// Runs once, guarded by _initialized, and leaves the object active.
    /// </summary>
    private void DetectIfScreenOnCanvas()
    {
        if (_initialized) return;

        gameObject.SetActive(true);
        Canvas c = GetComponent<Canvas>();
        if (c != null)
        {
            //creating element-moving
            //move all direct children
            var allChildren = new System.Collections.Generic.List<Transform>();
            // Children are copied to a list first because reparenting them while enumerating
            // transform would change the collection being walked.
            foreach (Transform child in transform)
            {
                allChildren.Add(child);
            }

            // The new child stretches over the whole canvas with zero offsets and a centred pivot,
            // so moving its anchoredPosition shifts all content while the Canvas itself stays put.
            GameObject moveObj = new GameObject("MovingObject");
            RectTransform r = moveObj.AddComponent<RectTransform>();
            r.SetParent(transform);
            r.anchorMax = Vector2.one;
            r.anchorMin = Vector2.zero;
            r.offsetMin = Vector2.zero;
            r.offsetMax = Vector2.zero;
            r.sizeDelta = Vector2.zero;
            r.pivot = Vector2.one / 2f;
            r.anchoredPosition = Vector2.zero;
            r.localScale = Vector3.one;

            for (int i = 0; i < allChildren.Count; i++)
            {
                // worldPositionStays false keeps each child's local layout relative to the new
                // full-size parent.
                allChildren[i].SetParent(r, false);
            }

            // Forces a layout pass so the rect sizes read by InitAnimations reflect the new
            // hierarchy.
            Canvas.ForceUpdateCanvases();

            _screenMovingTransfrom = r;
        }
        else
        {
            _screenMovingTransfrom = transform;
        }
        InitAnimations();

        _initialized = true;
    }

    /// <summary>
    /// Must run while the moving transform is in its shown pose, since that pose becomes
    /// _showPosition and _showSize and the off-screen positions are derived from it.
    /// </summary>
    private void InitAnimations()
    {
        _screenMovingRectTransfrom = _screenMovingTransfrom.GetComponent<RectTransform>();

        // The canvas size comes from the RectTransform of the nearest parent CanvasScaler; without
        // one, PositionByHideSide falls back to camera pixel sizes.
        var canvasScaler = _screenMovingTransfrom.GetComponentInParent<CanvasScaler>();
        if (_screenMovingRectTransfrom != null)
        {
            _showPosition = _screenMovingRectTransfrom.anchoredPosition;
        }
        else
        {
            _showPosition = _screenMovingTransfrom.position;
        }
        _hidePosition = _showPosition;
        _startPosition = _showPosition;
        _showSize = _screenMovingTransfrom.localScale;

        RectTransform canvasRectTransform = null;
        if (canvasScaler != null)
        {
            canvasRectTransform = canvasScaler.GetComponent<RectTransform>();
        }
        // Hiding uses HideType's side and showing uses ShowType's side; a non-move type leaves
        // that position equal to _showPosition.
        _hidePosition = PositionByHideSide(canvasRectTransform, _screenMovingRectTransfrom, _hidePosition, HideType);
        _startPosition = PositionByHideSide(canvasRectTransform, _screenMovingRectTransfrom, _startPosition, ShowType);
    }

    /// <summary>
    /// Only one axis changes and the other keeps its shown value. Top and right add the canvas size
    /// to the element's own size, bottom and left use the negative own size; for example, a canvas
    /// of 1080x1920 and an element 400 high give y 2320 for MoveTop and -400 for MoveBottom.
    /// Without a canvas or RectTransform, the offset is 1.2 times the camera's pixel height or
    /// width.
    /// </summary>
    private Vector3 PositionByHideSide(RectTransform canvasRectTransform, RectTransform myTransform, Vector3 showPosition, HideSideType type)
    {
        Vector3 position = showPosition;
        switch (type)
        {
            case HideSideType.MoveTop:
                if (canvasRectTransform == null || myTransform == null)
                    position.y = Camera.main.pixelHeight * 1.2f;
                else
                    position.y = canvasRectTransform.sizeDelta.y + myTransform.rect.height;
                break;
            case HideSideType.MoveBottom:
                if (canvasRectTransform == null || myTransform == null)
                    position.y = -Camera.main.pixelHeight * 1.2f;
                else
                    position.y = -myTransform.rect.height;
                break;
            case HideSideType.MoveLeft:
                if (canvasRectTransform == null || myTransform == null)
                    position.x = -Camera.main.pixelWidth * 1.2f;
                else
                    position.x = -myTransform.rect.width;
                break;
            case HideSideType.MoveRight:
                if (canvasRectTransform == null || myTransform == null)
                    position.x = Camera.main.pixelWidth * 1.2f;
                else
                    position.x = canvasRectTransform.sizeDelta.x + myTransform.rect.width;
                break;
            // The Alpha case has a side effect instead of a position: it fetches or adds a
            // CanvasGroup and records its alpha as _startAlpha. It is called for both types, so
            // Alpha on either side sets it up.
            case HideSideType.Alpha:
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
                _startAlpha = _canvasGroup.alpha;
                break;
        }
        return position;
    }

    /// <summary>
    /// Any two move types animate the same property, position, so MoveTop with MoveLeft is treated
    /// like a matching pair: one tween and no separate restore.
    /// </summary>
    private bool IsMoveType(HideSideType type)
    {
        return (type == HideSideType.MoveBottom ||
                type == HideSideType.MoveLeft ||
                type == HideSideType.MoveRight ||
                type == HideSideType.MoveTop);
    }

    /// <summary>
    /// Snaps to the shown state: ShowType's property first, then HideType's when it differs, so an
    /// interrupted hide on another property is undone too.
    /// </summary>
    public void InstantShow()
    {
        if (gameObject == null)
        {
            return;
        }
        if (!_initialized) DetectIfScreenOnCanvas();

        _active = true;
        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        switch (ShowType)
        {
            case HideSideType.Alpha:
                _canvasGroup.alpha = _startAlpha;
                break;
            case HideSideType.Scale:
                _screenMovingTransfrom.localScale = _showSize;
                break;
            default:
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                }
                else
                {
                    _screenMovingTransfrom.position = _showPosition;
                }
                break;
        }

        if (ShowType != HideType)
        {
            if (!IsMoveType(ShowType) || !IsMoveType(HideType))
            {
                switch (HideType)
                {
                    case HideSideType.Alpha:
                        _canvasGroup.alpha = _startAlpha;
                        break;
                    case HideSideType.Scale:
                        _screenMovingTransfrom.localScale = _showSize;
                        break;
                    default:
                        if (_screenMovingRectTransfrom != null)
                        {
                            _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                        }
                        else
                        {
                            _screenMovingTransfrom.position = _showPosition;
                        }
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Parks the element ready for the next show: ShowType's property goes to its hidden value
    /// (alpha 0, scale zero or _startPosition), while a different HideType property returns to its
    /// shown value. For ShowType Alpha and HideType MoveLeft, the object ends invisible at
    /// _showPosition, so the next show fades in in place. The object is then deactivated.
    /// </summary>
    public void InstantHide()
    {
        //by some reason, gameobject is null
        if (gameObject == null)
        {
            return;
        }
        if (!_initialized) DetectIfScreenOnCanvas();

        _active = false;
        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        switch (ShowType)
        {
            case HideSideType.Alpha:
                _canvasGroup.alpha = 0;
                break;
            case HideSideType.Scale:
                _screenMovingTransfrom.localScale = Vector3.zero;
                break;
            default:
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = _startPosition;
                }
                else
                {
                    _screenMovingTransfrom.position = _startPosition;
                }
                break;
        }

        if (ShowType != HideType)
        {
            if (!IsMoveType(ShowType) || !IsMoveType(HideType))
            {
                switch (HideType)
                {
                    case HideSideType.Alpha:
                        _canvasGroup.alpha = _startAlpha;
                        break;
                    case HideSideType.Scale:
                        _screenMovingTransfrom.localScale = _showSize;
                        break;
                    default:
                        if (_screenMovingRectTransfrom != null)
                        {
                            _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                        }
                        else
                        {
                            _screenMovingTransfrom.position = _showPosition;
                        }
                        break;
                }
            }
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The two-argument form makes shows start where hides end. Call after initialization, because
    /// the lazy first initialization runs InitAnimations and overwrites these values.
    /// </summary>
    public void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition)
    {
        _showPosition = showPosition;
        _hidePosition = hidePosition;
        _startPosition = hidePosition;
    }

    public void SetShowHidePosition(Vector3 showPosition, Vector3 startPosition, Vector3 hidePosition)
    {
        _showPosition = showPosition;
        _hidePosition = hidePosition;
        _startPosition = startPosition;
    }

    /// <summary>
    /// Moves at a constant speed over ShowTime, or HideTime when hiding.
    /// The loop stops when the remaining distance reaches zero, and the last step snaps to the
    /// target.
    /// </summary>
    IEnumerator MoveCoroutine(Vector3 position, bool show, Action onEnd = null)
    {

        float distance;
        Vector3 speed;
        if (_screenMovingRectTransfrom != null)
        {
            distance = (position - (Vector3)_screenMovingRectTransfrom.anchoredPosition).magnitude;
            // The speed is measured from the current position, so a tween that was interrupted
            // part-way finishes in a full ShowTime or HideTime at a lower speed.
            speed = (position - (Vector3)_screenMovingRectTransfrom.anchoredPosition) / (show ? ShowTime : HideTime);
        }
        else
        {
            distance = (position - _screenMovingTransfrom.position).magnitude;
            speed = (position - _screenMovingTransfrom.position) / (show ? ShowTime : HideTime);
        }
        // distance counts down the remaining length. For example, a 2320-unit move over 0.5 s runs
        // at 4640 units per second, about 77 units per frame at 60 frames per second, so roughly
        // 30 frames. When the element is already at the target the loop is skipped, and for a
        // hide, onEnd then runs during the StartCoroutine call itself.
        while (distance > 0)
        {
            Vector3 delta = speed * Time.unscaledDeltaTime;
            distance -= delta.magnitude;
            if (distance > 0)
            {
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition += (Vector2)delta;
                }
                else
                {
                    _screenMovingTransfrom.position += delta;
                }
            }
            else
            {
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = position;
                }
                else
                {
                    _screenMovingTransfrom.position = position;
                }
            }
            yield return null;
        }
        // Applies only to shows. The offset follows a sine with a one-second period along the
        // travel direction, and its amplitude starts at speed/(2π) and falls linearly to zero at
        // ElasticTime. At 4640 units per second it starts near 738 units; with ElasticTime 0.5
        // only half a cycle runs, an overshoot past the target and back. The loop ends once the
        // amplitude is at most 1 unit.
        if (Elastic && show)
        {
            float time = 0;
            Vector3 amplitude = speed / (Mathf.PI * 2);

            while (amplitude.magnitude > 1f)
            {
                time += Time.unscaledDeltaTime;
                if (time < ElasticTime)
                {
                    amplitude = speed / (Mathf.PI * 2) * (1 - time / ElasticTime);
                }
                else
                {
                    amplitude = Vector3.zero;
                }

                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = position + amplitude * Mathf.Sin(time * 2 * Mathf.PI);
                }
                else
                {
                    _screenMovingTransfrom.position = position + amplitude * Mathf.Sin(time * 2 * Mathf.PI);
                }
                yield return null;
            }
        }

        // The swap happens before onEnd because the end callback's InstantHide parks the element
        // at _startPosition, which must already be the side just left.
        if (!show && ShowFromHide)
        {
            Vector3 hold = _startPosition;
            _startPosition = _hidePosition;
            _hidePosition = hold;
        }
        if (onEnd != null) onEnd();
    }

    IEnumerator AlphaCoroutine(float alpha, bool show, Action onEnd = null)
    {
        // Same countdown as MoveCoroutine, applied to the CanvasGroup alpha; hides target 0 and
        // shows target _startAlpha.
        float distance = Mathf.Abs(alpha - _canvasGroup.alpha);
        float speed = (alpha - _canvasGroup.alpha) / (show ? ShowTime : HideTime);
        while (distance > 0)
        {
            float delta = speed * Time.unscaledDeltaTime;
            distance -= Mathf.Abs(delta);
            if (distance > 0)
            {
                _canvasGroup.alpha += delta;
            }
            else
            {
                _canvasGroup.alpha = alpha;
            }
            yield return null;
        }
        // The alpha overshoot stops once the amplitude is at most 0.001 and then snaps to the
        // target; a fade from 0 to 1 over 0.5 s has speed 2 and a starting amplitude of about
        // 0.32.
        if (Elastic && show)
        {
            float time = 0;
            float amplitude = speed / (Mathf.PI * 2);
            while (amplitude > 0.001f)
            {
                time += Time.unscaledDeltaTime;
                if (time < ElasticTime)
                {
                    amplitude = speed / (Mathf.PI * 2) * (1 - time / ElasticTime);
                }
                else
                {
                    amplitude = 0;
                }
                _canvasGroup.alpha = alpha + amplitude * Mathf.Sin(time * 2 * Mathf.PI);
                yield return null;
            }
            _canvasGroup.alpha = alpha;
        }
        if (onEnd != null) onEnd();
    }

    IEnumerator ScaleCoroutine(Vector3 scale, bool show, Action onEnd = null)
    {
        // Same pattern for localScale: hides target Vector3.zero and shows target _showSize, and
        // the elastic phase stops once the amplitude length is at most 0.01.
        float distance = (scale - _screenMovingTransfrom.localScale).magnitude;
        Vector3 speed = (scale - _screenMovingTransfrom.localScale) / (show ? ShowTime : HideTime);
        while (distance > 0)
        {
            Vector3 delta = speed * Time.unscaledDeltaTime;
            distance -= delta.magnitude;
            if (distance > 0)
            {
                _screenMovingTransfrom.localScale += delta;
            }
            else
            {
                _screenMovingTransfrom.localScale = scale;
            }
            yield return null;
        }
        if (Elastic && show)
        {
            float time = 0;
            Vector3 amplitude = speed / (Mathf.PI * 2);

            while (amplitude.magnitude > 0.01f)
            {
                time += Time.unscaledDeltaTime;
                if (time < ElasticTime)
                {
                    amplitude = speed / (Mathf.PI * 2) * (1 - time / ElasticTime);
                }
                else
                {
                    amplitude = Vector3.zero;
                }
                _screenMovingTransfrom.localScale = scale + amplitude * Mathf.Sin(time * 2 * Mathf.PI);
                yield return null;
            }
        }
        if (onEnd != null) onEnd();
    }

    /// <summary>
    /// Unity stores serialized enum fields by their number, so changing these values changes what
    /// existing inspector settings mean. None snaps without tweening.
    /// </summary>
    public enum HideSideType
    {
        None = 0,
        MoveTop = 1,
        MoveBottom = 2,
        MoveLeft = 3,
        MoveRight = 4,
        Scale = 5,
        Alpha = 6
    }
}
