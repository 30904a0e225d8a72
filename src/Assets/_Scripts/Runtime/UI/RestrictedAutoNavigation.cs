/*
 * Replaces Unity's built-in UI navigation with a gamepad-only directional search over a fixed set
 * of selectables. When the component is enabled, it gathers the static selectables plus the
 * children of any dynamic containers and switches their own navigation off. Each frame, Update
 * reads a 2D navigation vector and throttles it with a cooldown. It then picks the best candidate
 * in that direction and writes it to SelectionManager.Selection. The cooldown and the default
 * navigation action come from SelectionManager, either right away or once it raises onInitialized.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Selectable = UnityEngine.UI.Selectable;

namespace TerraScape.Gameplay
{
    public class RestrictedAutoNavigation : MonoBehaviour
    {
        [Header("Content")]
        [SerializeField] private Selectable[] staticSelectables;
        [SerializeField] private GameObject[] dynamicContainer;

        /// <summary>
        /// The inspector value is kept only when useCustomMoveCooldown is true; otherwise
        /// InitDefaultCooldown overwrites it with SelectionManager's default.
        /// </summary>
        [SerializeField, ConditionalField(nameof(useCustomMoveCooldown))] private float cooldown = 0.25f;

        [Header("Custom Settings")]
        [SerializeField] private InputActionReference customNavigationReference;
        [SerializeField] private bool useCustomMoveCooldown = false;

        private InputActionReference navigationReference;

        private Selectable[] selectables;
        private float selectionTimer = 0;

        private void Awake()
        {
            // Wait for initialization
            if(!SelectionManager.IsInitialized)
            {
                SelectionManager.onInitialized += Initialize;
            }
            else
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            InitDefaultCooldown();
            InitDefaultNavigationReference();
        }

        private void InitDefaultCooldown()
        {
            if (useCustomMoveCooldown)
                return;
            cooldown = SelectionManager.DefaultNavigationCooldown;
        }

        private void InitDefaultNavigationReference()
        {
            navigationReference = SelectionManager.DefaultNavigationReference;
        }

        /// <summary>
        /// With dynamic containers, gathering is deferred by one frame through the coroutine, so
        /// children created this frame are included; until then selectables stays null and Update
        /// does nothing.
        /// </summary>
        private void OnEnable() {

            if(dynamicContainer != null && dynamicContainer.Length > 0)
            {
                selectables = null;
                UpdateSelectables();
            }
            else {
                GatherSelectables();
            }

        }

        public void UpdateSelectables()
        {
            StartCoroutine(DelayedSelectablesPopulation(true));
        }

        IEnumerator DelayedSelectablesPopulation(bool force = false)
        {
            yield return null;
            GatherSelectables(force);
        }

        /// <summary>
        /// Static selectables come first, followed by each container's children in array order.
        /// Setting the timer to cooldown lets the first actuated input move immediately instead of
        /// waiting.
        /// </summary>
        void GatherSelectables(bool force = false)
        {
            if (force)
                selectables = null;
            
            // Is dynamic scrolling?
            if(dynamicContainer != null && dynamicContainer.Length > 0)
            {
                List<Selectable> tempSelectables = new List<Selectable>(staticSelectables);
                for(int i = 0; i < dynamicContainer.Length; i++)
                {
                    Selectable[] childs = dynamicContainer[i].GetComponentsInChildren<Selectable>();
                    tempSelectables.AddRange(childs);
                }
                selectables = tempSelectables.ToArray();
            }
            
            // Is static scrolling?
            if(selectables == null)
            {
                selectables = staticSelectables;
            }

            DisableSelectablesNavigation();
            selectionTimer = cooldown;
        }

        private void Update()
        {
            if (selectables == null)
                return;

            // Keeps re-reading SelectionManager's default reference each frame until a navigation
            // action exists.
            if (!HasNavigation())
            {
                InitDefaultNavigationReference();
                return;
            }

            NavigationUpdate();
        }

        void DisableSelectablesNavigation()
        {
            for (int i = 0, count = selectables.Length; i < count; i++)
            {
                DisableDefaultNavigation(selectables[i]);
            }
        }

        public void NavigationUpdate()
        {
            // The timer only grows up to cooldown, so a held stick moves once per cooldown; with
            // 0.25 that is about four steps per second. The timer resets on every actuated step,
            // even when no target is found.
            if(selectionTimer < cooldown)
                selectionTimer += Time.deltaTime;

            if (!PlayerInput.IsGamepad || navigationReference == null || !IsNavigationActuated() || selectionTimer < cooldown)
                return;

            selectionTimer = 0;

            var current = GetCurrentSelection();
            if (current == null)
                return;

            var sel = FindSelectable(current, selectables, GetNavigationDirection());
            if (sel == null)
                return;

            SelectionManager.Selection = sel.gameObject;
        }

        bool IsNavigationActuated()
        {
            return GetNavigationDirection() != Vector2.zero;
        }

        Vector2 GetNavigationDirection()
        {
            // A custom reference takes precedence over the default one.
            if (customNavigationReference)
                return customNavigationReference.action.ReadValue<Vector2>();

            return navigationReference.action.ReadValue<Vector2>();
        }

        Selectable GetCurrentSelection()
        {
            GameObject current = SelectionManager.Selection;
            return current != null ? current.GetComponent<Selectable>() : null;
        }

        /// <summary>
        /// Copies the default navigation struct and sets only its mode to None, so Unity's
        /// automatic navigation stops acting on this selectable.
        /// </summary>
        void DisableDefaultNavigation(Selectable selectable)
        {
            // There's already that. Don't invoke UI rebuilding if not necessary
            if (selectable == null || selectable.navigation.mode == Navigation.Mode.None)
                return;

            var nav = Navigation.defaultNavigation;
            nav.mode = Navigation.Mode.None;
            selectable.navigation = nav;
        }

        bool HasNavigation()
        {
            return customNavigationReference != null || navigationReference != null;
        }

        /// <summary>
        /// Starts from the point on the selection's edge facing the direction. Each candidate is
        /// scored as dot over squared distance, which equals cos(angle)/distance. For example, a
        /// target 100 units straight ahead scores 100/10000 = 0.01, and one 50 units away at 60°
        /// scores 25/2500 = 0.01, a tie. Candidates at or behind the edge point are skipped, and
        /// null is returned if none remain.
        /// </summary>
        Selectable FindSelectable(Selectable selection, Selectable[] selectables, Vector3 dir)
        {
            dir = dir.normalized;
            // Rotates the world direction into the selection's local frame, so the edge point
            // matches the rect's own orientation.
            Vector3 localDir = Quaternion.Inverse(selection.transform.rotation) * dir;
            Vector3 pos = selection.transform.TransformPoint(GetPointOnRectEdge(selection.transform as RectTransform, localDir));
            float maxScore = Mathf.NegativeInfinity;
            float score = 0f;
            Selectable bestPick = null;

            for (int i = 0, count = selectables.Length; i < count; i++)
            {
                Selectable sel = selectables[i];

                if (sel == selection)
                    continue;

                if (!IsSelectableValid(sel))
                    continue;

                RectTransform selRect = sel.transform as RectTransform;
                Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;

                // Value that is the distance out along the direction.
                float dot = Vector3.Dot(dir, myVector);

                // Too close to or backwards from the direction we are moving
                if (dot <= 0)
                    continue;

                // Square the distance to make the function prefer closer objects
                score = dot / myVector.sqrMagnitude;

                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }

            return bestPick;
        }

        /// <summary>
        /// Dividing by the larger absolute component stretches the direction onto the unit square's
        /// border. For example, (0.6, 0.8) becomes (0.75, 1), which gives center + (0.375·width,
        /// 0.5·height), a point on the top edge.
        /// </summary>
        Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
                return Vector3.zero;
            if (dir != Vector2.zero)
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
            return dir;
        }

        /// <summary>
        /// Only active, interactable selectables whose navigation mode is None qualify, so any
        /// selectable that still uses Unity's navigation is ignored.
        /// </summary>
        bool IsSelectableValid(Selectable selectable)
        {
            if (selectable == null || !selectable.gameObject.activeSelf || !selectable.IsInteractable())
                return false;

            return selectable.navigation.mode == Navigation.Mode.None;
        }
    }
}
