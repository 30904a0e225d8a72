/*
 * Reveals a selectable icon button, either through a flip animation or by setting its sprite and
 * tint directly after an optional delay. Show picks the path: the flip path runs when
 * playAnimation is on and a FlipAnimation is assigned, and the direct path runs otherwise. In both
 * paths the name container is shown unless hideLoca is set, and the caller's callback runs last.
 * Hover events are received but ignored.
 */
using System.Threading.Tasks;
using MyBox;
using TerraScape.Animations;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class SelectionButton : Hoverable<Button>
    {
        [SerializeField]
        protected Image icon;
        [SerializeField]
        protected Button button;
        [SerializeField]
        protected TMPLocalization locaText;

        [SerializeField]
        [FormerlySerializedAs("deckNameContainer")]
        protected RectTransform nameContainer;
        [SerializeField]
        protected Image tintImage;
        [SerializeField]
        protected TooltipTrigger tooltipTrigger;
        [SerializeField]
        protected bool hideLocaIfIconIsGiven;
        [SerializeField]
        protected bool hideVfxOnHover = true;

        // Animations
        [SerializeField]
        protected FlipAnimation flipAnimation;
        [SerializeField]
        protected bool playAnimation;
        [SerializeField]
        [ConditionalField(nameof(playAnimation), true)]
        protected bool appearWithDelay = true;
        [SerializeField]
        [ConditionalField(nameof(playAnimation), true)]
        protected UnityEvent onAppear;


        [SerializeField]
        protected bool showCardInfo = true;
        [SerializeField]
        protected bool showTooltip;
        [SerializeField]
        [ConditionalField(nameof(showCardInfo))]
        protected float cardInfoOffsetX;
        [SerializeField]
        [ConditionalField(nameof(showCardInfo))]
        protected float cardInfoOffsetY;


        protected void Show(Sprite sprite, Color color, bool hideLoca, float animationDelay, System.Action callback)
        {
            // Example: with playAnimation true but no flipAnimation assigned, control falls
            // through to the direct path below, so onAppear still fires.
            if (playAnimation && flipAnimation != null)
            {
                // use this one if we have a tint image set
                if (tintImage != null)
                {
                    PlayFlipAnimation(sprite, tintImage, color, animationDelay, () =>
                    {
                        if (!hideLoca)
                            nameContainer?.gameObject.SetActive(true);

                        callback?.Invoke();
                    });
                }
                else
                {
                    PlayFlipAnimation(sprite, animationDelay, () =>
                    {
                        if (!hideLoca)
                            nameContainer?.gameObject.SetActive(true);

                        callback?.Invoke();
                    });
                }
            }
            else
            {
                // The direct path defers every visual change, including activating the object,
                // into this callback, so nothing changes until the delay ends.
                System.Action _callback = () =>
                {
                    onAppear?.Invoke();
                    if (!hideLoca)
                        nameContainer?.gameObject.SetActive(true);

                    icon.sprite = sprite;

                    if (tintImage != null)
                    {
                        tintImage.color = color;
                    }

                    this.gameObject.SetActive(true);
                    callback?.Invoke();
                };

                // AppearDelayed is not awaited here, so when a delay is used Show returns before
                // the callback runs.
                if (appearWithDelay)
                    AppearDelayed(animationDelay, _callback);
                else
                    _callback?.Invoke();
            }
        }

        /// <summary>
        /// Does the same reveal as the direct path of Show, but leaves the sprite and tint
        /// untouched and always shows the name container.
        /// </summary>
        protected void ShowWithAppearDelay(float animationDelay, System.Action callback)
        {
            System.Action _callback = () =>
            {
                onAppear?.Invoke();
                nameContainer?.gameObject.SetActive(true);
                this.gameObject.SetActive(true);
                callback?.Invoke();
            };

            if (appearWithDelay)
                AppearDelayed(animationDelay, _callback);
            else
                _callback?.Invoke();
        }

        protected async Task AppearDelayed(float delay = 0f, System.Action callback = null)
        {
            // The callback runs only after the awaited delay task completes, and even a zero delay
            // passes through this await.
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(delay));
            callback?.Invoke();
        }

        /// <summary>
        /// The object is activated before the animation starts. With no FlipAnimation nothing
        /// happens and the callback is never invoked.
        /// </summary>
        public void PlayFlipAnimation(Sprite sprite, float additionalDelay = 0f, System.Action callback = null)
        {
            if (flipAnimation != null)
            {
                gameObject.SetActive(true);
                flipAnimation.SetImageWithFlipAnimation(icon, sprite, additionalDelay, callback);
            }
        }

        /// <summary>
        /// Unlike the overload above, this one also passes the tint image and color to the
        /// animation.
        /// </summary>
        public void PlayFlipAnimation(Sprite sprite, Image tintImage, Color tintColor, float additionalDelay = 0f, System.Action callback = null)
        {
            if (flipAnimation != null)
            {
                gameObject.SetActive(true);
                flipAnimation.SetImageAndBackgroundColorWithFlipAnimation(icon, sprite, tintImage, tintColor, additionalDelay, callback);
            }
        }

        /// <summary>
        /// Raises the Button's click listeners from code, but only while the button is
        /// interactable, so a disabled button stays inert.
        /// </summary>
        public void SelectDeckWithAnimations()
        {
            if (button.interactable)
            {
                button.onClick?.Invoke();
            }
        }

        public void SetToNotInteractable()
        {
            button.interactable = false;
        }

        /// <summary>
        /// The empty override means hover from the pointer or from gamepad emulation changes
        /// nothing on this button.
        /// </summary>
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
        }
    }
}
