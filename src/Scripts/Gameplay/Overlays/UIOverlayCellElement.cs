/*
 * The base overlay element. It shows and hides by switching its GameObject and records that state
 * in isActive. Icon color and sprite are applied to images[childIndex]. It also stores a creation
 * index, a job index and a cached world position for its owners to read back. Initialize must run
 * first, because it caches the transform that SetPosition(Vector3) and SetParent use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class UIOverlayCellElement : MonoBehaviour, IOverlayElement
    {
        [SerializeField]
        protected Image[] images;
        [SerializeField]
        protected RectTransform rectTransform;
        /// <summary>
        /// Visibility as last requested. Subclasses may apply it through alpha rather than the
        /// GameObject's active state.
        /// </summary>
        protected bool isActive;
        /// <summary>
        /// Picks which entry of images gets color and sprite. The Show overloads that take an index
        /// set it.
        /// </summary>
        protected int childIndex;
        private int creationIndex;
        private int jobIndex;

        protected Transform cachedTransform;
        protected Vector3 cachedWorldPosition = Vector3.zero;

        public bool IsActive
        {
            get { return isActive; }
        }
        public bool IsCanvasActive
        {
            get; set;
        }

        public void Initialize(int creationIndex)
        {
            cachedTransform = transform;
            this.creationIndex = creationIndex;
            // isActive is set to true first so that the following Show(false) sees a change and
            // actually deactivates the GameObject.
            isActive = true;
            // Stays -1 until SetJobIndex is called.
            jobIndex = -1;
            IsCanvasActive = true;
            Show(false);
        }

        public Vector3 GetLocalPosition()
        {
            return rectTransform.localPosition;
        }

        public void SetLocalPosition(Vector3 position)
        {
            rectTransform.localPosition = position;
        }

        public virtual void SetPosition(Vector2 position)
        {
            rectTransform.anchoredPosition = position;
        }

        public virtual void SetPosition(Vector3 position)
        {
            cachedTransform.position = position;
        }

        public virtual void Show(bool state)
        {
            if(isActive != state)
            {
                isActive = state;
                gameObject.SetActive(state);
            }
        }

        public virtual void Show(bool state, Color color)
        {
            if (isActive != state)
            {
                isActive = state;
                gameObject.SetActive(state);
            }
            // The color is applied even when hiding, and childIndex must be inside the images
            // array.
            images[childIndex].color = color;
        }

        public virtual void Show(bool state, Color color, int childIndex)
        {
            this.childIndex = childIndex;
            // Goes through the virtual overload so that subclasses overriding Show(state, color)
            // still take effect.
            Show(state, color);
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public void SwitchIcon(Sprite sprite)
        {
            images[childIndex].sprite = sprite;
        }

        public virtual bool IsIconVisible(Camera camera)
        {
            return rectTransform.IsVisibleFrom(camera);
        }

        public virtual void SetTempState(bool state)
        {
            // Temporary visibility that leaves isActive unchanged, so RestoreState can return to
            // the requested state.
            gameObject.SetActive(state);
        }

        public virtual void RestoreState()
        {
            gameObject.SetActive(isActive);
        }

        public virtual void Show(bool state, int index)
        {
            this.childIndex = index;
            // Also a virtual call, so subclass overrides of Show(state) handle the actual
            // switching.
            Show(state);
        }

        public int GetCreationIndex()
        {
            return creationIndex;
        }

        public void SetJobIndex(int index)
        {
            jobIndex = index;
        }
        public int GetJobIndex()
        {
            return jobIndex;
        }

        public int GetChildIndex()
        {
            return childIndex;
        }

        public void SetParent(Transform parent)
        {
            cachedTransform.SetParent(parent);
        }

        public virtual Vector3 GetWorldPosition()
        {
            return cachedWorldPosition;
        }

        public void SetWorldPosition(Vector3 worldPosition)
        {
            cachedWorldPosition = worldPosition;
        }

    }
}
