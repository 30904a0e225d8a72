/*
 * Each frame, sets the RectTransform rotation to the main camera's rotation combined with its
 * starting rotation tilted minus ninety degrees about X.
 */
using UnityEngine;

namespace TerraScape.UI
{
    public class Billboard : MonoBehaviour
    {
        Camera cam;
        Quaternion initialRotation;

        void Start()
        {
            cam = Camera.main;
            initialRotation = transform.rotation;
        }

        void Update()
        {
            GetComponent<RectTransform>().rotation = cam.transform.rotation * (initialRotation * Quaternion.Euler(-90, 0, 0));
        }
    }
}
