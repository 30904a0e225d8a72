using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// <summary>
    /// Gamepad navigation restricted to a set of selectables: either moves to the best selectable in the pressed direction
    /// (auto navigation, polled through OnUpdate), or links the selectables explicitly top to bottom.
    /// </summary>
    public class CustomNavigation
    {
        private readonly InputActionReference navigationReference;
        private readonly float selectionCooldown;
        private readonly UnityEngine.UI.Selectable[] selectables;
        private readonly bool useAutoNavigation;

        private float selectionTimer;

        public CustomNavigation(InputActionReference navigationReference, float selectionCooldown, UnityEngine.UI.Selectable[] selectables, bool useAutoNavigation)
        {
            this.navigationReference = navigationReference;
            this.selectionCooldown = selectionCooldown;
            this.selectables = selectables;
            this.useAutoNavigation = useAutoNavigation;
            selectionTimer = selectionCooldown;

            if (useAutoNavigation)
            {
                DisableDefaultNavigation();
            }
            else
            {
                NavigationCreator.GenerateVerticalNavigationValidated(ref this.selectables);
            }
        }

        public void OnUpdate()
        {
            if (!useAutoNavigation)
            {
                return;
            }

            if (selectionTimer < selectionCooldown)
            {
                selectionTimer += Time.deltaTime;
            }

            if (!Gameplay.PlayerInput.IsGamepad || navigationReference == null || navigationReference.action == null || selectionTimer < selectionCooldown)
            {
                return;
            }

            Vector2 direction = navigationReference.action.ReadValue<Vector2>();
            GameObject currentSelection = SelectionManager.Selection;
            if (direction == Vector2.zero || currentSelection == null)
            {
                return;
            }

            UnityEngine.UI.Selectable current = currentSelection.GetComponent<UnityEngine.UI.Selectable>();
            if (current == null)
            {
                return;
            }

            UnityEngine.UI.Selectable next = FindSelectable(current, direction);
            if (next == null)
            {
                return;
            }

            selectionTimer = 0f;
            SelectionManager.Selection = next.gameObject;
        }

        private void DisableDefaultNavigation()
        {
            for (int i = 0; i < selectables.Length; i++)
            {
                if (selectables[i] == null || selectables[i].navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }

                Navigation navigation = Navigation.defaultNavigation;
                navigation.mode = Navigation.Mode.None;
                selectables[i].navigation = navigation;
            }
        }

        private UnityEngine.UI.Selectable FindSelectable(UnityEngine.UI.Selectable selection, Vector3 direction)
        {
            direction = direction.normalized;
            Vector3 localDirection = Quaternion.Inverse(selection.transform.rotation) * direction;
            Vector3 position = selection.transform.TransformPoint(GetPointOnRectEdge(selection.transform as RectTransform, localDirection));
            float maxScore = Mathf.NegativeInfinity;
            UnityEngine.UI.Selectable bestPick = null;

            for (int i = 0; i < selectables.Length; i++)
            {
                UnityEngine.UI.Selectable candidate = selectables[i];
                if (candidate == null || candidate == selection || !candidate.gameObject.activeInHierarchy || !candidate.IsInteractable())
                {
                    continue;
                }

                RectTransform candidateRect = candidate.transform as RectTransform;
                Vector3 candidateCenter = candidateRect != null ? (Vector3)candidateRect.rect.center : Vector3.zero;
                Vector3 toCandidate = candidate.transform.TransformPoint(candidateCenter) - position;

                float dot = Vector3.Dot(direction, toCandidate);
                if (dot <= 0f)
                {
                    continue;
                }

                float score = dot / toCandidate.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = candidate;
                }
            }

            return bestPick;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 direction)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }
            if (direction != Vector2.zero)
            {
                direction /= Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y));
            }
            return rect.rect.center + Vector2.Scale(rect.rect.size, direction * 0.5f);
        }
    }
}
