/*
 * A dialog panel that shows a localized text with an optional image. It raises onOpen after
 * showing its content and onClose after hiding it.
 */
using System;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class ObjectiveDialogPanel : Panel
    {
        [Header("Dialog Settings")]
        [SerializeField]
        private TMPLocalization textLoca;
        [SerializeField]
        private GameObject imageContainer;
        [SerializeField]
        private Image image;

        public event Action onOpen;
        public event Action onClose;

        public void Open(string textLoca, Sprite sprite = null)
        {
            // The parameter shadows the field of the same name, so this.textLoca is the serialized
            // localization component.
            this.textLoca.SetLoca(textLoca);
            SetImage(sprite);
            SetContentActive(true);
            // The layout is rebuilt at the end of the frame, so the new text and image are
            // measured first.
            RebuildLayoutAtEndOfFrame();
            onOpen?.Invoke();
        }

        public void Close()
        {
            SetContentActive(false);
            onClose?.Invoke();
        }

        private void SetImage(Sprite sprite)
        {
            // If either reference is not assigned, the image state is left as it was, even when a
            // sprite is passed in.
            if (image == null || imageContainer == null)
            {
                return;
            }

            if (sprite == null)
            {
                imageContainer.SetActive(false);
            }
            else
            {
                image.sprite = sprite;
                imageContainer.SetActive(true);
            }
        }
    }
}
