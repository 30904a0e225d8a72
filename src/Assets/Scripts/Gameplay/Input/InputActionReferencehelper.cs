/*
 * Exposes the camera and mouse input action references assigned in the Inspector through static
 * getters, so other code can reach them without holding a reference to this component. The getters
 * read whichever instance last ran Awake, so they can only be used after such an instance exists
 * in the scene.
 */
using UnityEngine.InputSystem;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class InputActionReferencehelper : MonoBehaviour
    {
        [SerializeField]
        private InputActionReference mousePositionReference, 
            mouseMovement, scroll, 
            cameraMove, cameraZoom, cameraRotate, cameraClickRotate, cameraClickMove, cameraTilt;
        /// <summary>
        /// Shared by all the static getters. It is null until the first Awake, so any getter called
        /// before then has no instance to read.
        /// </summary>
        private static InputActionReferencehelper instance;
        void Awake()
        {
            // Each Awake overwrites the previous value, so if several instances exist, the one
            // that woke last is the one that answers.
            instance = this;
        }

        public static InputActionReference GetCameraTilt()
        {
            return instance.cameraTilt;
        }

        public static InputActionReference GetScrollAction()
        {
            return instance.scroll;
        }

        public static InputActionReference GetmMousePositionReferenceAction()
        {
            return instance.mousePositionReference;
        }

        public static InputActionReference GetMouseMovementAction()
        {
            return instance.mouseMovement;
        }

        /// <summary>
        /// Returns the same scroll reference as GetScrollAction.
        /// </summary>
        public static InputActionReference GetMouseScrollWheelAction()
        {
            return instance.scroll;
        }

        public static InputActionReference GetCameraMoveAction()
        {
            return instance.cameraMove;
        }

        public static InputActionReference GetCameraZoomAction()
        {
            return instance.cameraZoom;
        }

        public static InputActionReference GetCameraRotate()
        {
            return instance.cameraRotate;
        }

        public static InputActionReference GetCameraClickRotate()
        {
            return instance.cameraClickRotate;
        }
        public static InputActionReference GetCameraClickMove()
        {
            return instance.cameraClickMove;
        }
    }
}
