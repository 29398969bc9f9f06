/*
 * Drives one pooled health bar that follows a target on screen and shows its name, health and any
 * extra info, and animates hits and heals. Init must run once first, because it caches the
 * transforms and the CanvasGroup that the fades use. Show binds the bar to a target and subscribes
 * to that target's init, hit, heal and die events. Hide fades the bar out, while InstantHide turns
 * it off at once and unsubscribes. Update repositions the bar every frame while it has a target.
 */
namespace Game.UI
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class HealthBar : MonoBehaviour
    {
        [SerializeField]
        private Image barBack;
        [SerializeField]
        private Image bar;
        [SerializeField]
        private Default.Utils.NameTextField nameText;
        [SerializeField]
        private RectTransform hideIcon;
        [SerializeField]
        private Text healthCount;
        [SerializeField]
        private Default.Utils.SlicedProgressBar progressBar;
        [SerializeField]
        private HealthBarInfo info;

        [Header("Change health visualisation:")]
        [SerializeField]
        private Text damageText;
        [SerializeField] 
        private Vector2 damageTextMovePosition;
        [SerializeField]
        private Vector2 healthBarShakeDelta;

        private Vector2 damageTextInitialPosition;

        /// <summary>
        /// Sums the health changes shown by the current floating-text animation, so rapid hits read
        /// as one running total.
        /// </summary>
        private float healthDeltaPerDamageTextAnimation;

        private Sequence damageTextMoveTween;
        private Tween healthBarShakeTween;

        private RectTransform _myTransform;
        private DestroyableObject _target;
        private Unit.UnitController targetTank;
        private Image _skull;

        private RectTransform _canvasTransform;
        private CanvasGroup myCanvasGroup;

        private Tween showTween;

        /// <summary>
        /// Fade durations are multiplied by the alpha still to change. A full fade therefore takes
        /// SHOW_SPEED seconds, and a bar at half alpha takes half that.
        /// </summary>
        private const float SHOW_SPEED = 1;

        public bool Active { get; private set; }

        public void Init()
        {
            _myTransform = GetComponent<RectTransform>();
            _myTransform.localScale = Vector3.one;

            // GetScreenPosition divides by this canvas's scale.
            _canvasTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            myCanvasGroup = GetComponent<CanvasGroup>();
            if (myCanvasGroup == null)
            {
                myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
                // A CanvasGroup added here ignores raycasts, so the bar does not catch clicks.
                myCanvasGroup.blocksRaycasts = false;
                myCanvasGroup.interactable = false;
            }
            this.info.Hide();
            hideIcon.gameObject.SetActive(false);

            if (damageText)
            {
                damageTextInitialPosition = this.damageText.rectTransform.anchoredPosition;
                // The damage text starts at scale zero and appears only when an animation scales
                // it up.
                damageText.rectTransform.localScale = Vector3.zero;
            }
        }

        public void Show(DestroyableObject target, Image skull, Color barColor)
        {
            if (showTween != null)
            {
                showTween.Kill(false);
            }
            // Clears the previous state first, which also hands back any skull from the last
            // target and drops its listeners.
            InstantHide();

            _target = target;
            // Listeners are added on every Show; InstantHide removes them.
            _target.OnInit.AddListener(OnTargetInit);
            _target.OnHit.AddListener(OnTargetHit);
            _target.OnHeal.AddListener(OnTargetHeal);
            _target.OnDie.AddListener(OnTargetDie);

            Active = true;

            bar.color = barColor;
            nameText.TextComponent.color = barColor;
            // Names longer than 11 characters are cut to their first 11.
            nameText.text = _target.Name.Length > 11 ? _target.Name.Substring(0, 11) : _target.Name;
            _skull = skull;
            if (_skull != null)
            {
                // The skull is moved under the background's parent so that it moves with the bar.
                // Hide and InstantHide move it back and deactivate it.
                _skull.transform.parent = barBack.transform.parent;
                _skull.transform.localScale = Vector3.one;
                _skull.gameObject.SetActive(true);
            }
            targetTank = target as Unit.UnitController;

            gameObject.SetActive(true);

            // Fades in from the current alpha. For example, at alpha 0.4 the fade takes 0.6 s.
            showTween = myCanvasGroup.DOFade(1, (1 - myCanvasGroup.alpha) * SHOW_SPEED);

            UpdatePosition();
            UpdateHealth();
        }

        public void Hide()
        {
            if (showTween != null)
            {
                showTween.Kill(false);
            }

            // Unlike InstantHide, Hide leaves _target and its listeners in place, so Update keeps
            // positioning the bar during the fade. The next Show removes them through InstantHide.
            if (_skull != null)
            {
                _skull.transform.parent = this.transform.parent;
                _skull.gameObject.SetActive(false);
                _skull = null;
            }

            Active = false;

            showTween = myCanvasGroup.DOFade(0, myCanvasGroup.alpha * SHOW_SPEED);
            // The object is deactivated only when the fade completes. Killing this tween without
            // completing it, as Show and InstantHide do, skips that callback.
            showTween.onComplete = () => gameObject.SetActive(false);
        }

        public void InstantHide()
        {
            if (showTween != null)
            {
                showTween.Kill(false);
            }
            gameObject.SetActive(false);
            if (_skull != null)
            {
                _skull.transform.parent = this.transform.parent;
                _skull.gameObject.SetActive(false);
                _skull = null;
            }
            if (_target != null)
            {
                _target.OnInit.RemoveListener(OnTargetInit);
                _target.OnHit.RemoveListener(OnTargetHit);
                _target.OnHeal.RemoveListener(OnTargetHeal);
                _target.OnDie.RemoveListener(OnTargetDie);
            }
            Active = false;
        }

        void Update()
        {
            if (_target != null)
            {
                UpdatePosition();
            }
        }

        private void OnTargetInit(DestroyableObject target)
        {
            // Restores full size after OnTargetDie shrank the bar to zero.
            _myTransform.DOScale(1, 0.25f);
            UpdateHealth();
        }

        private void OnTargetHit(DestroyableObject victim, DestroyableObject damager, float damage)
        {
            AnimateHealthChange(-damage);
            UpdateHealth();
        }

        private void OnTargetHeal(DestroyableObject victim, DestroyableObject healer, float heal)
        {
            AnimateHealthChange(heal);
            UpdateHealth();
        }

        private void UpdateHealth()
        {
            healthCount.text = Mathf.RoundToInt( _target.Health).ToString();
            progressBar.fillAmount = _target.HealthAmount;
        }

        private void OnTargetDie(DestroyableObject victim, DestroyableObject killer)
        {
            // Shrinks the bar away. OnTargetInit scales it back when the target is initialised
            // again.
            _myTransform.DOScale(0, 0.5f);
        }

        private void AnimateHealthChange(float healthDelta)
        {
            // A new shake starts only after the previous one ends, so repeated hits do not stack
            // punch offsets.
            if (healthBarShakeTween == null || !healthBarShakeTween.active)
            {
                healthBarShakeTween = barBack.rectTransform.DOPunchAnchorPos(healthBarShakeDelta, 0.25f, 10);
                healthBarShakeTween.Play();
            }

            if (damageText)
            {
                if (damageTextMoveTween == null || !damageTextMoveTween.active)
                {
                    // A new animation resets the running total, and changes during an active
                    // animation add to it.
                    healthDeltaPerDamageTextAnimation = 0f;
                    damageTextMoveTween = DOTween.Sequence();
                    // The zero-length move snaps the text back to its start. The text then pops in
                    // while drifting to damageTextMovePosition, and shrinks away.
                    damageTextMoveTween.Append(this.damageText.rectTransform.DOAnchorPos(damageTextInitialPosition, 0f));
                    damageTextMoveTween.Append(this.damageText.rectTransform.DOScale(1, 0.1f));
                    damageTextMoveTween.Join(this.damageText.rectTransform.DOAnchorPos(damageTextMovePosition, 0.5f));
                    damageTextMoveTween.Append(this.damageText.rectTransform.DOScale(0, 0.1f));
                    damageTextMoveTween.Play();
                }

                healthDeltaPerDamageTextAnimation += healthDelta;

                var isFriendly = (_target.Team == GameInfo.PlayerUnit.UnitController.Team);
                var isRecover = healthDeltaPerDamageTextAnimation > 0;
                
                // GetColor receives true when a friendly gains health or an enemy loses it. For
                // example, for an enemy hit, isFriendly is false and isRecover is false, so true
                // is passed.
                damageText.color = Data.TeamColors.GetColor(isFriendly == isRecover);

                // The format adds a plus sign to positive totals and shows zero as "0". For
                // example, a total of -12.6 rounds to -13 and reads "-13".
                damageText.text = Mathf.RoundToInt(healthDeltaPerDamageTextAnimation).ToString("+#;-#;0");
            }
        }

        private void UpdatePosition()
        {
            _myTransform.anchoredPosition = GetScreenPosition(_target.Center);

            if (_target.AdditionInfo != null)
            {
                this.info.Show(_target.AdditionInfo.Key, _target.AdditionInfo.Value);
            }
            else
            {
                this.info.Hide();
            }
        }

        public Vector2 GetScreenPosition(Vector3 position)
        {
            var screenPosition = Camera.main.WorldToScreenPoint(position);
            // Points behind the camera get a negative z, and (-100, -100) places the bar off
            // screen.
            if(screenPosition.z < 0)
            {
                return -100 * Vector2.one;
            }
            // Screen pixels are divided by the canvas scale to get the units that anchoredPosition
            // uses.
            var x = screenPosition.x / _canvasTransform.localScale.x;
            var y = screenPosition.y / _canvasTransform.localScale.y;
            return new Vector2(x, y);
        }
    }
}
