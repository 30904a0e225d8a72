using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public interface IOverlayElement
    {
        bool IsActive { get; }
        bool IsCanvasActive { get; set; }

        void Initialize(int creationIndex);

        void SetPosition(Vector2 position);
        void SetPosition(Vector3 position);
        void SetLocalPosition(Vector3 position);
        void Show(bool state);
        void Show(bool state, int index);
        void Show(bool state, Color color);
        void Show(bool state, Color color, int childIndex);
        Vector3 GetLocalPosition();

        GameObject GetGameObject();

        void SwitchIcon(Sprite sprite);

        bool IsIconVisible(Camera camera);

        /// <summary>
        /// This function is used to set the overlay state to a temporary state. The old state can be restored with RestoreState.
        /// </summary>
        void SetTempState(bool state);

        void RestoreState();

        int GetCreationIndex();
        void SetJobIndex(int index);
        int GetJobIndex();
        int GetChildIndex();
        void SetParent(Transform parent);
        Vector3 GetWorldPosition();
        void SetWorldPosition(Vector3 worldPosition);
    }
} // namespace TerraScape.Gameplay
