/*
 * Base card button that holds a card's count or infinite state, its preview, name and count label,
 * the recycle tooltip, the highlights and the selected look. Subclasses fill it through SetData
 * and override SelectCard, Recyle, TryActivateRecycleButton and ShowInfo. Start wires ShowInfo to
 * the CardInfoHoverable's hover callback, and OnDestroy unwires it. Every count change ends in
 * SetCount, which clamps the count to zero, shows or hides the count label and reports whether the
 * card is used up. While infinite, the count stays at one and every count change does nothing
 * except return true.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using TerraScape.Configs;
using TerraScape.Loca;
using MyBox;
using System;

namespace TerraScape.UI
{
    public class CardButton : Hoverable<Button>
    {
        [SerializeField] 
        private Button button;

        [SerializeField] 
        protected CardInfoHoverable cardInfoHoverable;

        [SerializeField]
        [FormerlySerializedAs("buildingPreview")]
        protected Image cardPreview;
        
        [SerializeField]
        [FormerlySerializedAs("buildingName")]
        protected TMPLocalization cardName;
        
        [SerializeField]
        [FormerlySerializedAs("buildingCount")]
        protected TextMeshProUGUI cardCount;
        [SerializeField]
        private RectTransform cardCountRect;
        
        /// <summary>
        /// When false, the count label is hidden exactly when the count is one; other counts,
        /// including zero, still show it.
        /// </summary>
        [SerializeField]
        private bool showCardCountIfOnlyOne = true;
        
        [SerializeField]
        protected TooltipTrigger tooltipTrigger;
        
        [SerializeField] 
        private GameObject newUnlockHighlight;
        
        [SerializeField]
        private GameObject newDrawHighlight;
        
        /// <summary>
        /// Starts the card with the new-draw highlight on; SetInfinite later clears it for infinite
        /// cards.
        /// </summary>
        [SerializeField]
        private bool highlightNewDrawOnStart = true;

        [SerializeField] private Color normalColor;
        [SerializeField] private Color selectedColor;
        /// <summary>
        /// When false, SetSelected leaves the Button's colour block untouched.
        /// </summary>
        [SerializeField] private bool overrideButtonColors = true;

        [SerializeField]
        protected GameObject recycleButtonObject;
        /// <summary>
        /// Forms the recycle tooltip together with a highlight tag that SetData fills with the
        /// recycle text.
        /// </summary>
        [SerializeField]
        protected string recycleLocaId = "ui_recycle_card";
        [SerializeField]
        protected TextMeshProUGUI cardRecyclePoints;
        [SerializeField]
        protected TooltipTrigger recyclingTooltipTrigger;
        [SerializeField]
        private ParticleSystem recycleParticleVfx;

        [SerializeField]
        private DG.Tweening.DOTweenAnimation fadeAnimation;
        
        [SerializeField]
        protected UnityEvent onIncreaseCardCount;
        
        [SerializeField]
        protected UnityEvent onDecreaseCardCount;
        
        [SerializeField]
        protected bool showTooltip;
        
        [SerializeField]
        protected bool showCardInfo = true;
        [SerializeField, ConditionalField("showCardInfo")]
        protected float cardInfoOffsetX;
        [SerializeField, ConditionalField("showCardInfo")]
        protected float cardInfoOffsetY;
        
        [SerializeField] 
        protected bool showTooltipWhileSelected;

        /// <summary>
        /// While true, SetCount, ReduceCount and AddCount leave count untouched and return true.
        /// </summary>
        protected bool isInifnte;
        /// <summary>
        /// Kept at zero or above by SetCount, and forced to one by SetInfinite.
        /// </summary>
        protected int count;

        public bool isCardInfoHoverableHovered => cardInfoHoverable.isHovered;
        public bool isSelected { get; private set; }
        public bool isNewUnlockHighlighted { get; private set; }
        
        public bool isNewDrawHighlighted { get; private set; }
        /// <summary>
        /// Read by subclasses so that panels open only while the CardInfoHoverable area itself has
        /// the pointer.
        /// </summary>
        protected bool cardInfoPointerHover => cardInfoHoverable.PointerHover;
       
        // Start is called before the first frame update
        void Start()
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }
            if (cardInfoHoverable != null)
            {
                // Removing the handler first keeps exactly one subscription if ShowInfo was
                // already attached.
                cardInfoHoverable.onHoverChanges -= ShowInfo;
                cardInfoHoverable.onHoverChanges += ShowInfo;
            }

            if (highlightNewDrawOnStart)
            {
                HighlightNewDraw();
            }
        }

        private void OnDestroy()
        {
            if (cardInfoHoverable != null)
            {
                cardInfoHoverable.onHoverChanges -= ShowInfo;
            }
        }

        public void SetData(Sprite image, string name, string locaId, string tooltipId, int count, string recycleText, bool useRecycleTooltipTags = true, bool infinite = false)
        {
            cardPreview.sprite = image;
            cardName.SetLoca(locaId);
            // Renames the GameObject, not the displayed title, and activates it so a hidden pooled
            // card reappears.
            this.name = name;
            gameObject.SetActive(true); 
            if (infinite)
            {
                // Passing false does not call SetInfinite(false), so a card that was infinite
                // stays infinite and SetCount below has no effect.
                SetInfinite();
            }
            else
            {
                SetCount(count);
            }

            // With tags, the points label shows the text and the tooltip is recycleLocaId with a
            // highlighted placeholder filled by recycleText. Without tags, recycleText itself
            // becomes the tooltip id and the points label is left unchanged.
            if (useRecycleTooltipTags)
            {
                cardRecyclePoints.text = recycleText;
                string tooltip = $"{recycleLocaId} {LocaTagType.Highlight.ToStringTag()}";
                LocaTagStyle[] locaTags = new LocaTagStyle[] {
                    new LocaTagStyle
                    {
                        locaID = recycleText,
                        locaTagType = LocaTagType.Highlight,
                    }
                };
                recyclingTooltipTrigger.OverrideLocaId(tooltip);
                recyclingTooltipTrigger.OverrideLocaParams(locaTags);
            }
            else
            {
                recyclingTooltipTrigger.OverrideLocaId(recycleText);
            }
            if (showTooltip)
            {
                tooltipTrigger.OverrideLocaId(tooltipId);
            }
        }

        public bool SetCount(int count)
        {
            if (!isInifnte)
            {
                // For example, SetCount(-3) stores 0, shows "0", turns the recycle button off
                // through the virtual TryActivateRecycleButton and returns true.
                this.count = Mathf.Max(count, 0);
                cardCount.text = this.count.ToString();
                // With count one and showCardCountIfOnlyOne false the label hides; with zero or
                // two it shows.
                cardCountRect.gameObject.SetActive(this.count != 1 || showCardCountIfOnlyOne);
                if (this.count < 1)
                {
                    TryActivateRecycleButton(false);
                }
                return this.count < 1;
            }

            return true;
        }

        public bool ReduceCount(int reduceCount = 1)
        {
            if (!isInifnte)
            {
                // The decrease event fires before the count changes. For example, count 2 with
                // reduceCount 3 goes to SetCount(-1), which stores 0 and returns true.
                onDecreaseCardCount?.Invoke();
                int newCount = count - reduceCount;
                return SetCount(newCount);
            }

            return true;
        }

        public bool AddCount(int addCount = 1)
        {
            if (!isInifnte)
            {
                onIncreaseCardCount?.Invoke();
                // The += writes the field before SetCount runs. For example, count 2 plus 3 gives
                // 5, while count 2 plus -4 leaves the field at -2 until SetCount(0) resets it to
                // 0.
                int newCount = Mathf.Max(0, count += addCount);
                // Each addition relights the new-draw highlight, even if hovering had cleared it.
                HighlightNewDraw();
                return SetCount(newCount);
            }

            return true;
        }

        public void SetInfinite(bool inifinite = true)
        {
            // The flag is set first, so the HighlightNewDraw(false) call below takes its infinite
            // branch and clears the highlight.
            isInifnte = inifinite;

            if (inifinite)
            {
                // Infinite cards always show the ∞ label. Turning infinity off restores a numeric
                // label from the current count, which is one after infinity.
                count = 1;
                cardCount.text = "∞";
                cardCountRect.gameObject.SetActive(inifinite);
                HighlightNewDraw(false);
            }
            else
            {
                cardCount.text = count.ToString();
                cardCountRect.gameObject.SetActive(count != 1 || showCardCountIfOnlyOne);
            }
        }

        public virtual void SelectCard()
        {
            SetSelected(!isSelected);
        }

        public void SetSelected(bool selected = true)
        {
            // Colours and EventSystem selection change only when the state actually flips.
            // Deselecting clears the EventSystem selection only if this button is the selected
            // object.
            if (button != null)
            {
                if (isSelected != selected)
                {
                    isSelected = selected;
                    if (overrideButtonColors)
                    {
                        ColorBlock colors = button.colors;
                        colors.normalColor = selected ? selectedColor : normalColor;
                        colors.selectedColor = selected ? selectedColor : normalColor;
                        button.colors = colors;
                    }

                    if (selected)
                    {
                        button.Select();
                    }
                    else if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == button.gameObject)
                    {
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    }
                }
            }

            // Button Hack after deselecting cards were sometimes not selectable anymore
            button.interactable = false;
            // This reset runs on every call, including calls that change nothing.
            button.enabled = false;
            button.enabled = true;
            button.interactable = true;
        }
        
        public void HighlightNewUnlock(bool highlighted = true)
        {
            // For infinite cards this clears the new-draw highlight, not the unlock one, and
            // leaves isNewUnlockHighlighted as it was.
            if (isInifnte)
            {
                isNewDrawHighlighted = false;
                newDrawHighlight.SetActive(false);
            }
            else if (isNewUnlockHighlighted != highlighted)
            {
                // The flag changes only when the highlight object is assigned, so without one it
                // stays false.
                if (newUnlockHighlight != null)
                {
                    isNewUnlockHighlighted = highlighted;
                    newUnlockHighlight.SetActive(highlighted);
                }
            }
        }
        
        public void HighlightNewDraw(bool highlighted = true)
        {
            if (isInifnte)
            {
                isNewDrawHighlighted = false;
                newDrawHighlight.SetActive(false);
            }
            else if (isNewDrawHighlighted != highlighted)
            {
                // As with the unlock highlight, the flag tracks the object and stays false when
                // none is assigned.
                if (newDrawHighlight != null)
                {
                    isNewDrawHighlighted = highlighted;
                    newDrawHighlight.SetActive(highlighted);
                }
            }
        }

        public void PlayDisappearVFX(Action callback = null)
        {
            // The listener removes every onComplete listener, itself included, so each call runs
            // its callback at most once. If the count is still positive when the fade ends, the
            // card is restored and rewound instead of disappearing.
            fadeAnimation.onComplete.AddListener(() =>
            {
                fadeAnimation.onComplete.RemoveAllListeners();
                if (count > 0)
                {
                    button.interactable = true;
                    showCardInfo = true;
                    fadeAnimation.DORewind();
                }
                else
                {
                    callback?.Invoke();
                }
            });

            // Interaction and card info are turned off for the length of the fade; only the
            // count-positive path turns them back on.
            button.interactable = false;
            showCardInfo = false;
            fadeAnimation.DORestart();
        }

        public virtual void Recyle(int count = 1)
        {
            // Stopping before Play restarts the effect from the beginning even if it is still
            // running.
            recycleParticleVfx.Stop();
            recycleParticleVfx.Play();
        }

        public virtual void TryActivateRecycleButton(bool activate)
        {
            recycleButtonObject.SetActive(activate && !isInifnte);
        }

        /// <summary>
        /// Any hover change, entering or leaving, clears both highlights, so a card's new marker
        /// lasts only until it is first hovered.
        /// </summary>
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            HighlightNewUnlock(false);
            HighlightNewDraw(false);
        }

        /// <summary>
        /// Does nothing by default; CardButton subscribes this to the CardInfoHoverable so
        /// overrides receive its hover changes.
        /// </summary>
        public virtual void ShowInfo(bool show, Vector3 position, bool isGamepadHoverEmulation)
        {
        }
    }
}
