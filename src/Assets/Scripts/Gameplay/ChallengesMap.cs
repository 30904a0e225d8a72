/*
 * Builds a 3D challenge map and lets the player pan the camera across it. CreateChallenges spawns
 * one Challenge3D per playable challenge and decides from highscores which ones are shown and
 * clickable. It then links their toggles for left/right navigation and audio, and draws a line
 * between each pair of neighbours. While the map is active, each Update turns scrolling,
 * right-stick or mouse-drag input into a horizontal camera offset. That offset is clamped between
 * the first and last challenge's x plus the scroll offsets, and a separate timed lerp can glide
 * the camera to a chosen challenge. CreateChallenges has to run before SetActive, because the
 * clamp bounds and the preselected toggle are set there.
 */
using MyBox;
using System;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class ChallengesMap : MonoBehaviour
    {
        [SerializeField]
        private GameObject content;
        /// <summary>
        /// Reference point for SetCameraToSelectedPosition, which reads it whether or not autoFocus
        /// is set; only its x and y take part in the distance check.
        /// </summary>
        [SerializeField]
        [ConditionalField("autoFocus")]
        private Transform center;
        [SerializeField]
        private ToggleGroup challengesToggleGroup;
        [SerializeField]
        private Challenge3D challengePrefab;
        [SerializeField]
        private LineRenderer linePrefab;
        [SerializeField]
        private Vector3 lineOffset;
        [SerializeField]
        private bool autoFocus = true;
        /// <summary>
        /// Focus threshold: with the center at x 0 and a challenge at x 5, the distance is 5 &gt;
        /// 3, so the camera shifts 5 on x; a challenge at x 2 leaves the camera where it is.
        /// </summary>
        [SerializeField]
        [ConditionalField("autoFocus")]
        private float distanceFromCenterToFocus = 3;
        /// <summary>
        /// Each connecting line is pulled back this far at both ends toward the other challenge, so
        /// the line stops short of both objects.
        /// </summary>
        [SerializeField]
        private float lineOffsetFromObjectCenter = 0.5f;
        /// <summary>
        /// When true, a challenge is shown only if every earlier playable challenge has a ranking.
        /// When false, it is shown if the previous one is completed or it is completed itself.
        /// </summary>
        [SerializeField]
        private bool showOnlyWhenAllPreviousUnlocked;
        [SerializeField]
        private bool moveOnlyOnMouseOver;
        [Header("Navigation")]
        [SerializeField]
        private float mouseScrollWheelFactor = -0.01f;
        /// <summary>
        /// Stick x 1 gives 1 * -1 * -0.01 * 13 = 0.13 units of camera x per frame.
        /// </summary>
        [SerializeField]
        private float gamepadScrollingMul = 13;
        [SerializeField]
        [Tooltip("If enabled the camera is moved via right stick and smoothed auto selection will be disabled.")]
        private bool hasRightStickMovement = false;
        [SerializeField]
        [Tooltip("The additional offset from the first challenge position which works as the farthest left base position.")]
        private float leftScrollOffset;
        [SerializeField]
        [Tooltip("The additional offset from the last challenge position which works as the farthest right base position.")]
        private float rightScrollOffset;
        [SerializeField]
        private bool moveHorizontallyOnly = true;
        [SerializeField]
        [Tooltip("Will generate a list based explicit navigation and overwrite the automatic default.")]
        private bool generateNavigationLinks = true;
        [Header("Audio")]
        [SerializeField]
        private List<AudioClip> mapTouchClips;
        [SerializeField]
        private float mapTouchVolume = 1.0f;

        private Vector2 smoothedMapMovement;
        /// <summary>
        /// Used squared as the drag factor, so 0.1 gives 0.01 world units per pixel dragged.
        /// </summary>
        private float mapMoveSpeed = 0.1f;
        private bool isActive;

        private PlayerInput input;
        private Camera camera;
        private Vector3 camStartPosition;
        /// <summary>
        /// Replaced in Awake by the challenge map layer mask; only the raycast in UpdateDragMap
        /// uses it.
        /// </summary>
        private int layerMask = 1 << 10;

        private Toggle lastUnlockedToggle;
        private InputActionReference rightStickMovement;
        /// <summary>
        /// World x of the first and last spawned challenge; both stay 0 if nothing was spawned.
        /// </summary>
        private float leftMaxPosition;
        private float rightMaxPosition;

        /// <summary>
        /// Latch that lets the touch sound play once per press or stick scroll; it is cleared once
        /// both are released.
        /// </summary>
        private bool hasTouchedMap;
        /// <summary>
        /// The previous index is handed back to Helper.RandomRange on every pick.
        /// </summary>
        private int lastPlayedClipIndex;

        /// <summary>
        /// Recomputed from distance in StartSmoothCameraMovement unless fixedSmoothDuration is set.
        /// </summary>
        [SerializeField]
        [ConditionalField("fixedSmoothDuration")]
        [Tooltip("Time used for moving the camera when selecting an element.")]
        private float smoothDuration = 1.0f;

        private Vector3 cameraStartPosition = Vector3.zero;
        private Vector3 cameraTargetPosition = Vector3.zero;
        /// <summary>
        /// Set only by the right-stick path; wheel scrolling never sets it.
        /// </summary>
        private bool isScrolling;
        private bool smoothCameraMovement;
        [Header("Camera Smoothing")]
        [SerializeField]
        [ConditionalField(nameof(fixedSmoothDuration), true)]
        float smoothDistanceMultiplier = 0.33f;
        [SerializeField]
        private bool fixedSmoothDuration;
        private float smoothTimer;

        /// <summary>
        /// Requires a main camera in the scene; its position here becomes the point that SetActive
        /// and resetCamera return to.
        /// </summary>
        private void Awake()
        {
            camera = Camera.main;
            camStartPosition = camera.transform.position;
            layerMask = LayerMask.GetMask(LayerSettings.challengeMapLayerName);

            // The stick action is fetched only under this flag, and UpdateScrolling checks the
            // same flag before reading it.
            if (hasRightStickMovement)
            {
                rightStickMovement = InputActionReferencehelper.GetCameraMoveAction();
            }
        }

        private void Update()
        {
            if (isActive)
            {
                // Manual movement runs first; while a glide is in progress,
                // UpdateSmoothCameraMovement then overwrites the camera x every frame.
                CalculateMapMovement();
                UpdateSmoothCameraMovement();
            }
        }

        /// <summary>
        /// Turns the map and per-frame input on or off, resetting the camera to its start position
        /// when turning on.
        /// </summary>
        public void SetActive(bool activate = true)
        {
            isActive = activate;
            content.SetActive(activate);
            if (activate)
            {
                camera.transform.position = camStartPosition;
            }

            // This runs on deactivate too, so the preselected toggle is switched on again either
            // way; the focus offset is added to the current camera position.
            if (lastUnlockedToggle != null)
            {
                lastUnlockedToggle.isOn = true;
                if (autoFocus)
                {
                    SetCameraToSelectedPosition(lastUnlockedToggle.transform.position);
                }
            }
        }

        public void CreateChallenges(HighscoreData highscores, Action<Challenge3D> onChallengeSelected, Selectable upSelectable, Selectable downSelectable)
        {
            List<Toggle> challengeToggles = new List<Toggle>();
            List<Challenge> challenges = GameManager.GetChallenges();
            List<Vector3> positions = new List<Vector3>();
            // Both flags start true, so the first playable challenge is always shown.
            bool isPreviousUnlocked = true;
            bool isPreviousPlayed = true;

            int firstUncompletedChallenge = -1;
            for (int i = 0; i < challenges.Count; i++)
            {
                Challenge challenge = challenges[i];
                // Non-playable challenges get no object, toggle, navigation link or line, so every
                // list below covers playable challenges only.
                bool isPlayable = challenge.IsPlayable;
                if (isPlayable)
                {
                    ChallengeEntryData highscoreData = highscores.GetHighscoreDataChallenge(challenge.ChallengeData.challengeId);
                    // The 2D menu position lies on the ground plane: (3, 2) becomes local (3, 0,
                    // 2).
                    Vector3 menuPosition = new Vector3(challenge.MenuPosition.x, 0, challenge.MenuPosition.y);
                    var challenge3d = Instantiate(challengePrefab, challengesToggleGroup.transform);
                    challenge3d.transform.localPosition = menuPosition;
                    challenge3d.Initialize(challenge, highscoreData, onChallengeSelected);
                    challenge3d.Toggle.group = challengesToggleGroup;
                    // Read after localPosition is set, so it holds the world position used for
                    // lines and bounds.
                    positions.Add(challenge3d.transform.position);
                    challengeToggles.Add(challenge3d.Toggle);

                    bool isCompleted = highscoreData != null && highscoreData.ranking != Configs.MapRanking.None;
                    bool enableToggleVisuals = false;
                    if (showOnlyWhenAllPreviousUnlocked)
                    {
                        enableToggleVisuals = isPreviousUnlocked;
                    }
                    else if (!showOnlyWhenAllPreviousUnlocked)
                    {
                        // Example: with A completed and B not, B is shown because A was completed;
                        // C is then shown only if C itself is completed.
                        enableToggleVisuals = (isPreviousPlayed || isCompleted);
                    }

                    challenge3d.SetState(isPlayable, enableToggleVisuals);
                    challenge3d.Toggle.interactable = isPlayable && enableToggleVisuals;
                    // All toggles start off, so only the toggle picked below ends up selected.
                    challenge3d.Toggle.isOn = false;

                    // Stores an index into challengeToggles, not into challenges, because skipped
                    // challenges are not counted.
                    if (!isCompleted && firstUncompletedChallenge == -1)
                    {
                        firstUncompletedChallenge = challengeToggles.Count - 1;
                    }

                    // Once any playable challenge lacks a ranking, this stays false for all later
                    // ones.
                    isPreviousUnlocked = isPreviousUnlocked && highscoreData != null && highscoreData.ranking != Configs.MapRanking.None;
                    isPreviousPlayed = isCompleted;
                }
            }

            if (positions.Count > 0)
            {
                // Bounds come from list order, not from the smallest and largest x.
                leftMaxPosition = positions[0].x;
                rightMaxPosition = positions[positions.Count - 1].x;
            }
            // When every challenge is completed, the first one is preselected.
            if (firstUncompletedChallenge < 0)
            {
                firstUncompletedChallenge = 0;
            }
            if (challengeToggles.Count > 0)
            {
                lastUnlockedToggle = challengeToggles[firstUncompletedChallenge];
                lastUnlockedToggle.isOn = true;
            }

            for (int i = 0; i < challengeToggles.Count; i++)
            {
                // Up and down always lead to the given selectables; the first toggle has no left
                // link and the last has no right link.
                if (generateNavigationLinks)
                {
                    Navigation navigation = Navigation.defaultNavigation;
                    navigation.mode = Navigation.Mode.Explicit;
                    navigation.selectOnUp = upSelectable;
                    navigation.selectOnDown = downSelectable;
                    if (i - 1 >= 0)
                    {
                        navigation.selectOnLeft = challengeToggles[i - 1];
                    }
                    if (i + 1 < challengeToggles.Count)
                    {
                        navigation.selectOnRight = challengeToggles[i + 1];
                    }
                    challengeToggles[i].navigation = navigation;
                }

                //Link Audio
                AudioTrigger trigger = challengeToggles[i].gameObject.GetComponent<AudioTrigger>();
                // Toggles without an AudioTrigger get no audio listener.
                if (trigger)
                {
                    challengeToggles[i].onValueChanged.AddListener(trigger.TriggerToggleAudio);
                }
            }

            DrawLines(positions);
        }

        /// <summary>
        /// Returns null before CreateChallenges runs or when no challenge is playable.
        /// </summary>
        public Selectable GetLastSelectable()
        {
            return lastUnlockedToggle;
        }

        /// <summary>
        /// Draws count-1 lines between consecutive positions; zero or one position draws nothing.
        /// </summary>
        private void DrawLines(List<Vector3> challengeToggle)
        {
            for (int i = 1; i < challengeToggle.Count; i++)
            {
                // Unit vector from the current challenge back to the previous one. For neighbours
                // at x 0 and x 4, this is (-1,0,0), so the line runs from x 0.5 to x 3.5.
                var direction = (challengeToggle[i - 1] - challengeToggle[i]).normalized;
                var startPosition = challengeToggle[i - 1] + lineOffset - direction * lineOffsetFromObjectCenter;
                var endPosition = challengeToggle[i] + lineOffset + direction * lineOffsetFromObjectCenter;

                LineRenderer line = Instantiate(linePrefab, challengesToggleGroup.transform);
                line.transform.position = startPosition;
                line.SetPosition(0, startPosition);
                line.SetPosition(1, endPosition);
            }
        }

        /// <summary>
        /// Scroll input takes priority, because UpdateDragMap only looks at the mouse when the
        /// scroll offset is zero.
        /// </summary>
        private void CalculateMapMovement()
        {
            Vector3 mapMoveVector = Vector3.zero;
            mapMoveVector = UpdateScrolling();
            mapMoveVector = UpdateDragMap(mapMoveVector);
            UpdateMoveMap(mapMoveVector);
        }

        private Vector3 UpdateScrolling()
        {
            Vector2 scrollWheelValue = PlayerInput.MouseScrollWheelValue;

            // The stick is used only when enabled, when a gamepad is active and when it is off
            // centre; otherwise the wheel is checked.
            if (hasRightStickMovement && PlayerInput.IsGamepad && rightStickMovement.action.ReadValue<Vector2>() != Vector2.zero)
            {
                SetScrolling();
                return new Vector3(rightStickMovement.action.ReadValue<Vector2>().x * -1 * mouseScrollWheelFactor * gamepadScrollingMul, 0, 0);
            }
            else if (scrollWheelValue != Vector2.zero)
            {
                return new Vector3(scrollWheelValue.y * mouseScrollWheelFactor, 0, 0);
            }
            else
            {
                // Clearing the flag with no input lets TouchMapOnce release its latch.
                isScrolling = false;
                return Vector3.zero;
            }
        }
        private void SetScrolling()
        {
            isScrolling = true;
            TouchMapOnce();
        }

        /// <summary>
        /// Compares x and y only, then moves the camera by the x difference alone, since z is
        /// zeroed and y is dropped. This move is not clamped to the scroll bounds.
        /// </summary>
        public void SetCameraToSelectedPosition(Vector3 selectedPosition, bool resetCamera = false)
        {
            if (resetCamera)
            {
                camera.transform.position = camStartPosition;
            }

            Vector3 mapCenter = center.position;
            mapCenter.z = 0;
            selectedPosition.z = 0;

            if (Vector3.Distance(mapCenter, selectedPosition) > distanceFromCenterToFocus)
            {
                Vector3 moveOffset = selectedPosition - mapCenter;
                moveOffset.y = 0;
                camera.transform.position += moveOffset;
            }
        }

        /// <summary>
        /// Does nothing when right-stick movement is on; otherwise it glides only the camera's x,
        /// keeping y and z.
        /// </summary>
        public void StartSmoothCameraMovement(Vector3 selectedPosition)
        {
            if (hasRightStickMovement)
                return;

            smoothCameraMovement = true;

            cameraStartPosition = camera.transform.position;
            cameraTargetPosition = selectedPosition;
            cameraTargetPosition.y = cameraStartPosition.y;
            cameraTargetPosition.z = cameraStartPosition.z;

            smoothTimer = 0;
            if (!fixedSmoothDuration)
            {
                smoothDuration = Vector3.Distance(cameraStartPosition, cameraTargetPosition) * smoothDistanceMultiplier;
            }
        }

        private void UpdateSmoothCameraMovement()
        {
            if (!smoothCameraMovement)
            {
                return;
            }

            smoothTimer += Time.deltaTime;
            // Lerp clamps t to 0..1, so the camera stops at the target; the result is clamped to
            // the same bounds as manual movement.
            float xPos = Mathf.Clamp(Mathf.Lerp(cameraStartPosition.x, cameraTargetPosition.x, smoothTimer / smoothDuration), leftMaxPosition + leftScrollOffset, rightMaxPosition + rightScrollOffset);
            camera.transform.position = new Vector3(xPos, cameraTargetPosition.y, cameraTargetPosition.z);
            if (smoothTimer >= smoothDuration)
            {
                smoothCameraMovement = false;
            }

        }

        /// <summary>
        /// When no scroll offset arrived, this turns a held mouse drag into the per-frame movement
        /// since the last frame. Dragging 50 px right gives -50 * 0.01 = -0.5 on x.
        /// </summary>
        private Vector3 UpdateDragMap(Vector3 moveOffset)
        {
            if (moveOffset == Vector3.zero)
            {
                Vector2 mousePosition = PlayerInput.MousePosition;
                Ray ray = camera.ScreenPointToRay(mousePosition);

                // The raycast hit itself is discarded; it only decides whether the pointer is over
                // the map layer.
                if (!moveOnlyOnMouseOver || Physics.Raycast(ray, out var _, Mathf.Infinity, layerMask))
                {
                    Vector2 velocity = Vector2.zero;
                    smoothedMapMovement = Vector2.SmoothDamp(smoothedMapMovement, mousePosition, ref velocity, mapMoveSpeed);

                    // Also called without a press, so the touch latch can be released.
                    TouchMapOnce();
                    Vector2 movementOffsetSmoothed = new Vector2();
                    if (PlayerInput.IsMouseDown)
                    {
                        movementOffsetSmoothed.x = (PlayerInput.MouseDownPosition.x - mousePosition.x) * mapMoveSpeed * mapMoveSpeed;
                        movementOffsetSmoothed.y = (PlayerInput.MouseDownPosition.y - mousePosition.y) * mapMoveSpeed * mapMoveSpeed;
                        // Moving the reference point to the current mouse position makes the next
                        // frame measure only new movement.
                        PlayerInput.MouseDownPosition = mousePosition;
                    }

                    if (moveHorizontallyOnly)
                    {
                        return new Vector3(movementOffsetSmoothed.x, 0, 0);
                    }
                    else
                    {
                        // Screen y drag maps to world z.
                        return new Vector3(movementOffsetSmoothed.x, 0, movementOffsetSmoothed.y);
                    }
                }
            }

            return moveOffset;
        }

        /// <summary>
        /// Only x is clamped; y and z take the offset as is.
        /// </summary>
        private void UpdateMoveMap(Vector3 moveOffset)
        {
            if (moveOffset != Vector3.zero)
            {
                var cameraPlusOffset = camera.transform.position + moveOffset;
                var clampedCameraPosition = new Vector3(Mathf.Clamp(cameraPlusOffset.x, leftMaxPosition + leftScrollOffset, rightMaxPosition + rightScrollOffset), cameraPlusOffset.y, cameraPlusOffset.z);
                camera.transform.position = clampedCameraPosition;
            }
        }

        private void TouchMapOnce()
        {
            // Plays one random clip per press or stick scroll, at a pitch between 0.9 and 1.05.
            if (!hasTouchedMap && (PlayerInput.IsMouseDown || isScrolling))
            {
                hasTouchedMap = true;
                lastPlayedClipIndex = Helper.RandomRange(0, mapTouchClips.Count, lastPlayedClipIndex);
                AudioClip clip = mapTouchClips[lastPlayedClipIndex];
                float pitch = Helper.RandomRange(0.9f, 1.05f);
                AudioSystem.Spawn2DSourceOneShot(clip, mapTouchVolume, AudioChannel.SFX, pitch);
            }
            else if (hasTouchedMap && !PlayerInput.IsMouseDown && !isScrolling)
            {
                hasTouchedMap = false;
            }
        }
    }
}
