/*
 * Creates objective, requirement and highscore entries inside two containers and keeps the content
 * shown once an entry exists. Each creation rebuilds the layout at once and queues a sort for the
 * end of the frame. The rebuildingLayout and isSorting flags merge repeated requests in one frame
 * into a single pending rebuild or sort. Entry order comes from the comparison the IUiObjective
 * elements give to Array.Sort.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class ObjectivePanel : Panel
    {
        [SerializeField] private GameObject mapRequirementPrefab = default;
        [SerializeField] private GameObject mapObjectivePrefab = default;
        [SerializeField] private GameObject highscoreObjectivePrefab = default;
        [SerializeField] private Transform mapRequirementContainer = default;
        [SerializeField] private Transform mapObjectiveContainer = default;

        /// <summary>
        /// True while an end-of-frame layout rebuild is pending. The callback clears it, so later
        /// calls can queue a new rebuild.
        /// </summary>
        private bool rebuildingLayout = false;
        /// <summary>
        /// True while DelayedSort waits. While it is set, SortAtEndOfFrame returns without queuing,
        /// whatever container is passed.
        /// </summary>
        private bool isSorting = false;

        private void Awake()
        {
            // Forcefully deactivate content
            ActivateContent(false, null, true);
        }

        public void UpdateLayout()
        {
            if (rebuildingLayout == false)
            {
                rebuildingLayout = true;
                RebuildLayoutAtEndOfFrame(() =>
                {
                    rebuildingLayout = false;
                });
            }
        }

        public Transform GetMapObjectiveContainer()
        {
            return mapObjectiveContainer;
        }

        public IUiObjective CreateObjective(GameObject customPrefab = null)
        {
            // Uses the panel's default prefab unless the caller passes one.
            GameObject parent = Instantiate(customPrefab == null ? mapObjectivePrefab : customPrefab, mapObjectiveContainer);
            SetState(true);

            // Update Content Size Fitter
            RebuildLayout();
            SortAtEndOfFrame(mapObjectiveContainer);

            return parent.GetComponent<IUiObjective>();
        }


        public IUiObjective CreateRequirement(GameObject customPrefab = null)
        {
            GameObject parent = Instantiate(customPrefab == null ? mapRequirementPrefab : customPrefab, mapRequirementContainer);
            SetState(true);

            // Update Content Size Fitter
            RebuildLayout();
            SortAtEndOfFrame(mapRequirementContainer);
            
            return parent.GetComponent<IUiObjective>();
        }

        public IUiObjective CreateHighscore(GameObject customPrefab = null)
        {
            // Highscore entries share the requirement container, so they are sorted together with
            // the requirements.
            GameObject parent = Instantiate(customPrefab == null ? highscoreObjectivePrefab : customPrefab, mapRequirementContainer);
            SetState(true);

            // Update Content Size Fitter
            RebuildLayout();
            SortAtEndOfFrame(mapRequirementContainer);

            return parent.GetComponent<IUiObjective>();
        }

        public bool IsMapRequirementDestroyOnCompletion()
        {
            // Reads the flag from the prefab's component, not from any created instance.
            return mapRequirementPrefab.GetComponent<IUiObjective>().DestroyOnCompletionOrFailed;
        }

        public bool IsMapObjectiveDestroyOnCompletion()
        {
            return mapObjectivePrefab.GetComponent<IUiObjective>().DestroyOnCompletionOrFailed;
        }

        private void SetState(bool state)
        {
            // Activates only while the content is hidden, so creating further entries does not
            // trigger activation again.
            if (isActive == false)
            {
                ActivateContent(state, null, true);
            }
        }

        private IEnumerator DelayedSort(Transform container)
        {
            isSorting = true;
            // Wait for the requirement with the damageLimit to Complete the Damage Limit Reward before sorting
            yield return new WaitForEndOfFrame();
            Sort(container);
            isSorting = false;
        }

        public void SortAtEndOfFrame(Transform container)
        {
            if (isSorting)
            {
                return;
            }

            StartCoroutine(DelayedSort(container));
        }

        public void Sort(Transform container)
        {
            // GetComponentsInChildren skips inactive objects by default, so hidden entries are not
            // part of the sort.
            IUiObjective[] uiObjectives = container.GetComponentsInChildren<IUiObjective>();

            System.Array.Sort(uiObjectives);

            for (int i = 0; i < uiObjectives.Length; i++)
            {
                if (uiObjectives[i].GameObject != null)
                {
                    // After sorting, sibling index i matches sorted position i; for example, the
                    // third entry in sorted order becomes sibling 2.
                    uiObjectives[i].GameObject.transform.SetSiblingIndex(i);
                }
            }
        }
    }
}
