using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParallaxEffectUI : MonoBehaviour
{
    [Header("UI Layers")]
    public RectTransform[] layers; // Array of UI layers (sky, mountains, trees, etc.)

    [Header("Parallax Strength per Layer")]
    public float[] parallaxStrengths; // Strength multiplier for each layer

    [Header("Lerp Settings")]
    public float lerpSpeed = 5f;

    private Vector2 screenCenter;
    private Vector2[] targetPositions;

    void Start()
    {
        screenCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        targetPositions = new Vector2[layers.Length];

        // Validate arrays
        if (layers.Length != parallaxStrengths.Length)
        {
            Debug.LogError("Layers and parallax strengths lists need to be the same size!");
        }
    }

    void Update()
    {
        Vector2 mousePos = GetInputPosition();

        // Calculate the offset from the center of the screen
        Vector2 offset = (mousePos - screenCenter) / screenCenter;

        // Move each layer based on its parallax strength
        for (int i = 0; i < layers.Length; i++)
        {
            if (layers[i] != null)
            {
                Vector2 parallaxOffset = offset * parallaxStrengths[i];

                // Calculate target position
                targetPositions[i] = parallaxOffset;

                // Smoothly move the layer using Lerp
                layers[i].anchoredPosition = Vector2.Lerp(
                    layers[i].anchoredPosition,
                    targetPositions[i],
                    lerpSpeed * Time.deltaTime
                );
            }
        }
    }

    Vector2 GetInputPosition()
    {
        GameObject currentObject = EventSystem.current.currentSelectedGameObject;
        if(currentObject != null && currentObject.TryGetComponent(out RectTransform rect))
        {
            return rect.position;
        }
        else
        {
            return Input.mousePosition;
        }
    }
}
