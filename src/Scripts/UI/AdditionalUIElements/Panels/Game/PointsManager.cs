/*
 * Runs the in-game points display: a map score with a tier target and progress bar, plus deck and
 * keep button panels whose bars fill between level thresholds. Initialize picks the map bars for
 * the loaded game mode, resets every counter and text, and hooks up the fill callbacks.
 * SetCurrentPoints then either starts the bar animations or sets the values at once. The panels'
 * step, fill and finish callbacks come back into SetDeckScore, SetKeepScore and SetMapScore, which
 * update the text and the counting fields that the next animation starts from.
 */
using DG.Tweening;
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static UnityEngine.PlayerLoop.PreUpdate;

namespace TerraScape.UI
{
    /// <summary>
    /// Its serialized panel, button, text and container references must be assigned in the
    /// Inspector, because the methods use them without null checks.
    /// </summary>
    public class PointsManager : MonoBehaviour
    {
        [SerializeField] private DeckButtonPanel deckButtonPanel;
        [SerializeField] private KeepButtonPanel keepButtonPanel;
        [SerializeField] private Button scoreMRPButton;
        [SerializeField] private GameObject scorePointsContainer;
        [SerializeField] private TextMeshProUGUI currentPoints;
        /// <summary>
        /// FormerlySerializedAs keeps data saved under the older field name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("mapPoints")] private TextMeshProUGUI targetPoints;
        [SerializeField] private GameObject sandboxInfoContainer;
        /// <summary>
        /// The active ProgressContent's bar replaces this in Initialize; the serialized value stays
        /// only when no entry matches the game mode.
        /// </summary>
        [SerializeField] private MapPointsProgressBar mapProgressBar;
        [SerializeField] private MapPreviewPointsProgressBar mapPreviewProgressBar;

        //and when map points changed
        [SerializeField, FormerlySerializedAs("onCurrentPointsChange")] public UnityEvent onMapPointsChange;

        //and when score step from current to target changed
        [SerializeField, FormerlySerializedAs("onScoreChangeStep")] public UnityEvent onDeckScoreChangeStep;

        //and when score increases from current to target
        [SerializeField, FormerlySerializedAs("onScoreIncreaseStep")] public UnityEvent onDeckScoreIncreaseStep;

        //and when score decreases from current to target
        [SerializeField, FormerlySerializedAs("onScoreDecreaseStep")] public UnityEvent onDeckScoreDecreaseStep;


        /// <summary>
        /// One entry per group of game modes; Initialize activates the matching entries and
        /// deactivates the rest.
        /// </summary>
        [SerializeField, Header("Gamemode Progress Content")] private ProgressContent[] progressContents;


        /// <summary>
        /// Holds only the callback passed to the latest SetCurrentPoints; it runs when the deck or
        /// map animation finishes, or at once on the instant and fallback paths.
        /// </summary>
        private Action onScoreAnimationFinished;
        /// <summary>
        /// Static, so listeners get the map score from any instance; SetMapScore raises it with the
        /// new total.
        /// </summary>
        public static Action<int> onMapPointsChanged;
        /// <summary>
        /// Raised with the tier just reached and the new target tier after TryUpdateTargetMapTier
        /// moves the target.
        /// </summary>
        public static Action<TierType, TierType> onTargetTierChanged;

        public RectTransform KeepLevelTransform
        {
            get { return keepButtonPanel.keepLevelTransform; }
        }
        /// <summary>
        /// The tier that was the target before the latest SetTargetMapTier call, so it stands for
        /// the tier already reached; null until a second tier has been set.
        /// </summary>
        private MapTier? currentMapTier;
        /// <summary>
        /// The tier the map bar is filling toward; null until InitializeTargetMapTier or
        /// SetTargetMapTier runs, and TryUpdateTargetMapTier does nothing while it is null.
        /// </summary>
        private MapTier? targetMapTier;
        /// <summary>
        /// Static point total of the current map target; int.MaxValue when SetTargetMapPoints gets
        /// zero or less.
        /// </summary>
        public static int TargetMapPoints { get; private set; }
        /// <summary>
        /// The three counting fields hold the point total each bar last showed, and each animation
        /// starts from that value.
        /// </summary>
        private int countingMapPoints;
        private int countingDeckPoints;
        private int countingKeepPoints;

        /// <summary>
        /// The last preview amount; OnDeckUpdateFinished reuses it to redraw the deck preview after
        /// the bar rolls over to a new level.
        /// </summary>
        private int currentPreviewPoints;
        /// <summary>
        /// Callbacks left null add nothing when they are subscribed at the end, because adding a
        /// null delegate leaves a delegate unchanged.
        /// </summary>
        public void Initialize(int startPoints, Action<int> onDeckProgressBarFilledCallback = null, Action<int> onKeepProgressBarFilledCallback = null, bool isSandboxMode = false)
        {
            scorePointsContainer.SetActive(!isSandboxMode);
            sandboxInfoContainer.SetActive(isSandboxMode);
            scoreMRPButton.interactable = !isSandboxMode;

            // Runs first so that the calls below reach the map bars of the active mode.
            for (int i = 0; i < progressContents.Length; i++)
            {
                if (progressContents[i].IsActive(GameData.loadedData.gameMode))
                {
                    mapProgressBar = progressContents[i].MapPointsProgressBar;
                    mapPreviewProgressBar = progressContents[i].MapPreviewPointsProgressBar;
                    progressContents[i].Activate();
                }
                else
                {
                    progressContents[i].Deactivate();
                }
            }

            // Clearing the target keeps TryUpdateTargetMapTier inactive during the reset below
            // until a tier is set again.
            TargetMapPoints = 0;
            targetMapTier = null;

            // Resetting to 0 first means a nonzero startPoints differs from countingMapPoints, so
            // UpdateMapScoreAndProgress raises the change events.
            SetMapScore(0);
            mapProgressBar.SetFillValue(0f);
            mapPreviewProgressBar.SetFillValue(0f);
            UpdateMapScoreAndProgress(startPoints);

            // Cleared here before the fill callbacks are added again at the end of this method.
            deckButtonPanel.RemoveCallbacks();
            SetDeckScore(0, 0, 0);
            deckButtonPanel.InitializeValues(0, 0, 0, 0, 0);
            deckButtonPanel.SetProgressBar(startPoints);
            // Only Free, MultiplayerVS and MultiplayerCoop show deck points; other modes keep the
            // zeroed panel.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                InitilaizeDeckPoints(startPoints);
            }

            // The keep panel gets the same reset as the deck panel, and keep points are shown in
            // the same three modes.
            keepButtonPanel.RemoveCallbacks();
            SetKeepScore(0, 0, 0);
            keepButtonPanel.InitializeValues(0, 0, 0, 0, 0);
            keepButtonPanel.SetProgresBar(startPoints);
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                InitilaizeKeepPoints(startPoints);
            }

            // Set last so that each first animation starts from startPoints, whatever the mode
            // checks inside SetDeckScore and SetKeepScore did above.
            countingMapPoints = startPoints;
            countingDeckPoints = startPoints;
            countingKeepPoints = startPoints;

            deckButtonPanel.onProgressbarFilledCompletely += onDeckProgressBarFilledCallback;
            keepButtonPanel.onProgressbarFilledCompletely += onKeepProgressBarFilledCallback;
        }
        /// <summary>
        /// In the three deck modes with animate true, the deck and keep bars animate; in other
        /// modes only the map bar does. With animate false, every display is set at once.
        /// </summary>
        public void SetCurrentPoints(int points, bool animate = true, System.Action callback = null)
        {
            // Clearing before adding drops any callback still waiting from an earlier call, so
            // only this call's callback runs.
            onScoreAnimationFinished = null;
            onScoreAnimationFinished += callback;

            int _currentDeckThreshhold = 0;
            int _previousDeckThreshhold = 0;
            int _finalCountingDeckPoints = 0;
            int _finalTargetDeckPoints = 0;
            int _currentKeepThreshhold = 0;
            int _previousKeepThreshhold = 0;
            int _finalCountingKeepPoints = 0;

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // The deck bar spans one level, from the previous level's threshold to this
                // level's. With thresholds 100 and 250 and 180 points, the target is 150 and the
                // counting value is 80.
                int playerLevel = GameHelper.GetLevelFromPoints_WrongCalc(points, GameData.loadedData.gameSpeedPointsMultiplier);

                _currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                _previousDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel - 1, GameData.loadedData.gameSpeedPointsMultiplier);
                _finalTargetDeckPoints = _currentDeckThreshhold - _previousDeckThreshhold;
                _finalCountingDeckPoints = points - _previousDeckThreshhold;

                // The keep span runs from the local player's current keep step threshold; the
                // counting value is the number of points past that threshold.
                _currentKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                _previousKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                _finalCountingKeepPoints = points - _currentKeepThreshhold;
            }
            if (animate)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    // If starting an animation throws, the catch sets the text at once and runs
                    // the callback, so the caller still gets its finish notice.
                    try
                    {
                        UpdateDeckProgressBar(points, _currentDeckThreshhold, _previousDeckThreshhold);
                        UpdateKeepProgressBar(points);
                        onMapPointsChange?.Invoke();
                    }
                    catch (Exception)
                    {
                        SetDeckScore(points, _finalCountingDeckPoints, _finalTargetDeckPoints);
                        SetKeepScore(points, _finalCountingKeepPoints, _previousKeepThreshhold);
                        onScoreAnimationFinished?.Invoke();
                    }
                }
                else
                {
                    try
                    {
                        // Outside the deck modes only the map bar moves; its finish callback runs
                        // onScoreAnimationFinished.
                        UpdateMapProgressBar(points);
                        onMapPointsChange?.Invoke();
                    }
                    catch (Exception)
                    {
                        SetMapScore(points);
                        onScoreAnimationFinished?.Invoke();
                    }
                }
            }
            else
            {
                // The instant path sets the text and the deck fill directly and runs the callback
                // before SetMapScore, so the map change events fire after it.
                SetDeckScore(points, _finalCountingDeckPoints, _finalTargetDeckPoints);
                SetKeepScore(points, _finalCountingKeepPoints, _previousKeepThreshhold);
                
                float highestProgress = GameHelper.CalculateHighestDeckProgress(points, _currentDeckThreshhold, _previousDeckThreshhold);
                deckButtonPanel.SetProgressBarValue(highestProgress);
                onScoreAnimationFinished?.Invoke();
                SetMapScore(points);
            }
        }
        /// <summary>
        /// Raises the change events when points differ from the local player's current points or
        /// from the last shown value. With the player at 200, the last shown value 150 and points
        /// 200, the second branch fires. When both match, only the text is refreshed.
        /// </summary>
        private void SetMapScore(int points)
        {
            //only if map points changed
            if (points != Game.currentGame.localPlayer.GetCurrentPoints())
            {
                onMapPointsChange?.Invoke();
                onMapPointsChanged?.Invoke(points);
            }
            else if (countingMapPoints != points)
            {
                onMapPointsChange?.Invoke();
                onMapPointsChanged?.Invoke(points);
            }
            currentPoints.text = points.ToString();
            countingMapPoints = points;
        }
        /// <summary>
        /// The tier reached at startPoints goes into targetMapTier first, so SetTargetMapTier moves
        /// it into currentMapTier and the given tier becomes the target. This uses the default
        /// points multiplier.
        /// </summary>
        public void InitializeTargetMapTier(int startPoints, MapTier targetMapTier)
        {
            this.targetMapTier = GameHelper.GetCurrentReachedTierFromPoints(startPoints, GameData.defaultGameSpeedPointsMultiplier);
            SetTargetMapTier(targetMapTier);
            mapProgressBar.SetProgress(startPoints);
            // Passes the default TierType as the previous tier.
            mapProgressBar.OnTargetTierChanged(default, targetMapTier.tierType);
        }
        /// <summary>
        /// Zero or less means no limit: int.MaxValue makes the reach test in TryUpdateTargetMapTier
        /// pass only at exactly int.MaxValue, and the text shows "∞".
        /// </summary>
        public void SetTargetMapPoints(int points)
        {
            if(points > 0)
            {
                TargetMapPoints = points;
                targetPoints.SetText(TargetMapPoints.ToString(), true);
                targetPoints.gameObject.SetActive(true);
            }
            else
            {
                TargetMapPoints = int.MaxValue;
                targetPoints.SetText("∞", true);
                targetPoints.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Shifts the tiers: the old target becomes currentMapTier, and its config colours the bar.
        /// When there is no old target, or it has no config entry, the colours and tier-change call
        /// are skipped, but the target points are still updated.
        /// </summary>
        public void SetTargetMapTier(MapTier targetMapTier)
        {
            currentMapTier = this.targetMapTier;
            this.targetMapTier = targetMapTier;

            if(currentMapTier.HasValue)
            {
                Tier tierData = Configurations._configs.tiers.GetTierByType(currentMapTier.Value.tierType);
                if (tierData != null)
                {
                    mapProgressBar.SetFillImageColors(tierData.ProgressBarColor1, tierData.ProgressBarColor2);
                    mapProgressBar.OnTargetTierChanged(currentMapTier == null ? default : currentMapTier.Value.tierType, targetMapTier.tierType);
                }
            }
            // The target total is the threshold for the tier's player level under the default
            // multiplier.
            TargetMapPoints = GameHelper.GetDeckThreshholdForLevel(targetMapTier.playerLevel, GameData.defaultGameSpeedPointsMultiplier);
            targetPoints.SetText(TargetMapPoints.ToString(), true);
            targetPoints.gameObject.SetActive(true);
        }
        /// <summary>
        /// Acts only once a target exists and the points reach it. The new target is looked up from
        /// the points, so it can skip several tiers in one call.
        /// </summary>
        public void TryUpdateTargetMapTier(int currentPlayerPoints)
        {
            if(targetMapTier != null && currentPlayerPoints >= TargetMapPoints)
            {
                if(currentMapTier == null || currentMapTier.Value.tierType != targetMapTier.Value.tierType)
                {            
                    var newTargetTier = GameHelper.GetCurrentTargetTierFromPoints(currentPlayerPoints, GameData.defaultGameSpeedPointsMultiplier);
                    SetTargetMapTier(newTargetTier);
                    // After SetTargetMapTier, currentMapTier holds the target just reached, so the
                    // event reports the reached tier and the new target.
                    onTargetTierChanged?.Invoke(currentMapTier == null ? default : currentMapTier.Value.tierType, newTargetTier.tierType);
                }
            }
        }
        /// <summary>
        /// Order matters: the score is set first, then the target may advance and change
        /// TargetMapPoints, and then the bar progress uses the new target.
        /// </summary>
        private void UpdateMapScoreAndProgress(int points)
        {
            SetMapScore(points);
            TryUpdateTargetMapTier(points);
            mapProgressBar.SetProgress(points);
        }
        /// <summary>
        /// The target is advanced first so the ratio uses it. For example, 150 points against a 300
        /// target gives 0.5; zero points or a zero target gives 0.
        /// </summary>
        public void UpdateMapProgressBar(int points)
        {
            TryUpdateTargetMapTier(points);
            float val = 0f;
            if (points != 0 && TargetMapPoints != 0)
            {
                val = (float)points / (float)TargetMapPoints;
            }

            // The bar animates from countingMapPoints to points. Each step goes through
            // SetMapScore, which moves countingMapPoints along, and the finish runs
            // onScoreAnimationFinished.
            mapProgressBar.UpdateProgressBar(val, countingMapPoints, points, null, null, (finishedPoints) => { onScoreAnimationFinished?.Invoke(); }, 
            (deltaPointsAmount, currentPoints, targetPoints) =>
            {
                OnMapPointsChanged(deltaPointsAmount, currentPoints, targetPoints);
            });
        }

        //Deck Button
        public void SetDeckButtonActive(bool interactable)
        {
            deckButtonPanel.SetDeckButtonActive(interactable);
        }
        /// <summary>
        /// Negative counts are shown as 0.
        /// </summary>
        public void SetDeckButtonCount(int count)
        {
            if (count < 0)
            {
                count = 0;
            }
            deckButtonPanel.SetCount(count);
        }
        /// <summary>
        /// Shows the points inside the current level span, as in SetCurrentPoints, and clears the
        /// deck preview.
        /// </summary>
        public void InitilaizeDeckPoints(int points)
        {
            int playerLevel = GameHelper.GetLevelFromPoints_WrongCalc(points, GameData.defaultGameSpeedPointsMultiplier);

            int _currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
            int _previousDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel - 1, GameData.loadedData.gameSpeedPointsMultiplier);
            int _finalTargetDeckPoints = _currentDeckThreshhold - _previousDeckThreshhold;
            int _finalCountingDeckPoints = points - _previousDeckThreshhold;
            SetDeckScore(points, _finalCountingDeckPoints, _finalTargetDeckPoints);
            SetDeckPreviewPoints(0, 0);
        }
        /// <summary>
        /// GameHelper turns the points into a bar fraction. The panel animates from
        /// countingDeckPoints and reports fill, empty, finish and each step to the handlers below.
        /// </summary>
        public void UpdateDeckProgressBar(int points, int currentDeckThreshhold, int previousDeckThreshhold)
        {
            float highestProgress = GameHelper.CalculateHighestDeckProgress(points, currentDeckThreshhold, previousDeckThreshhold);
            deckButtonPanel.UpdateProgressBar(highestProgress, countingDeckPoints, points,
            OnDeckProgressBarFilledCompletely, OnDeckProgressBarEmptied, OnDeckUpdateFinished, OnDeckProgressChanged);

        }
        /// <summary>
        /// Compares against the local player's GetPlayerPoints. For example, 120 against 100 raises
        /// the change event and then the increase event; equal points raise neither. Outside the
        /// three deck modes, nothing changes.
        /// </summary>
        private void SetDeckScore(int points, int currentDeckPoints, int targetDeckPoints)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (points != Game.currentGame.localPlayer.GetPlayerPoints())
                {
                    onDeckScoreChangeStep?.Invoke();

                    if (points > Game.currentGame.localPlayer.GetPlayerPoints())
                    {
                        onDeckScoreIncreaseStep?.Invoke();
                    }
                    else if (points < Game.currentGame.localPlayer.GetPlayerPoints())
                    {
                        onDeckScoreDecreaseStep?.Invoke();
                    }
                }

                countingDeckPoints = points;
                deckButtonPanel.SetCurrentAndTargetPointsText(currentDeckPoints, targetDeckPoints);
            }
        }
        /// <summary>
        /// Draws how full the deck bar would be after previewPoints are added. A preview of zero or
        /// less clears it, and Challenge mode drives the map preview bar instead.
        /// </summary>
        public void SetDeckPreviewPoints(int currentPoints, int previewPoints)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                currentPreviewPoints = previewPoints;
                if (previewPoints > 0)
                {
                    int playerLevel = GameHelper.GetLevelFromPoints_WrongCalc(currentPoints, GameData.loadedData.gameSpeedPointsMultiplier);
                    int currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                    int previousDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel - 1, GameData.loadedData.gameSpeedPointsMultiplier);
                    int targetPoints = currentDeckThreshhold - previousDeckThreshhold;

                    // When currentPoints equals the span size, the next level's span is used so
                    // the forecast starts from an empty bar.
                    if (currentPoints == targetPoints)
                    {
                        previousDeckThreshhold = currentDeckThreshhold;
                        currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel + 1, GameData.loadedData.gameSpeedPointsMultiplier);
                        targetPoints = currentDeckThreshhold - previousDeckThreshhold;
                    }

                    // With thresholds 100 and 250, 180 current points and a preview of 50, the
                    // forecast is (180+50-100)/150, about 0.87. The clamp keeps it between 0 and
                    // 1.
                    float deckProgressForecast = (float)(currentPoints + previewPoints - previousDeckThreshhold) / (float)targetPoints;
                    deckProgressForecast = Mathf.Clamp(deckProgressForecast, 0f, 1f);
                    deckButtonPanel.SetProgressBarPreviewValue(deckProgressForecast);
                }
                else
                {
                    deckButtonPanel.SetProgressBarPreviewValue(0f);

                }
            }else if(GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                // The map preview shows the player's current points plus the preview, or 0 when
                // there is no preview.
                mapPreviewProgressBar.SetProgress(previewPoints > 0 ? Game.currentGame.localPlayer.GetCurrentPoints() + previewPoints : 0);
            }
        }

        //Keep Button
        public void SetKeepButtonActive(bool interactable)
        {
            keepButtonPanel.SetKeepButtonActive(interactable);
        }
        public void SetDeckTreeButtonActive(bool interactable)
        {
            keepButtonPanel.SetDeckTreeButtonActive(interactable);
        }
        /// <summary>
        /// Returns the keep panel's HasUpgrade result.
        /// </summary>
        public bool IsKeepButtonActive()
        {
            return keepButtonPanel.HasUpgrade();
        }
        /// <summary>
        /// Below the map's highest keep variant, the keep span runs from the current step's level
        /// threshold to the next step's. At the highest variant, the bar is shown full with no
        /// preview and the keep button is off.
        /// </summary>
        public void InitilaizeKeepPoints(int points)
        {
            if (Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().keepVariant != Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepVariant)
            {
                int _previousKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                int _currentKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                int _finalTargetKeepPoints = _currentKeepThreshhold - _previousKeepThreshhold;
                int _finalCountingKeepPoints = points - _previousKeepThreshhold;
                SetKeepScore(points, _finalCountingKeepPoints, _finalTargetKeepPoints);
                // This clears the deck preview, not the keep preview.
                SetDeckPreviewPoints(0, 0);
            }
            else
            {
                int _previousKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                int _finalCountingKeepPoints = points - _previousKeepThreshhold;
                SetKeepScore(points, _finalCountingKeepPoints, _previousKeepThreshhold);
                keepButtonPanel.SetProgressBarValue(1f);
                keepButtonPanel.SetProgressBarPreviewValue(0f);
                keepButtonPanel.SetKeepButtonActive(false);
            }
        }
        public void SetKeepButtonCounter(int count)
        {
            keepButtonPanel.SetCount(count);
        }
        /// <summary>
        /// Only the three deck modes track keep points; elsewhere this does nothing.
        /// </summary>
        private void SetKeepScore(int points, int currentKeepPoints, int targetKeepPoints)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                countingKeepPoints = points;
                keepButtonPanel.SetCurrentAndTargetPointsText(currentKeepPoints, targetKeepPoints);
            }
        }
        /// <summary>
        /// With step thresholds 300 and 500 and 400 points, the fraction is 0.5. It is not clamped
        /// here. At the highest keep variant, the button is turned off and nothing animates.
        /// </summary>
        public void UpdateKeepProgressBar(int points)
        {
            if (Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().keepVariant != Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepVariant)
            {
                int _previousKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                int _currentKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);

                float keepProgress = (float)(points - _previousKeepThreshhold) / (float)(_currentKeepThreshhold - _previousKeepThreshhold);
                keepButtonPanel.UpdateProgressBar(keepProgress, countingKeepPoints, points,
                OnKeepProgressBarFilledCompletely, OnKeepProgressBarEmptied, OnKeepUpdateFinished, OnKeepProgressChanged);
            }
            else
            {
                keepButtonPanel.SetKeepButtonActive(false);
            }
        }
        /// <summary>
        /// Skipps the smooth filling animation and sets the value instantly! Use <see cref="UpdateKeepProgressBar(int)"/> for smooth filling
        /// </summary>
        /// <param name="points"></param>
        public void SetKeepCurrentProgress(int points )
        {
            // Uses the same current-to-next keep step span as UpdateKeepProgressBar. With 300 and
            // 500 and 450 points, the text shows 150 of 200 and the bar shows 0.75.
            int _previousKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
            int _currentKeepThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
            int _finalCountingKeepPoints = points - _previousKeepThreshhold;
            int _finalTargetKeepPoints = _currentKeepThreshhold - _previousKeepThreshhold;
            float keepProgress = (float)_finalCountingKeepPoints / (float)_finalTargetKeepPoints;

            SetKeepScore(points, _finalCountingKeepPoints, _finalTargetKeepPoints);
            keepButtonPanel.SetProgressBarValue(keepProgress);
        }
        /// <summary>
        /// Sets the progress value, between 0.0 and 1.0, to represent the current progress of the point bar.
        /// </summary>
        /// <param name="progress"></param>
        public void SetKeepProgress(float progress)
        {
            keepButtonPanel.SetProgressBarValue(progress);
        }

        public void SetKeepFocusButton(bool enabled)
        {
            keepButtonPanel.SetFocusButton(enabled);
        }
        /// <summary>
        /// Works like the deck preview but over the keep step span. It writes the same
        /// currentPreviewPoints field, so a keep preview replaces the value that
        /// OnDeckUpdateFinished later reuses.
        /// </summary>
        public void SetKeepPreviewPoints(int currentPoints, int previewPoints)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                currentPreviewPoints = previewPoints;
                if (previewPoints > 0)
                {
                    int currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                    int nextDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(Game.currentGame.localPlayer.GetNextKeepUpgradeStep().playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);

                    // With steps at 300 and 500, 350 points and a preview of 100, the forecast is
                    // (350+100-300)/200 = 0.75, then clamped to 0 to 1.
                    float deckProgressForecast = (float)(currentPoints + previewPoints - currentDeckThreshhold) / (float)(nextDeckThreshhold - currentDeckThreshhold);
                    deckProgressForecast = Mathf.Clamp(deckProgressForecast, 0f, 1f);
                    keepButtonPanel.SetProgressBarPreviewValue(deckProgressForecast);
                }
                else
                {
                    keepButtonPanel.SetProgressBarPreviewValue(0f);
                }
            }

        }
        /// <summary>
        /// Forwards the finish first. When the points equal the span size of their level, the text
        /// resets to 0 out of the next span, the stored preview is redrawn from the player's
        /// current points, and the bar is emptied. Then the caller's callback runs.
        /// </summary>
        public void OnDeckUpdateFinished(int points)
        {
            deckButtonPanel.onProgressBarUpdateFinished?.Invoke(points);
            int playerLevel = GameHelper.GetLevelFromPoints_WrongCalc(points, GameData.loadedData.gameSpeedPointsMultiplier);
            int currentDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel, GameData.loadedData.gameSpeedPointsMultiplier);
            int previousDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel - 1, GameData.loadedData.gameSpeedPointsMultiplier);
            int targetPoints = currentDeckThreshhold - previousDeckThreshhold;
            if (points == targetPoints)
            {
                int nextDeckThreshhold = GameHelper.GetDeckThreshholdForLevel(playerLevel + 1, GameData.loadedData.gameSpeedPointsMultiplier) - currentDeckThreshhold;
                deckButtonPanel.SetCurrentAndTargetPointsText(0, nextDeckThreshhold);
                SetDeckPreviewPoints(Game.currentGame.localPlayer.GetCurrentPoints(), currentPreviewPoints);
                deckButtonPanel.SetProgressBarValue(0f);
            }
            onScoreAnimationFinished?.Invoke();
        }
        public void OnKeepUpdateFinished(int points)
        {
            keepButtonPanel.onProgressBarUpdateFinished?.Invoke(points);
        }
        public void OnDeckProgressBarEmptied(int points)
        {
            deckButtonPanel.onProgressbarEmptiedEvent?.Invoke();
        }
        /// <summary>
        /// The keep button is turned off before listeners of the emptied event run.
        /// </summary>
        public void OnKeepProgressBarEmptied(int points)
        {
            keepButtonPanel.SetKeepButtonActive(false);
            keepButtonPanel.onProgressbarEmptiedEvent?.Invoke();
        }
        /// <summary>
        /// This delegate holds the callback that Initialize added; after both events run, the deck
        /// preview is cleared.
        /// </summary>
        public void OnDeckProgressBarFilledCompletely(int points)
        {
            deckButtonPanel.onProgressbarFilledCompletely?.Invoke(points);
            deckButtonPanel.onProgressbarFilledCompletelyEvent?.Invoke();
            SetDeckPreviewPoints(0, 0);
        }
        /// <summary>
        /// A new deck choice is checked before the fill callbacks run, and then the keep preview is
        /// cleared.
        /// </summary>
        public void OnKeepProgressBarFilledCompletely(int points)
        {
            Game.currentGame.CheckNewDeckChoice(true);
            keepButtonPanel.onProgressbarFilledCompletely?.Invoke(points);
            keepButtonPanel.onProgressbarFilledCompletelyEvent?.Invoke();
            SetKeepPreviewPoints(0, 0);
        }
        /// <summary>
        /// Step callback of the map bar; only the point total is used.
        /// </summary>
        public void OnMapPointsChanged(int points, int currentDeckPoints, int targetDeckPoints)
        {
            SetMapScore(points);
        }

        /// <summary>
        /// Each deck step also updates the map score, tier target and map bar, so the map display
        /// follows the deck animation.
        /// </summary>
        public void OnDeckProgressChanged(int points, int currentDeckPoints, int targetDeckPoints)
        {
            SetDeckScore(points, currentDeckPoints, targetDeckPoints);
            UpdateMapScoreAndProgress(points);
        }
        public void OnKeepProgressChanged(int points, int currentKeepPoints, int targetKeepPoints)
        {
            SetKeepScore(points, currentKeepPoints, targetKeepPoints);
        }

        /// <summary>
        /// Links a set of game modes to the containers and map bars shown for them.
        /// </summary>
        [Serializable]
        private sealed class ProgressContent : ISerializationCallbackReceiver
        {
            /// <summary>
            /// Rebuilt from the modes before each serialization; no code here reads it.
            /// </summary>
            [SerializeField, HideInInspector] private string name = string.Empty;
            [SerializeField] private GameMode[] activeModes;
            [SerializeField] private GameObject[] containers;
            [SerializeField] private MapPointsProgressBar mapPointsProgressBar;
            [SerializeField] private MapPreviewPointsProgressBar mapPreviewPointsProgressBar;

            public MapPointsProgressBar MapPointsProgressBar { get { return mapPointsProgressBar; } }
            public MapPreviewPointsProgressBar MapPreviewPointsProgressBar { get { return mapPreviewPointsProgressBar; } }

            /// <summary>
            /// Linear scan; an empty mode list never matches.
            /// </summary>
            public bool IsActive(GameMode mode)
            {
                for(int i = 0; i < activeModes.Length; i++)
                {
                    if (activeModes[i] == mode)
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Activate and Deactivate toggle every container in the list together.
            /// </summary>
            public void Activate()
            {
                for(int i = 0; i < containers.Length; i++)
                {
                    containers[i].SetActive(true);
                }
            }
            public void Deactivate()
            {
                for (int i = 0; i < containers.Length; i++)
                {
                    containers[i].SetActive(false);
                }
            }

            /// <summary>
            /// Builds a text such as "Free | Challenge | " from the modes, each followed by a
            /// separator.
            /// </summary>
            public void OnBeforeSerialize()
            {
                name = string.Empty;
                for(int i = 0; i < activeModes.Length; i++)
                {
                    name += $"{activeModes[i].ToString()} | ";
                }
            }
            /// <summary>
            /// The interface requires this method; nothing is restored after deserialization.
            /// </summary>
            public void OnAfterDeserialize()
            {
            }
        }
    }
}
