/*
 * Drives a tab panel that shows a challenge map, fills a details popup for the chosen challenge
 * and keeps that popup placed beside the challenge on screen. Initialize stores the two callbacks,
 * caches child tweens and the main camera, finds the map if none is assigned and asks it to build
 * its entries with SelectChallenge as a callback. SelectChallenge fills the name, description,
 * icon, highscore and rank markers, then shows and places the popup through
 * UpdateMapDetailsPosition, which Update repeats each frame while panel and popup are both active.
 * SelectStart locks every map and panel selectable before invoking the start callback. Initialize
 * must run first, since the other members use the map, camera and tween array it sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TerraScape.Loca;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class ChallengePathPanel : TabPanel
    {
        [SerializeField] private StartChallengePanel mapDetailsPanel;
        [SerializeField] private TMPLocalization mapLoca;
        [SerializeField] private TMPLocalization mapDescription;
        [SerializeField] private Image mapIcon;
        [SerializeField] private TMPLocalization highscoreLoca;
        [SerializeField] private string emptyHighscoreLocaId = "-";
        /// <summary>
        /// Marker i is shown only when i is below the ranking's integer value, so the array order
        /// decides which markers appear first.
        /// </summary>
        [SerializeField, Tooltip("make sure to serialize them in the correct order 1->3")] Transform[] mapRankingTransforms;

        [SerializeField] private Button closeButton;
        [SerializeField] private ToggleGroup toggleGroup;
        /// <summary>
        /// Gap between challenge and popup, in pixels for a 1080-high screen; it is scaled by the
        /// screen height before use.
        /// </summary>
        [SerializeField] private float toggleOffset = 40f;
        /// <summary>
        /// Per-axis sign and weight for the panel size and offset; with the default of zero, no
        /// shift is applied and the popup sits on the challenge's screen point.
        /// </summary>
        [SerializeField] private Vector2 panelDir = Vector2.zero;
        private DOTweenAnimation[] animations;

        private ChallengesMap challengesMap;

        // Reference
        Action onStartSelected;
        Action<Challenge> onChallengeSelected;
        private Challenge3D currentSelectedChallenge;
        private Camera mainCamera;
           
        public void Initialize(Action onStartSelected, Action<Challenge> onChallengeSelected)
        {
            this.onStartSelected = onStartSelected;
            this.onChallengeSelected = onChallengeSelected;

            animations = GetComponentsInChildren<DOTweenAnimation>(true);

            mainCamera = Camera.main;

            mapDetailsPanel.SetContentActive(false);

            // A serialized reference is kept; the scene search runs only when none was assigned.
            if(challengesMap == null)
            {
                challengesMap = FindObjectOfType<ChallengesMap>();
            }

            CreateChallenges();
        }

        private void CreateChallenges()
        {
            HighscoreData highscoreData = GameManager.highscores;
            challengesMap.CreateChallenges(highscoreData, SelectChallenge, null, closeButton);
            // The map stays hidden until SetContentActive(true) is called.
            challengesMap.SetActive(false);
        }

        private void SelectChallenge(Challenge3D challenge)
        {
            // Handle deselect
            if(currentSelectedChallenge == challenge)
            {
                // Choosing the current challenge again only toggles the popup without reloading
                // its data, and repositions it at once when it opens.
                mapDetailsPanel.SetContentActive(!mapDetailsPanel.isActive);

                if(mapDetailsPanel.isActive == true)
                {
                    UpdateMapDetailsPosition();
                }

                return;
            }

            currentSelectedChallenge = challenge;
            Challenge data = challenge.Data;
            onChallengeSelected?.Invoke(data);

            // scoreData is null when the challenge has no stored entry; the lines below then use a
            // score of 0 and MapRanking.None.
            ChallengeEntryData scoreData = GameManager.highscores.GetHighscoreDataChallenge(data.ChallengeData.challengeId);

            mapLoca.SetLoca(data.Loca);
            mapDescription.SetLoca(data.DescriptionLoca);
            mapIcon.sprite = data.ChallengeIcon;

            int score = scoreData != null ? scoreData.highscore : 0;

            // A score of 0 or below shows the emptyHighscoreLocaId placeholder instead of a
            // number.
            if(score > 0)
            {
                highscoreLoca.SetLoca(score.ToString());
            }
            else
            {
                highscoreLoca.SetLoca(emptyHighscoreLocaId);
            }

            MapRanking ranking = scoreData != null ? scoreData.ranking : MapRanking.None;

            // Example: with three markers and a ranking whose integer value is 2, markers 0 and 1
            // are active and marker 2 is hidden.
            for(int i = 0; i < mapRankingTransforms.Length; i++)
            {            
                mapRankingTransforms[i].gameObject.SetActive(i < ((int) ranking));
            }

            if(closeButton != null)
            {
                // Points the close button's up navigation explicitly at the selected challenge's
                // toggle, so moving up from close returns focus to that challenge.
                Navigation navigation = Navigation.defaultNavigation;
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnUp = currentSelectedChallenge.Toggle;
                closeButton.navigation = navigation;
            }

            // While the panel is active, the popup opens only when PlayerInput.IsKeyboard is true;
            // gamepad input also pans the camera toward the challenge.
            if(isActive)
            {
                mapDetailsPanel.SetContentActive(PlayerInput.IsKeyboard);

                if(mapDetailsPanel.isActive == true)
                {
                    UpdateMapDetailsPosition();
                }

                if(PlayerInput.IsGamepad)
                {
                    challengesMap.StartSmoothCameraMovement(currentSelectedChallenge.transform.position);
                }
            }
        }

        private void Update()
        {
            // Repositioning every frame keeps the popup attached to the challenge while the camera
            // or screen changes.
            if(isActive == false || mapDetailsPanel.isActive == false)
            {
                return;
            }

            UpdateMapDetailsPosition();
        }

        private void UpdateMapDetailsPosition()
        {
            // Nothing has been chosen yet, so there is no anchor to place the popup against.
            if(currentSelectedChallenge == null)
            {
                return;
            }

            RectTransform mapDetailsRect = mapDetailsPanel.GetComponent<RectTransform>();

            // Scaling factor based ond default screen size
            float scaling = (float) Screen.height / 1080f;
            // Example: on a 720-high screen scaling is 0.667, so a 600-wide panel with panelDir.x
            // of 1 gives a width of 400.
            float width = mapDetailsRect.sizeDelta.x * scaling * panelDir.x;
            float height = mapDetailsRect.sizeDelta.y * scaling * panelDir.y;

            float widthOffset = toggleOffset * scaling * panelDir.x;
            float heightOffset = toggleOffset * scaling  * panelDir.y;

            Vector3 screenPos = currentSelectedChallenge.transform.position;
            // Converts the challenge's world position to a screen point using the cached main
            // camera.
            Vector3 newScreenPos = UiManager.GetScreenSpacePosition(mainCamera, screenPos);

            // Only the screen x and y are used for placement, so the depth from the projection is
            // dropped.
            newScreenPos.z = 0.0f;

            StartChallengePanel.ArrowDirection arrowDirection = StartChallengePanel.ArrowDirection.NE;

            bool overNorthView = false;
            // Integer division: 1080 / 3 * 2 is 720, but 1000 / 3 * 2 is 666. A point in the top
            // third is moved down by height plus offset and marks the arrow as north; anywhere
            // else it is moved up.
            if(newScreenPos.y > Screen.height / 3 * 2)
            {
                newScreenPos.y -= height + heightOffset;
                overNorthView = true;
            }
            else
            {
                newScreenPos.y += height + heightOffset;
            }

            // A point in the right third adds width plus offset and takes an east arrow, SE or NE
            // when also in the top third; elsewhere it subtracts them and takes SW or NW.
            if(newScreenPos.x > Screen.width / 3 * 2)
            {
                newScreenPos.x += width + widthOffset;
                arrowDirection = StartChallengePanel.ArrowDirection.SE;
                if(overNorthView)
                {
                    arrowDirection = StartChallengePanel.ArrowDirection.NE;
                }
            }
            else
            {
                newScreenPos.x -= width + widthOffset;
                arrowDirection = StartChallengePanel.ArrowDirection.SW;
                if(overNorthView)
                {
                    arrowDirection = StartChallengePanel.ArrowDirection.NW;
                }
            }

            mapDetailsPanel.SetPosition(newScreenPos);
            mapDetailsPanel.SetArrows(arrowDirection);
        }

        public void SelectStart()
        {
            // Hides the popup and turns off the back control before locking input for the start
            // sequence.
            mapDetailsPanel.SetContentActive(false);

            UiManager.SetBackActive(false);

            UnityEngine.UI.Selectable[] selectables = challengesMap.GetComponentsInChildren<UnityEngine.UI.Selectable>();
            
            // Let Splash Screen handle Navigation
            Navigation navigation = Navigation.defaultNavigation;
            // Navigation mode None on every map selectable, together with interactable false,
            // stops any of them from being reached by keyboard or gamepad.
            navigation.mode = Navigation.Mode.None;

            for(int i = 0; i < selectables.Length; i ++)
            {
                selectables[i].interactable = false;
                selectables[i].navigation = navigation;
            }

            // This search covers the panel's own children, such as its buttons, which the map
            // search above does not reach.
            var buttonSelectables = GetComponentsInChildren<UnityEngine.UI.Selectable>();

            foreach(var buttonSelectable in buttonSelectables)
            {
                buttonSelectable.interactable = false;
            }

            onStartSelected?.Invoke();
        }

        public void SelectCancel() 
        {
            // Hides both the map and the panel content.
            SetContentActive(false);
        }

        // Panel
        public void SetContentActive(bool activate = true)
        {
            // The map may still be unset when this runs before Initialize has found it.
            if(challengesMap != null)
            {
                challengesMap.SetActive(activate);
            }

            ActivateContent(activate);
        }
        
        /// <summary>
        /// Relies on Initialize having filled animations; every cached tween is played in reverse
        /// and the map is hidden.
        /// </summary>
        public void PlayBackwardsAllDotweens()
        {
            foreach(DOTweenAnimation animation in animations)
            {
                animation.DOPlayBackwards();
            }

            if(challengesMap != null)
            {
                challengesMap.SetActive(false);
            }
        }

        public override GameObject GetFirstSelection()
        {
            // For SearchAndSelectFirst the map's GetLastSelectable result is preferred; other
            // selection types, or no result, fall back to the base choice.
            if(selectionType == PanelSelectionType.SearchAndSelectFirst)
            {
                UnityEngine.UI.Selectable selectable = challengesMap.GetLastSelectable();

                if(selectable != null)
                {
                    return selectable.gameObject;
                }
            }
            
            return base.GetFirstSelection();
        }
    }
}
