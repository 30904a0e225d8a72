/*
 * Provides a base for pooled UI elements that pin themselves on screen to a hex cell. Every
 * LateUpdate, and once in Awake, the cell's world position, or a custom override, is projected
 * through the main camera and divided by the canvas scale factor to get the anchored position.
 * Subclasses supply the cell and the hide behavior, and owners can register onDestroy to learn
 * when an instance is destroyed.
 */
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.UI
{
    public abstract class PooledUiElement : Panel
    {
        [SerializeField] protected RectTransform rectTransform;
        public System.Action onDestroy = null;
        public Canvas gameMenu;
        protected HexCell _hexCell;
        private Camera _mainCamera;
        protected Vector3? customPosition = null;
        
        public abstract HexCell GetHexCell();
        public abstract void SetHexCell(HexCell hexCell);
        
        /// <summary>
        /// Caches Camera.main and looks it up again if the cached camera has been destroyed, since
        /// Unity's null check treats a destroyed object as null.
        /// </summary>
        private Camera mainCamera
        {
            get
            {
                if (_mainCamera == null)
                    _mainCamera = Camera.main;

                return _mainCamera;
            }
        }

        /// <summary>
        /// Positioning runs after all Update calls, so the label tracks the camera as it is for
        /// that frame.
        /// </summary>
        private void LateUpdate()
        {
            UpdatePosition();
        }

        private void Awake()
        {
            UpdatePosition();
        }

        /// <summary>
        /// The callback fires after the base cleanup, so an owner can drop its reference to this
        /// element.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            onDestroy?.Invoke();
        }
        
        public void SetCustomPosition(Vector3? position)
        {
            customPosition = position;
        }

        public virtual void SetPosition(Vector2 position)
        {
            rectTransform.anchoredPosition = position;
        }
        
        /// <summary>
        /// Does nothing until a cell, the rect and the canvas are all set. For example, a screen
        /// point of (800, 600) with a scaleFactor of 2 gives an anchored position of (400, 300).
        /// </summary>
        public virtual void UpdatePosition()
        {
            if (rectTransform != null && GetHexCell() != null && gameMenu != null)
            {
                var position = GetHexCell().WorldPosition;

                // The override replaces the cell's position, but it only takes effect while the
                // element still has a cell.
                if (customPosition.HasValue)
                    position = customPosition.Value;
                
                var pos = (Vector2)mainCamera.WorldToScreenPoint(position);
                var scale = gameMenu.scaleFactor;
                var newPos = new Vector2(pos.x / scale, pos.y / scale);
                rectTransform.anchoredPosition = newPos;
            }
        }
        
        protected abstract void Hide();
        public abstract void HidePooledObject();
    }
}
