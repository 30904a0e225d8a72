/*
 * Displays one objective as a UI row: localized description, optional goal count, a
 * current/required progress label, a list of completion rewards and a visual state chosen by the
 * objective's GameEventState. Initialize must run first, since the other methods read Objective
 * and the cached text field. While the objective is Started the row listens to its
 * onProgressChanged event; when progress arrives in a Completed or Failed state the row switches
 * state and stops listening, but stays in place. Row layout rebuilds are deferred to the end of
 * the frame, and the surrounding objective panel is relaid out when rows are added or removed.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.GameEvents;
using TerraScape.Loca;
using TerraScape.Settings;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class UiMapGoalObjective : MonoBehaviour, IUiObjective
    {
        [Header("Content")]
        [SerializeField] private RectTransform content = null;

        [Header("Text")]
        [SerializeField] private TMPLocalization textLocaField = null;

        [Header("Goal Count")]
        [SerializeField] private bool showGoalCount = true;
        [SerializeField] private GameObject goalCountContainer = null;
        [SerializeField] private TMPLocalization goalCountField = null;

        [Header("Progress")]
        [SerializeField] private GameObject progressContainer = null;
        [SerializeField] private TextMeshProUGUI progressField = null;

        [Header("Visual States")]
        [SerializeField] private UiState[] states = null;

        [Header("Completions/Rewards")]
        [SerializeField] private GameObject completionsHeading = null;
        [SerializeField] private Transform completionsContainer = null;
        [SerializeField] private UiObjectiveCompletionContainer completionPrefab = null;

        RectTransform rootRectTransform = null;
        TextMeshProUGUI textField = null;

        /// <summary>
        /// The zero-width space after the slash lets the progress text wrap there without showing
        /// an extra character.
        /// </summary>
        [SerializeField] string progressSlashSign = "/\u200B";

        /// <summary>
        /// Copied from the objective at Initialize and used by CompareTo to order rows.
        /// </summary>
        int sortingIndex;

        #region Properties
        public DisplayedObjective Objective { get; private set; }

        public GameObject GameObject
        {
            get
            {
                return gameObject;
            }
        }

        /// <summary>
        /// Always false, so a finished objective stays listed and only changes its visual state.
        /// </summary>
        public bool DestroyOnCompletionOrFailed
        {
            get { return false; }
        }
        #endregion

        public void Initialize(DisplayedObjective baseObjective)
        {
            Objective = baseObjective;
            rootRectTransform = gameObject.GetComponent<RectTransform>();
            // Cached so SetState can recolor the description; stays null when no localization
            // field is assigned.
            textField = textLocaField != null ? textLocaField.GetComponent<TextMeshProUGUI>() : null;

            sortingIndex = baseObjective.SortingIndex;

            // Set description text and goal count text
            SetText(baseObjective.GetDescriptionID);
            SetGoalCount(baseObjective.GetGoalCountID);
            SetCompletions();

            // Init progress
            ForceUpdate();

            // Call to update the Layout once we finished importing all the informations.
            RebuildLayout();
            // Relays out the whole objective panel right away, while the RebuildLayout calls only
            // queue a rebuild of this row for the end of the frame.
            RebuildPanelLayout();

            CurrentSettings.languageChangeEvent += RebuildLayout;

            // Objectives already Completed or Failed are drawn once by ForceUpdate above and get
            // no further progress updates.
            if (baseObjective.GameEventState == GameEventState.Started)
            {
                baseObjective.onProgressChanged += OnProgressChanged;
            }
        }

        private void OnDisable()
        {
            // Only the language event is dropped here; progress unsubscription happens on
            // completion, failure or destruction.
            CurrentSettings.languageChangeEvent -= RebuildLayout;
        }

        private void OnDestroy()
        {
            // Matches the condition under which Initialize subscribed.
            if (Objective.GameEventState == GameEventState.Started)
            {
                UnsubscribeOnProgresChanged();
            }

            RebuildPanelLayout();
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void ForceUpdate()
        {
            SetProgress(Objective.GetProgress, Objective.GetRequiredAmount);
            SetState(Objective.GameEventState);
        }

        public void SetText(string locaID)
        {
            if (textLocaField != null)
            {
                textLocaField.SetLoca(locaID, Objective.GetLocaTags().ToArray());
            }

            RebuildLayout();
        }

        // Progress is handled by OnProgressChanged Event currently so can be ignored in this method
        public void SetGoalCount(string locaID)
        {
            // Container of the goal count is setted as null or goal count text is null
            if (goalCountContainer == null || goalCountField == null)
            {
                return;
            }

            // The container is hidden when the flag is off or the ID is null or empty; when either
            // reference is unassigned the method returned earlier and left the container as it
            // was.
            if (showGoalCount && string.IsNullOrEmpty(locaID) == false)
            {
                // Goal Limit is not 0, "?" or none
                goalCountContainer.SetActive(true);
                goalCountField.SetLoca(locaID);
            }
            else
            {
                goalCountContainer.SetActive(false);
            }
        }

        private void SetCompletions()
        {
            if (completionsContainer == null || completionPrefab == null)
            {
                return;
            }

            ObjectiveCompletion[] completions = Objective.GetCompletions;
            int completionAmount = 0;
            for (int i = 0; i < completions.Length; i++)
            {
                // Completions with an undefined or NotDisplayed display type are skipped; e.g.
                // three completions of which one is NotDisplayed produce two instantiated entries
                // and show the heading.
                if (completions[i].DisplayType != CompletionDisplayType.InternalUndefined && completions[i].DisplayType != CompletionDisplayType.NotDisplayed)
                {
                    UiObjectiveCompletionContainer instantiatedObject = Instantiate(completionPrefab, completionsContainer);
                    instantiatedObject.Initialize(completions[i]);

                    completionAmount++;
                }
            }

            if (completionsHeading != null)
            {
                completionsHeading.SetActive(completionAmount > 0);
            }
        }

        /// <summary>
        /// Update the progress of the objective when the progress is updated
        /// </summary>
        private void OnProgressChanged(int progress, int requiredAmount)
        {
            SetProgress(progress, requiredAmount);
        }

        /// <summary>
        /// Update the visual progress of the objective
        /// </summary>
        public void SetProgress(int currentValue, float requiredValue)
        {
            if (progressField == null)
            {
                return;
            }

            // For example, 3 and 10 give 3, the slash, the zero-width space and 10; requiredValue
            // is a float but whole values print without decimals.
            progressField.text = currentValue.ToString() + progressSlashSign + requiredValue.ToString();
            // The progress container is turned on the first time progress is set, followed by a
            // row rebuild so the layout includes it.
            if (progressContainer != null && progressContainer.activeSelf == false)
            {
                progressContainer.SetActive(true);
                RebuildLayout();
            }

            // Progress that arrives after the objective finished switches the row to its final
            // state and unsubscribes; in Started nothing more happens.
            switch (Objective.GameEventState)
            {
                case GameEventState.Failed:
                    Failed();
                    break;
                case GameEventState.Completed:
                    Complete();
                    break;
            }

        }

        /// <summary>
        /// Set visual state of the objective
        /// </summary>
        public void SetState(GameEventState gameEventState)
        {
            // The first state entry matching the game state wins; if none matches, colors and
            // events stay unchanged.
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i].IsGameState(gameEventState))
                {
                    if (textField != null)
                    {
                        textField.color = states[i].Color;
                    }
                    if (progressField != null)
                    {
                        progressField.color = states[i].Color;
                    }
                    // Runs the state's destroy event on this row's object before its UnityEvent
                    // callbacks.
                    states[i].Activate(gameObject);
                    break;
                }
            }
        }

        private void Complete()
        {
            SetState(GameEventState.Completed);
            UnsubscribeOnProgresChanged();
        }

        private void Failed()
        {
            SetState(GameEventState.Failed);
            UnsubscribeOnProgresChanged();
        }

        private void UnsubscribeOnProgresChanged()
        {
            Objective.onProgressChanged -= OnProgressChanged;
        }

        protected void RebuildLayout()
        {
            // Each call starts its own coroutine, so several calls in one frame each queue a
            // rebuild at the end of that frame.
            StartCoroutine(RebuildLayoutDelayed());
        }

        private IEnumerator RebuildLayoutDelayed()
        {
            // Layout has to be delayed to give the LocalizationScaler a chance to calculate the font size.
            yield return new WaitForEndOfFrame();
            Helper.ForceRebuildLayout(rootRectTransform);
        }

        private void RebuildPanelLayout()
        {
            if (Game.currentGame != null)
            {
                // With no current game, or when the panel lookup returns null, no panel update
                // happens.
                Game.currentGame.gameMenu.GetObjectivePanel()?.UpdateLayout();
            }
        }

        public int CompareTo(IUiObjective other)
        {
            // A null other or an uninitialized row sorts after the other; otherwise rows order by
            // ascending sorting index.
            if (other == null || Objective == null)
            {
                return 1;
            }

            return sortingIndex.CompareTo(other.Objective.SortingIndex);
        }

        public void Select()
        {

        }

        #region States
        [System.Serializable]
        private class UiState : ISerializationCallbackReceiver
        {
            /// <summary>
            /// Hidden from the inspector and overwritten from the state on every serialization, so
            /// it always mirrors the state's name.
            /// </summary>
            [SerializeField, HideInInspector] private string name;
            [SerializeField] private GameEventState state;
            [SerializeField] private Color textColor = Color.white;
            [SerializeField] private UnityEvent onEvent = null;
            [SerializeField] private UiDestroyEvent destroyEvent = null;

            public Color Color
            {
                get { return textColor; }
            }

            public UnityEvent OnEvent
            {
                get { return onEvent; }
            }

            public bool IsGameState(GameEventState state)
            {
                return this.state == state;
            }

            public void Activate(GameObject gameObject)
            {
                destroyEvent.Execute(gameObject);

                OnEvent?.Invoke();
            }

            public void OnAfterDeserialize()
            {

            }

            public void OnBeforeSerialize()
            {
                name = state.ToString();
            }
        }
        #endregion
    }
}
