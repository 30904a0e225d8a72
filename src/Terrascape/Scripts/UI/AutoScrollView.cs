/*
 * Keeps a ScrollRect scrolled to the current UI selection by finding the selected item's index
 * among the gathered Selectables, or MultiSelectable groups (optionally by sibling index), and
 * mapping that index to a normalized scroll position. Awake caches the ScrollRect axes, content
 * and layout group. OnEnable subscribes to SelectionManager.OnSelectionChanged and gathers
 * selectables either at once or one frame later. A detected content change (destroyed entries, new
 * size or child count) triggers a fresh search before scrolling. Positions are set instantly or
 * eased by one coroutine that reads the shared start, target and timer fields, so a new target
 * redirects the running animation.
 */
using System.Collections;
using System.Collections.Generic;
using MyBox;
using TerraScape.Gameplay;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class AutoScrollView : MonoBehaviour
    {
        [Header("Base")]
        [SerializeField]
        [Tooltip("Gather the selectables one frame delayed, which has to be used for dropdowns because they create dummy instance and are not finished in the same frame")]
        private bool gatherSelectablesDelayed = true;
        [SerializeField]
        [Tooltip("Dynamic search for selectables when a change is detected. A change is when the content size and/or child count changes.")]
        private bool contentAware = true;
        [SerializeField]
        [Tooltip("Uses the ui elements root index to set the scroll position instead of using the selection index." +
            "To make it work these elements need the MultiSelectable Component;" +
            " if unsuccessful it will default back to searching for induvidual Selectables.")]
        private bool hasMultiSelectables;
        [SerializeField]
        [ConditionalField("hasMultiSelectables")]
        [Tooltip("Uses the contents sibling index and childcount instead of the selectables index and count." +
            " Currently only supports MultiSelectables.")]
        private bool useSiblingIndex;
        [SerializeField]
        [ConditionalField("hasMultiSelectables", "useSiblingIndex")]        
        [Tooltip("Will scroll to zero if it is the first selectable. In case there are prior elements" +
            " that are not selectable they might otherwise not be visible.")]
        private bool firstSiblingIsZero;
        [SerializeField]
        [Tooltip("Will be used for indexing of Selectables, for tracking changes etc. the defined scroll rect content will still be used.")]
        private RectTransform scrollContentOverride;

        [Header("Navigation")]
        [SerializeField]
        [ConditionalField("hasMultiSelectables", true)]
        [Tooltip("Right now only works for simple lists. Will generate the navigation in form of a list.")]
        private bool explicitNavigation;
        [SerializeField]
        [ConditionalField("hasMultiSelectables", true)]
        [Tooltip("This is used to give the possibilty for transition to an element after the last content element e.g. close button.")]
        private UnityEngine.UI.Selectable explicitNavigationLastSelectable;

        [Header("Smoothing")]
        [SerializeField]
        private bool smoothScroll = true;
        [SerializeField] [ConditionalField("smoothScroll")] 
        private float smoothDuration = 0.25f;

        /// <summary>
        /// Filled by SearchSelectables when hasMultiSelectables is off. Its order defines the index
        /// that becomes the scroll position.
        /// </summary>
        private UnityEngine.UI.Selectable[] selectables;
        /// <summary>
        /// Filled when hasMultiSelectables is on. With useSiblingIndex, it holds only direct
        /// children of scrollContent that carry a MultiSelectable.
        /// </summary>
        private MultiSelectable[] multiSelectables;
        private ScrollRect scrollRect;
        /// <summary>
        /// Last index scrolled to. UpdatePosition skips a repeat unless immediate is set. Keyboard
        /// input resets it to -1 so the next selection scrolls again.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Copied once in Awake from the ScrollRect. A disabled axis always yields position 0.
        /// </summary>
        private bool horizontal, vertical;
        /// <summary>
        /// Snapshot that HasContentChanged compares against, together with layoutGroupCapacity. It
        /// starts at zero, so the first check with non-zero content reports a change.
        /// </summary>
        private Vector2 contentSizeDelta = Vector2.zero;
        private LayoutGroup layoutGroup;
        private int layoutGroupCapacity;
        /// <summary>
        /// Number of scrollContent children not skipped as ignore-layout, including
        /// non-MultiSelectable ones. Used as the element count in sibling-index mode.
        /// </summary>
        private int siblingsCount;
        /// <summary>
        /// Seconds into the current smooth scroll. Reset to 0 on every new smooth target.
        /// </summary>
        private float timer;
        /// <summary>
        /// Handle of the running SmoothScroll, or null when none is running.
        /// </summary>
        private Coroutine coroutine;
        /// <summary>
        /// True only while HasContentChangedDelay scrolls right after a re-search, which makes
        /// SetNormalizedPosition jump instead of easing.
        /// </summary>
        private bool contentChangedThisFrame;
        private RectTransform scrollContent;
        /// <summary>
        /// Content used for indexing and change tracking. It equals scrollContent unless
        /// scrollContentOverride is set.
        /// </summary>
        private RectTransform scrollIndexContent;
        /// <summary>
        /// Set only for a RadialLayout. Mirrors both axes as 1 - x.
        /// </summary>
        private bool inverted;
        /// <summary>
        /// Endpoints read by SmoothScroll every frame. Overwriting them mid-animation redirects it.
        /// </summary>
        private Vector2 startPosition = Vector2.zero;
        private Vector2 targetPosition = Vector2.zero;
       
        /// <summary>
        /// Child indices, in ascending order, of children without a MultiSelectable whose
        /// LayoutElement ignores layout. GetCorrectedSiblingIndex relies on the ascending order for
        /// its early break.
        /// </summary>
        private List<int> ignoredSiblings = new List<int>();

        public bool GatherSelectablesDelayed { get => gatherSelectablesDelayed; set => gatherSelectablesDelayed = value; }
        public bool HasMultiSelectables { get => hasMultiSelectables; set => hasMultiSelectables = value; }

        /// <summary>
        /// scrollIndexContent must be assigned before GetLayoutGroup, which reads the layout group
        /// from it. The axes are cached here, so later changes to the ScrollRect's flags are not
        /// seen.
        /// </summary>
        private void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
            horizontal = scrollRect.horizontal;
            vertical = scrollRect.vertical;
            scrollContent = scrollRect.content;
            scrollIndexContent = scrollContent;
            if (scrollContentOverride != null)
            {
                scrollIndexContent = scrollContentOverride;           
            }
            GetLayoutGroup();
            DisableScrollbarNavigation();
        }

        /// <summary>
        /// Does nothing without a ScrollRect. The subscription is paired with the unsubscribe in
        /// OnDisable.
        /// </summary>
        private void OnEnable()
        {
            if (scrollRect)
            {
                SelectionManager.OnSelectionChanged += OnSelectionChanged;
                if (gatherSelectablesDelayed)
                {
                    // Waits one frame, then searches and scrolls to the current selection. The
                    // immediate path below only searches and does not scroll.
                    StartCoroutine(SetSelectablesDelayed());
                }
                else
                {
                    SearchSelectables();
                }
            }
        }

        /// <summary>
        /// Stops pending delayed searches and any smooth scroll. The handle is cleared so the next
        /// smooth request starts a new SmoothScroll.
        /// </summary>
        private void OnDisable()
        {
            SelectionManager.OnSelectionChanged -= OnSelectionChanged;
            StopAllCoroutines();
            coroutine = null;
        }

        /// <summary>
        /// A true search forces a re-gather; otherwise a detected content change does. A group that
        /// is not found yields index -1, and nothing moves.
        /// </summary>
        public void ScrollToMultiSelectablePosition(MultiSelectable selection, bool search = false, bool immediate = false)
        {
            if (search || HasContentChanged())
            {
                SearchSelectables();
            }
            UpdatePosition(IndexOfMultiSelectable(selection), immediate);
        }

        /// <summary>
        /// Same gathering rule as above, then resolves the Selectable on or under the given object.
        /// </summary>
        public void ScrollToSelectablePosition(GameObject selection, bool search = false, bool immediate = false)
        {
            if (search || HasContentChanged())
            {
                SearchSelectables();
            }
            ScrollToSelected(selection, immediate);
        }

        /// <summary>
        /// Bypasses indexing, smoothing and the currentIndex bookkeeping.
        /// </summary>
        public void SetToNormalizedPosition(Vector2 position)
        {
            scrollRect.normalizedPosition = position;
        }

        /// <summary>
        /// Scrollbar navigation is set to None so directional input cannot select the scrollbars.
        /// </summary>
        private void DisableScrollbarNavigation()
        {
            if (scrollRect == null)
            {
                return;
            }
            var navigation = Navigation.defaultNavigation;
            navigation.mode = Navigation.Mode.None;
            if (scrollRect.horizontalScrollbar != null)
            {
                scrollRect.horizontalScrollbar.navigation = navigation;
            }
            if (scrollRect.verticalScrollbar != null)
            {
                scrollRect.verticalScrollbar.navigation = navigation;
            }
        }

        /// <summary>
        /// Only a RadialLayout changes inverted. Any other layout group, or none, leaves it false.
        /// </summary>
        private void GetLayoutGroup()
        {
            layoutGroup = scrollIndexContent.GetComponent<LayoutGroup>();
            if (layoutGroup is RadialLayout)
            {
                inverted = ((RadialLayout)layoutGroup).Inverted;
            }
        }

        /// <summary>
        /// While PlayerInput.IsKeyboard is true, nothing scrolls. currentIndex is reset so the next
        /// non-keyboard selection is not skipped as a repeat.
        /// </summary>
        private void OnSelectionChanged(GameObject selection)
        {
            if (PlayerInput.IsKeyboard)
            {
                currentIndex = -1;
                return;
            }

            // Defers the scroll one frame so freshly created children and sizes can be detected
            // first.
            if (contentAware)
            {
                StartCoroutine(HasContentChangedDelay(selection));
                return;
            }
            ScrollToSelected(selection);
        }

        /// <summary>
        /// The flag is raised only around ScrollToSelected, so a jump after a re-search is instant
        /// and later selections ease normally.
        /// </summary>
        private IEnumerator HasContentChangedDelay(GameObject selection)
        {
            yield return null;
            if (HasContentChanged())
            {
                contentChangedThisFrame = true;
                SearchSelectables();
            }
            ScrollToSelected(selection);
            contentChangedThisFrame = false;
        }

        private IEnumerator SetSelectablesDelayed()
        {
            yield return null;
            SearchSelectables();
            ScrollToSelected(SelectionManager.Selection);
        }

        /// <summary>
        /// Fills one of three indexes: all MultiSelectables under scrollIndexContent, direct
        /// scrollContent children by sibling order, or all Selectables plus optional explicit
        /// navigation.
        /// </summary>
        private void SearchSelectables()
        {
            if (hasMultiSelectables)
            {
                if (!useSiblingIndex)
                {
                    multiSelectables = scrollIndexContent.GetComponentsInChildren<MultiSelectable>();
                    return;
                }
                else
                {
                    // Walks scrollContent rather than scrollIndexContent. Example: children
                    // [Header with ignoreLayout, A, B (both MultiSelectable), Spacer without
                    // LayoutElement] give ignoredSiblings [0], siblingsCount 3 and
                    // multiSelectables [A, B].
                    var count = scrollContent.childCount;
                    ignoredSiblings.Clear();
                    var temp = new List<MultiSelectable>();
                    siblingsCount = 0;
                    for (int i = 0; i < count; i++)
                    {
                        var child = scrollContent.GetChild(i);
                        var multiSelectable = child.GetComponent<MultiSelectable>();
                        if (multiSelectable != null)
                        {
                            temp.Add(multiSelectable);
                        }
                        else
                        {
                            var layoutElement = child.GetComponent<LayoutElement>();
                            if (layoutElement != null && layoutElement.ignoreLayout)
                            {
                                ignoredSiblings.Add(i);
                                continue;
                            }
                        }
                        siblingsCount++;
                    }
                    multiSelectables = temp.ToArray();
                }
            }
            else
            {
                // Only this mode rebuilds explicit navigation.
                selectables = scrollIndexContent.GetComponentsInChildren<UnityEngine.UI.Selectable>();
                GenerateExplicitNavigation(selectables);
            }      
        }

        /// <summary>
        /// Accepts the selected object or any descendant Selectable. A null selection, or no
        /// Selectable, leaves the position unchanged.
        /// </summary>
        private void ScrollToSelected(GameObject selection, bool immediate = false)
        {
            var selectable = selection ? selection.GetComponentInChildren<UnityEngine.UI.Selectable>() : null;
            if (selectable == null)
            {
                return;
            }

            int selectedIndex = IndexOfSelectable(selectable);
            UpdatePosition(selectedIndex, immediate);
        }

        /// <summary>
        /// Turns an index into a normalized position. Inside a GridLayoutGroup, the index becomes a
        /// row or column from the current selection's sibling index. Otherwise, the total element
        /// count is used for both axes.
        /// </summary>
        private void UpdatePosition(int selectedIndex, bool immediate = false)
        {
            if (selectedIndex == -1 || (!immediate && currentIndex == selectedIndex))
            {
                return;
            }
            currentIndex = selectedIndex;
            int horizontalElementCount = 0, verticalElementCount = 0;

            LayoutGroup find = null;
            if(SelectionManager.Selection != null)
            {
                find = SelectionManager.Selection.GetComponentInParent<LayoutGroup>();
            }

            // Example: a grid 400 wide and 300 high with cell 90x90 and spacing 10 gives 4 columns
            // and 3 rows. Vertically, sibling index 9 becomes row 9/4 = 2, and
            // GetVerticalPosition(2, 3) = 0, the bottom. Mathf.Max keeps the divisors at least 1.
            if (find != null && find is GridLayoutGroup)
            {
                GridLayoutGroup grid = (GridLayoutGroup)find;
                float width = find.GetComponent<RectTransform>().rect.width;
                verticalElementCount = Mathf.Max(1, (int)(find.GetComponent<RectTransform>().rect.height / (grid.cellSize.y + grid.spacing.y)));
                horizontalElementCount = Mathf.Max(1, (int)(width / (grid.cellSize.x + grid.spacing.x)));

                if (vertical)
                {
                    selectedIndex = SelectionManager.Selection.transform.GetSiblingIndex() / horizontalElementCount;
                }
                else
                {
                    selectedIndex = SelectionManager.Selection.transform.GetSiblingIndex() / verticalElementCount;
                }
            }
            else
            {
                if (hasMultiSelectables)
                {
                    if (useSiblingIndex)
                    {
                        // In sibling mode, the count includes non-MultiSelectable siblings, so
                        // corrected sibling indices fit within it.
                        horizontalElementCount = verticalElementCount = siblingsCount;
                    }
                    else
                    {
                        horizontalElementCount = verticalElementCount = multiSelectables.Length;
                    }
                }
                else
                {
                    horizontalElementCount = verticalElementCount = selectables.Length;
                }
            }

            var horizontalPosition = GetHorizontalPosition(selectedIndex, horizontalElementCount);
            var verticalPosition = GetVerticalPosition(selectedIndex, verticalElementCount);
            var scrollPosition = new Vector2(horizontalPosition, verticalPosition);
            // For an inverted radial layout, (0.25, 1) becomes (0.75, 0).
            if (inverted)
            {
                scrollPosition = new Vector2(1 - scrollPosition.x, 1 - scrollPosition.y);
            }
            SetNormalizedPosition(ref scrollPosition, immediate);
        }

        /// <summary>
        /// The instant path stops any easing first, so SmoothScroll cannot overwrite the new
        /// position on its next frame. The smooth path restarts from the current position with
        /// timer 0 and reuses a running coroutine.
        /// </summary>
        private void SetNormalizedPosition(ref Vector2 targetScrollPosition, bool immediate = false)
        {
            if ((contentChangedThisFrame || !smoothScroll) || immediate)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                    coroutine = null;
                }
                scrollRect.normalizedPosition = targetScrollPosition;
            }
            else
            {
                startPosition = scrollRect.normalizedPosition;
                targetPosition = targetScrollPosition;
                timer = 0;
                if (coroutine == null)
                {
                    coroutine = StartCoroutine(SmoothScroll());
                }
            }   
        }

        /// <summary>
        /// Linear map of index to [0, 1]: index 2 of 5 gives 2/4 = 0.5.
        /// </summary>
        private float GetHorizontalPosition(int index, int count)
        {
            if (!horizontal)
            {
                return 0;
            }
            return (float)index / (float)(count - 1); 
        }

        /// <summary>
        /// Inverted because a vertical normalized position of 1 is the top: index 0 of 5 gives 1,
        /// and index 4 gives 0.
        /// </summary>
        private float GetVerticalPosition(int index, int count)
        {
            if (!vertical)
            {
                return 0;
            }
            return 1 - (float)index / (float)(count - 1);      
        }

        /// <summary>
        /// In group mode, returns the first group that contains the Selectable: its array position,
        /// or its corrected sibling index in sibling mode. Otherwise, returns its reference
        /// position in selectables. Returns -1 when the item is not found or the index is empty.
        /// </summary>
        private int IndexOfSelectable(UnityEngine.UI.Selectable selectable)
        {
            if (hasMultiSelectables)
            {
                if (multiSelectables == null || multiSelectables.Length == 0)
                {
                    return -1;
                }

                int count = multiSelectables.Length;
                for (int i = 0; i < count; i++)
                {
                    if (multiSelectables[i].ContainsSelectable(selectable))
                    {
                        if (useSiblingIndex)
                        {
                            // The first group forces 0 so that non-selectable siblings above it,
                            // which still count toward the sibling index, scroll into view.
                            if (firstSiblingIsZero && i == 0)
                            {
                                return 0;
                            }
                            var index = multiSelectables[i].transform.GetSiblingIndex();
                            return GetCorrectedSiblingIndex(index);
                        }
                        else
                        {
                            return i;
                        }
                    }
                }
            }
            else
            {
                if (selectables == null || selectables.Length == 0)
                {
                    return -1;
                }
                int count = selectables.Length;
                for (int i = 0; i < count; i++)
                {
                    if (selectables[i] == selectable)
                    {
                        return i;
                    }
                }
            }  
            return -1; 
        }

        /// <summary>
        /// Returns -1 unless group mode is on. In sibling mode, membership is not checked; the
        /// group's own sibling index is corrected and returned.
        /// </summary>
        private int IndexOfMultiSelectable(MultiSelectable selectable)
        {
            if (hasMultiSelectables)
            {
                if (multiSelectables == null || multiSelectables.Length == 0)
                {
                    return -1;
                }

                if (useSiblingIndex)
                {
                    if (firstSiblingIsZero && multiSelectables[0] == selectable)
                    {
                        return 0;
                    }
                    else
                    {
                        return GetCorrectedSiblingIndex(selectable.transform.GetSiblingIndex());
                    }
                }
                else
                {
                    int count = multiSelectables.Length;
                    for (int i = 0; i < count; i++)
                    {
                        if (multiSelectables[i] == selectable)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Subtracts the ignore-layout siblings that precede index. Example: ignoredSiblings [0, 3]
        /// and index 4 give offset 2, so 2; index 2 gives 1.
        /// </summary>
        private int GetCorrectedSiblingIndex(int index)
        {
            int offset = 0;
            for(int i = 0; i < ignoredSiblings.Count; i++)
            {
                if (ignoredSiblings[i] >= index)
                {
                    break;
                }
              offset++;
            }
            return index - offset;
        }

        /// <summary>
        /// A destroyed entry compares equal to null under Unity's overload and reports a change
        /// without updating the snapshot. Otherwise, the content sizeDelta and the layout group's
        /// child count are compared. A change updates the snapshot, so an immediate second call
        /// returns false.
        /// </summary>
        private bool HasContentChanged()
        {
            if (hasMultiSelectables)
            {
                for (int i = 0; i < multiSelectables.Length; i++)
                {
                    if (multiSelectables[i] == null)
                        return true;
                }
            }
            else
            {
                for (int i = 0; i < selectables.Length; i++)
                {
                    if (selectables[i] == null)
                        return true;
                }
            }

            Vector2 delta = scrollContent.sizeDelta;
            if (delta.x != contentSizeDelta.x
                || delta.y != contentSizeDelta.y
                || (layoutGroup != null && layoutGroup.transform.childCount != layoutGroupCapacity))
            {
                if (layoutGroup != null)
                {
                    layoutGroupCapacity = layoutGroup.transform.childCount;
                }
                contentSizeDelta = delta;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// progress is computed before timer advances, so the first frame writes the start
        /// position. Mathf.Lerp clamps t, so the last frame lands exactly on the target. A timer
        /// reset by SetNormalizedPosition drops progress again and keeps the loop running. A
        /// negative target component is written as 0.
        /// </summary>
        private IEnumerator SmoothScroll()
        {
            float progress = 0;
            while (progress < 1)
            {
                progress = timer / smoothDuration;
                var newX = 0f;
                var newY = 0f;
                if (targetPosition.x >= 0)
                {
                    newX = Mathf.Lerp(startPosition.x, targetPosition.x, progress);
                }
                if (targetPosition.y >= 0)
                {
                    newY = Mathf.Lerp(startPosition.y, targetPosition.y, progress);
                }
            
                scrollRect.normalizedPosition = new Vector2(newX, newY);
                timer += Time.deltaTime;
                yield return null;
            }
            // Cleared so the next smooth request starts a new coroutine.
            coroutine = null;
        }

        /// <summary>
        /// Runs only with explicitNavigation. The optional last Selectable is appended to a copy.
        /// Passing by ref reaches only this parameter, never the selectables field.
        /// </summary>
        private void GenerateExplicitNavigation(UnityEngine.UI.Selectable[] selectables)
        {
            if (!explicitNavigation)
            {
                return;
            }

            if (explicitNavigationLastSelectable != null)
            {
                var list = new List<UnityEngine.UI.Selectable>(selectables);
                list.Add(explicitNavigationLastSelectable);
                var selectablesArray = list.ToArray();
                NavigationCreator.GenerateVerticalNavigationValidated(ref selectablesArray,NavigationValidator.Default);
            }
            else
            {
                NavigationCreator.GenerateVerticalNavigationValidated(ref selectables, NavigationValidator.Default);
            }
        }

        /// <summary>
        /// Pixel-based alternative to UpdatePosition. It sums the sizes of the selected item and
        /// the items laid out before it, up to scrollContent, and divides by the content size, per
        /// enabled axis. It indexes the selectables array, so it needs non-group mode.
        /// </summary>
        private void UpdateContentPosition(int selectedIndex)
        {
            if (selectedIndex == -1 || currentIndex == selectedIndex)
            {
                return;
            }
            currentIndex = selectedIndex;

            UnityEngine.UI.Selectable selectable = selectables[selectedIndex];        
            Vector2 delta = GetContentPositionDelta(selectable.transform.parent, selectable.transform.GetSiblingIndex(), Vector2.zero);

            float horizontalPosition = 0;
            float verticalPosition = 0;
            horizontalPosition = horizontal ? delta.x / scrollContent.rect.size.x : 0;
            verticalPosition = vertical ? delta.y / scrollContent.rect.size.y : 0;
      
            Debug.Log($"FINAL NORMALIZED POSITION: X:{horizontalPosition} Y:{verticalPosition} CONTENT SIZE {scrollContent.rect.size}");
            var scrollPosition = new Vector2(horizontalPosition, verticalPosition);
            SetNormalizedPosition(ref scrollPosition);
        }

        /// <summary>
        /// Walks from siblingIndex down to 0, including the start item itself, and adds the width
        /// and height of active children that take part in layout. It then recurses into the
        /// parent's earlier siblings until the parent is scrollContent. Example: three active
        /// 50-high items at indices 0 to 2, starting at 2, give delta.y 150.
        /// </summary>
        private Vector2 GetContentPositionDelta(Transform parent, int siblingIndex, Vector2 delta)
        {
            while (siblingIndex >= 0)
            {
                Debug.Log($"CONTENT POSITION: {parent.name} - {siblingIndex}/{parent.childCount}");
                var width = 0f;
                var height = 0f;
                Transform child = parent.GetChild(siblingIndex);

                if (!child.gameObject.activeSelf)
                {
                    siblingIndex--;
                    continue;
                }
                
                var layoutElement = parent.GetChild(siblingIndex).GetComponent<LayoutElement>();
                if (layoutElement != null && layoutElement.ignoreLayout)
                {
                    siblingIndex--;
                    continue;
                }

                var childRect = child.GetComponent<RectTransform>();
                width = childRect.rect.width;
                height = childRect.rect.height;
                delta += new Vector2(width, height);
                Debug.Log($"CONTENT POSITION: {parent.name} - X:{width} Y:{height} DELTA:{delta}");
                siblingIndex--;
            }
            if (scrollContent.transform == parent)
            {
                Debug.Log($"FINAL CONTENT POSITION: {delta}");
                return delta;
            }

            siblingIndex = parent.GetSiblingIndex() - 1;
            parent = parent.parent;
            return GetContentPositionDelta(parent, siblingIndex, delta);
        }
    }
}
