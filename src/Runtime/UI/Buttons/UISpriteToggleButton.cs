/*
 * Two-state button visual that swaps sprite and tint between active and inactive, starting from
 * defaultState in Awake. OnToggle flips the stored state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UISpriteToggleButton : MonoBehaviour
    {
        [SerializeField]
        private bool defaultState;

        [SerializeField] 
        protected Button button;

        [SerializeField] 
        protected Image image;

        [SerializeField] 
        private Sprite activeSprite;

        [SerializeField] 
        private Sprite optinalInActiveSprite;

        [SerializeField]
        private Color activeColor = Color.white;

        [SerializeField] 
        private Color inactiveColor = Color.gray;

        private bool state;

        protected virtual void Awake()
        {
            // Applying defaultState in Awake makes the visuals match the stored state before any
            // toggle runs.
            SetState(defaultState);
        }

        public void SetState(bool state)
        {
            if (state)
            {
                SetSprite(activeSprite);
                SetColor(activeColor);
            }
            else
            {
                // With no inactive sprite assigned, SetSprite skips the change, so the image keeps
                // its current sprite and only the colour changes.
                SetSprite(optinalInActiveSprite);
                SetColor(inactiveColor);
            }

            // The state is stored after the visuals so that OnToggle always flips from the last
            // applied state.
            this.state = state;
        }

        public virtual void OnToggle()
        {
            SetState(!state);
        }

        public Button GetButton()
        {
            return button;
        }

        private void SetSprite(Sprite sprite)
        {
            if (image != null && sprite != null)
            {
                image.sprite = sprite;
            }
        }

        private void SetColor(Color color)
        {
            image.color = color;
        }
    }
}
