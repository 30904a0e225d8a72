/*
 * On a click, finds the TextMeshPro link under the mouse and opens its link ID as a URL. Overlay
 * canvases need no camera for the hit test, so null is passed; otherwise the main camera is used,
 * looked up once and cached.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TerraScape.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class HyperlinkOpener : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private bool inScreenSpaceOverlayRenderMode = true;

        private TextMeshProUGUI tmpComponent;

        Camera _sceneCamera;

        Camera sceneCamera
        {
            get
            {
                if (_sceneCamera == null)
                {
                    _sceneCamera = UnityEngine.Camera.main;
                }

                return _sceneCamera;
            }
        }

        // Start is called before the first frame update
        private void Start()
        {
            this.tmpComponent = GetComponent<TextMeshProUGUI>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            int linkIndex = -1;
            if (inScreenSpaceOverlayRenderMode)
            {
                // Uses the current mouse position, not eventData.position.
                linkIndex =
                    TMP_TextUtilities.FindIntersectingLink(tmpComponent, UnityEngine.Input.mousePosition, null);
            }
            else
            {
                linkIndex =
                    TMP_TextUtilities.FindIntersectingLink(tmpComponent, UnityEngine.Input.mousePosition, sceneCamera);
            }

            // FindIntersectingLink returns -1 when no link is under the point, e.g. a click on
            // plain text opens nothing.
            if (linkIndex != -1)
            {
                var linkInfo = tmpComponent.textInfo.linkInfo[linkIndex];

                // The link ID is the value of the text's link tag, passed unchanged to
                // Application.OpenURL.
                Application.OpenURL(linkInfo.GetLinkID());
            }
        }
    }
}
