/*
 * Places a screen-space highlight rectangle and shows or hides it through its image tint. Hiding
 * keeps the given RGB and only zeroes the alpha.
 */
using System.Collections;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class HexCellHighlight : MonoBehaviour
    {
        // In screen space
        [SerializeField]
        private RectTransform highlight;

        // In screen space
        [SerializeField]
        private Image highlightImage;

        public float fadeTime = 0.0002f;

        bool breakCoroutine = false;

        System.Collections.IEnumerator FadeHighlightCoroutine;

        public void SetPosition(Vector2 position)
        {
            highlight.anchoredPosition = position;
        }

        public void SetLocalPosition(Vector3 position)
        {
            highlight.localPosition = position;
        }

        public void Highlight(bool showHighlight, Color color)
        {
            // Color is a struct passed by value, so zeroing alpha here changes only this copy and
            // never the caller's color.
            color.a = showHighlight ? color.a : 0;
            highlightImage.color = color;
        }

        public Vector3 GetLocalPosition()
        {
            return highlight.localPosition;
        }
    }
}
