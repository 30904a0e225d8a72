using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mirror;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.TickSystem;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.Map
{
    public class HexMapCamera : MonoBehaviour
    {
        public static HexMapCamera _hexMapCamera;

        [SerializeField] public new Camera camera;
        [SerializeField] private float camMoveThreshhold = 0.1f;
        [SerializeField] private float cameraMapBoundary = 50f;
        [SerializeField] private float stickMinZoom;
        [SerializeField] private float stickMaxZoom;
        [SerializeField] private float swivelMinTilt;
        [SerializeField] private float swivelMaxTilt;
        [SerializeField] private float moveSpeedMinZoom;
        [SerializeField] private float moveSpeedMaxZoom;
        [SerializeField] private float rotationSpeed;
        [SerializeField] private float tiltSpeed;
        [SerializeField] private float resetAnimationTime = .5f;
        [SerializeField] private bool fadeGridOnZoom;

        [Header("Initial Camera Values")] 
        [SerializeField] private float initialZoom = .2f;
        
        [SerializeField] private Transform swivel;
        [SerializeField] private Transform stick;
        [SerializeField] private HexGrid hexGrid;

        [Header("Gamepad Movement")]
        [Tooltip("Activate hex based movement during building instead of free camera move, which can depending on the camera move speed feel sluggish and unprecise for placements. This is still affected by the settings camera move speed and will alter the duration while preserving precise movement.")]
        [SerializeField] private bool hexGamepadMovementOnPreview = true;
        
        [Header("Reset Camera")]
        [SerializeField] private bool animatedReset;
        [SerializeField] private float initialTilt;
        [SerializeField] private float initialRotationAngle;
        [Tooltip("The circle created for the radial navigation. Should be close to the radius of the cell.")]
        [SerializeField] private float circleRadius = 8;
        [Range(0, 1f)] [Tooltip("Stick actuation threshold. Range(0,1)")]
        [SerializeField] private float gamepadNavigationThreshold = .5f;
        [SerializeField] private float gamepadCellMoveDuration = .25f;
        [Tooltip("Different options on how to move to the target in terms of smoothing.")] 
        [SerializeField] private MoveToTargetType moveType = MoveToTargetType.SmoothStep;
        [ConditionalField(nameof(moveType), false, MoveToTargetType.SmoothDamp)]
        [SerializeField] private float smoothDampingLimit = .64f;

        //Gamepad inputs are easier to do infinitly, so add max speed over time for these
        //Also a way to fast traverse long maps
        [SerializeField] private bool enableGamepadSpeedUp = true;
        [ConditionalField(nameof(enableGamepadSpeedUp))]
        [SerializeField] 
        [Tooltip("The time at which it starts to speed up. Below will have no effect.")]
        private float gamepadSpeedUpStartDuration = 1.5f;
        [ConditionalField(nameof(enableGamepadSpeedUp))]
        [SerializeField] 
        [Tooltip("The max time used for the speed up.")]
        private float gamepadSpeedUpEndDuration = 4f;
        [ConditionalField(nameof(enableGamepadSpeedUp))]
        [SerializeField]
        private AnimationCurve gamepadSpeedUpCurve;
        
        [SerializeField] private Transform raycastHelperPlane;
        [SerializeField] private bool applyAxisInversionToHexMovement;

        [Tooltip("Requires a stick input action reference with full range of movement (not normalized).")]
        [SerializeField]
        private InputActionReference radialNavigationReference;
        [Tooltip("Will highlight the moved to target cell and when editor gizmos are active also visualise the radial inputs.")] 
        [SerializeField] private bool showGizmos;
        
        // If the camera rig object is moving
        //Preview can move this too, so only show separate bools
        private bool isAdjustingPosition;
        public bool IsMoving => (isMoving || IsFocussing || IsResetting);
        public bool IsResetting { get; private set; }
        public bool IsFocussing { get; private set; }
        public bool HexMovement => PlayerInput.IsGamepad && hexGamepadMovementOnPreview;

        private bool isMoving => (isAdjustingPosition || isRotating || isZooming || isTilting);

        private bool isRotating;
        private bool isZooming;
        private bool isTilting;
        private float mapSizeX;
        private float mapSizeZ;
        
        //Multipliers to adjust camera speed in settings, only applied on camera reset
        public float CameraMoveMultiplier { get; set; } = 1;
        public float CameraTempMoveMultiplier { get; set; } = 1;
        public float CameraZoomMultiplier { get; set; } = 1;
        public float CameraRotateMultiplier { get; set; } = 1;

        private float zoom;
        private float tilt;
        private float rotationAngle;
        private Material terrainMat;

        private int terrainLayerMask;
        private int raycastHelperLayerMask;
        
        private CameraLockMask cameraLockMask = new CameraLockMask();

        private float speedUpMultiplier = 1f;
        private float speedUpTimer;
        private float lastEvalValue;
        private Coroutine moveToTargetRoutine;
        public Transform GetStick => stick;
        public float ZoomLevel => zoom;
        private void Start() 
        {
            Initialize();
        }

        public void Initialize()
        {
            var terraincoveMask = LayerMask.GetMask(LayerSettings.terrainLayerName, LayerSettings.waterLayerName);
            terrainLayerMask = terraincoveMask;
            raycastHelperLayerMask = LayerMask.GetMask(LayerSettings.raycastHelperLayerName);
            
            _hexMapCamera = this;
            
            cameraLockMask = new CameraLockMask();
            
            try
            {
                if (hexGrid == null)
                {
                    hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();
                }

                if (hexGrid.mapCreationCompleted)
                {
                    Initialize(hexGrid);
                }
                else
                {
                    hexGrid.onMapCreationCompleted += () =>
                    {
                        Initialize(hexGrid);
                    };
                }
            }
            catch (Exception e)
            {
                return;
            }
        }

        public void Initialize(HexGrid hexGrid)
        {
            var mr = this.hexGrid.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < mr.Length; i++)
            {
                if(mr[i].gameObject.name.Contains("Terrain"))
                {
                    terrainMat = mr[i].sharedMaterial;
                    break;
                }
            }

            //Reset camera and children position
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity;
            swivel.localPosition = Vector3.zero;
            swivel.localRotation = Quaternion.identity;
            stick.localPosition = Vector3.zero;
            stick.localRotation = Quaternion.identity;
            
            zoom = initialZoom;
            tilt = initialTilt;
            rotationAngle = initialRotationAngle;

            CameraMoveMultiplier = Settings.CurrentSettings.currentCameraMoveValue;
            CameraZoomMultiplier = Settings.CurrentSettings.currentCameraZoomValue;
            CameraRotateMultiplier = Settings.CurrentSettings.currentCameraRotateValue;

            mapSizeX = this.hexGrid.chunkCountX * 4 * 8.660254f;
            mapSizeZ = this.hexGrid.chunkCountZ * 4 * 10f;

            var initPosition = new Vector3(mapSizeX, 0f, mapSizeZ / 2);
            transform.localPosition = initPosition;

            //We need to run this once, so the values are clamped to the map bounds and values on zoom etc. are set properly
            AdjustZoom(0f);
            AdjustAngle(0f); //same for angle
            
            var helperInitPosition = new Vector3(mapSizeX, 0, mapSizeZ * 1.5f / 2);
            raycastHelperPlane.position = helperInitPosition;
        }

        public void AdjustPosition(Vector2 delta) 
        {
            if (cameraLockMask.IsMoveLocked())
                return; //Don't allow moving when locked
            
            if (IsGamepadBuildmode())
            {
                GamepadSpeedUp();
                StartMoveToAdjacentCellFromCenter();
                return;
            }

            ResetSpeedUp(); //Reset it before moving the camera again

            MoveCamera(delta);
        }

        private void MoveCamera(Vector2 delta)
        {
            delta.x *= CameraMoveMultiplier * CameraTempMoveMultiplier;
            delta.y *= CameraMoveMultiplier * CameraTempMoveMultiplier;
            
            Vector3 direction = transform.localRotation * new Vector3(delta.x, 0f, delta.y).normalized;

            float biggerValue = Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y));
            float damping = Mathf.Lerp(moveSpeedMinZoom, moveSpeedMaxZoom, zoom) * biggerValue * Time.deltaTime;

            Vector3 startPos = transform.localPosition;
            Vector3 targetPos = startPos + direction * damping;
            if (Vector3.Distance(startPos, targetPos) > camMoveThreshhold)
            {
                isAdjustingPosition = true;
                
                transform.localPosition = ClampPosition(targetPos);
            }
            else
            {
                isAdjustingPosition = false;
            }
        }

        private Vector3 ClampPosition(Vector3 position)
        {
            float xMax = mapSizeX * 2f - cameraMapBoundary;
            float xMin = cameraMapBoundary;
            float zMax = mapSizeZ * 1.5f - cameraMapBoundary;
            float zMin = cameraMapBoundary;

            position.x = Mathf.Clamp(position.x, xMin, xMax);
            position.z = Mathf.Clamp(position.z, zMin, zMax);

            return position;
        }

        public void AdjustRotation(float delta) 
        {
            if (cameraLockMask.IsRotationLocked())
                return;
            
            delta *= CameraRotateMultiplier;
            
            isRotating = !(delta == 0);
            isTilting = false; //only one at a time
            rotationAngle += delta * Time.deltaTime * rotationSpeed;

            if (rotationAngle < 0f)
            {
                rotationAngle += 360f;
            }
            else if (rotationAngle >= 360f)
            {
                rotationAngle -= 360f;
            }

            transform.localRotation = Quaternion.Euler(0f, rotationAngle, 0f);
        }

        public void AdjustZoom(float delta, bool ifNotOverUi = false)
        {
            if (cameraLockMask.IsZoomLocked())
                return;

            if (ifNotOverUi && IsMouseOverUI() && !PlayerInput.IsGamepad)
                return;
            
            isZooming = !(delta == 0);
            zoom = Mathf.Clamp01(zoom + delta * CameraZoomMultiplier);

            float viewOffsetAxis = Mathf.Lerp(stickMinZoom, stickMaxZoom, zoom);
            stick.localPosition = new Vector3(0f, 0f, viewOffsetAxis);

            if (terrainMat != null && delta != 0 && fadeGridOnZoom)
            {
                //Calculate using the offset axis and return 1 minus the value for the material,
                //so zoomed in the grid alpha is high, zoomed out it's 0

                float gridOpacity = stick.localPosition.z / stickMinZoom;
                gridOpacity = 1 - gridOpacity;
                terrainMat.SetFloat("_GridTransparency", Mathf.Clamp(gridOpacity - .3f, 0f, 1f));
                
            }
        }

        public void AdjustAngle(float delta)
        {
            if (cameraLockMask.IsAngleLocked())
                return;
            
            delta *= CameraRotateMultiplier;
            
            isTilting = !(delta == 0);
            tilt -= delta * tiltSpeed;
            tilt = Mathf.Clamp(tilt, swivelMinTilt, swivelMaxTilt);
            swivel.localRotation = Quaternion.Euler(tilt, 0f, 0f);
        }

        private bool IsMouseOverUI()
        {
            return EventSystem.current.IsPointerOverGameObject();
        }

        public static void FocusStatic(Vector3 position, float camZoom = -1f)
        {
            _hexMapCamera.Focus(position, camZoom);
        }

        public void Focus(Vector3 position, float camZoom = -1f)
        {
            if (cameraLockMask.HasAnyLock())
                return;
         
            if (IsFocussing)
                return;
            
            RadialPanel.Instance?.Close();
            
            //Snap to the only hex we have looking at by raycast, don't combine with y offset, as this
            //can introduce rounding errors in terms of far distances (very far up on sky island). Handle values
            //on their own.
            
            //We don't set zoom manually, as we may also need to correct the angle to get the correct snapping,
            //so focus on the y coord, raycast, then calculate the new intersection based on y -> angle -> x/z

            Vector3 lookDirection = camera.transform.TransformDirection(Vector3.forward);
            bool validRayDetection = false;
            Vector3 raycastPosition = Vector3.zero;
            
            if (Physics.Raycast(camera.transform.position, lookDirection, out var hit, Mathf.Infinity, terrainLayerMask))
            {
                raycastPosition = hit.point;
                validRayDetection = true;
            }
            else if (Physics.Raycast(camera.transform.position, lookDirection, out hit, Mathf.Infinity, raycastHelperLayerMask))
            {
                //if we dont raycast to the ground, it means that we either have a void layout, or we
                //currently look well above the terrain. Thus we use a helper layer with an
                //infinite size plane thats close to the average height of the terrain (for fast rays).
                raycastPosition = hit.point;
                validRayDetection = true;
            }

            
            if (validRayDetection)
            {
                //use world position of the camera for better results
                var camPos = transform.position;
                camPos.y = raycastPosition.y;
                //Use the world height placementPosition, raycastPosition.y
                //also use the original ray cast, as we're looking at the raycastPosition, important for the angle!
                
                //Now that we have the current x/z position of the focus on teh y axis of the position,
                //check the tilt angle to calculate the new x/z seperately -> 3D triangle

                Vector3 xzOffsetSnap = camPos - raycastPosition;
                
                //angle 
                float yDistance = Mathf.Max(raycastPosition.y, position.y) - Mathf.Min(raycastPosition.y, position.y);
                float xzSpecificAngle = Vector3.Angle(lookDirection, Vector3.down);
                //calculate x/z offset based on new angle
                float currentAxisOffset = yDistance * Mathf.Tan(xzSpecificAngle * Mathf.Deg2Rad);
                
                //Apply the orignal direction back (mouse position), or invert it for "better" snapping precision
                Vector3 xzSnapUpdate = xzOffsetSnap.normalized * currentAxisOffset;
                if (raycastPosition.y > position.y)
                {
                    //if the x/z position we looked at earlier is above the actual snap position, we need
                    //to invert the xz offset, spherically getting to the right position. Any other
                    //direction would lead it to only snap perfectly to small decreases in height, else
                    //it would be way too large
                    xzSnapUpdate *= -1f;
                }

                Vector3 targetPos = position + xzOffsetSnap + xzSnapUpdate;
                targetPos.y = transform.position.y;

                IsFocussing = true;
                TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(MoveCamSmoothToPositionTask(targetPos, camZoom)));
            }
        }
        
        //camZoom of -1 for no adjustment
        public async Task MoveCamToPositionTask(Vector3 position, float camZoom = -1f, float seconds = .5f)
        {
            float moveStepTime = .01f;
            float moveSteps = seconds / moveStepTime;
            
            Vector3 moveStepVector = (position - transform.position) / moveSteps;
            
            float camZoomStep = 0;
            if (camZoom > 0)
            {
                camZoomStep = (camZoom - zoom) / moveSteps;
            }

            for (int i = 0; i < moveSteps; i++)
            {
                AdjustZoom(camZoomStep);
                transform.position += moveStepVector;
                await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(moveStepTime));
            }

            transform.position = position;
            IsFocussing = false;
        }
        
        
        //Lerp version of same function above, recommended to use this version though
        public async Task MoveCamSmoothToPositionTask(Vector3 position, float camZoom = -1f, float seconds = .5f)
        {
            float moveStepTime = .01f;
            float moveSteps = seconds / moveStepTime;
            
            Vector3 initialPosition = transform.position;
            Vector3 targetPosition = position;
            
            float camZoomStep = 0;
            if (camZoom > 0)
            {
                camZoomStep = (camZoom - zoom) / moveSteps;
            }

            for (int i = 0; i < moveSteps; i++)
            {
                float normalizedTime = i / moveSteps;
                float smoothedTime = Mathf.SmoothStep(0,1, normalizedTime);
                AdjustZoom(camZoomStep * smoothedTime);
                transform.position = Vector3.Lerp(initialPosition, targetPosition, smoothedTime);
                await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(moveStepTime));
            }
            
            transform.position = position;
            IsFocussing = false;
        }
        
        public void ResetCamera()
        {
            if (cameraLockMask.HasAnyLock())
                return;

            if (animatedReset)
            {
                if (!IsResetting)
                {
                    RadialPanel.Instance?.Close();
                    StartCoroutine(ResetCameraRoutine());
                }
            }
            else
            {
                zoom = initialZoom;
                tilt = initialTilt;
                rotationAngle = initialRotationAngle;
                AdjustRotation(0f);
                AdjustZoom(0f);
                AdjustAngle(0f);
            }
        }

        private IEnumerator ResetCameraRoutine()
        {
            IsResetting = true;
            
            float timer = 0f;
            float startTilt = tilt;
            float startZoom = zoom;
            float startAngle = rotationAngle;
            //special case for when in the time of reset we pass
            //the 360 degree time -> 0 time
            float endAngle = initialRotationAngle;
            if (rotationAngle > (180 + initialRotationAngle))
            {
                endAngle = 360 + initialRotationAngle;
            }
            
            while (timer < resetAnimationTime)
            {
                //animate the camera back, fire any rotations
                timer += Time.deltaTime;
                var completion = timer / resetAnimationTime;
                zoom = Mathf.Lerp(startZoom, initialZoom, completion);
                tilt = Mathf.Lerp(startTilt, initialTilt, completion);
                rotationAngle = Mathf.Lerp(startAngle, endAngle, completion);
                
                AdjustRotation(0f);
                AdjustZoom(0f);
                AdjustAngle(0f);
                
                yield return null;
            }
            
            rotationAngle = initialRotationAngle;
            AdjustRotation(0f);

            IsResetting = false;
            isAdjustingPosition = false;
            isRotating = false;
            isTilting = false;
        }

        public void LockCamera()
        {
            cameraLockMask = new CameraLockMask();
            cameraLockMask.Lock();
        }
        
        public void LockCamera(CameraLockMask mask)
        {
            cameraLockMask = mask;
        }

        public void UnlockCamera()
        {
            cameraLockMask = new CameraLockMask();
        }

        private bool IsGamepadBuildmode()
        {
            if (hexGamepadMovementOnPreview && PlayerInput.IsGamepad && Game.currentGame != null && 
                Game.currentGame.HasBuildingPreview)
            {
                return true;
            }

            return false;
        }

        private void GamepadSpeedUp()
        {
            if (!enableGamepadSpeedUp)
                return;
            
            //Once we have no input, reset everything to default
            if (GetGamepadInput() == Vector2.zero)
            {
                ResetSpeedUp();
                return;
            }

            if (speedUpTimer > gamepadSpeedUpEndDuration)
            {
                //Once max is reached, actually set it
                if (lastEvalValue < 1)
                {
                    lastEvalValue = 1;
                    SetSpeedMultiplier(lastEvalValue);
                }

                return; //Cap it, don't spin up timer till infinity
            }
            
            speedUpTimer += Time.deltaTime;
            //Once minTime reached, process the value and the value only
            if (speedUpTimer >= gamepadSpeedUpStartDuration)
            {
                var cappedTimer = Mathf.Min(speedUpTimer, gamepadSpeedUpEndDuration);
                
                lastEvalValue = RemapRange(cappedTimer, gamepadSpeedUpStartDuration, gamepadSpeedUpEndDuration, 0, 1);
                SetSpeedMultiplier(lastEvalValue);
            }
        }

        private void SetSpeedMultiplier(float value)
        {
            speedUpMultiplier = gamepadSpeedUpCurve.Evaluate(value);
        }

        private void ResetSpeedUp()
        {
            if (!enableGamepadSpeedUp)
                return;
            
            if (speedUpTimer > 0)
            {
                speedUpTimer = 0;
                speedUpMultiplier = 1;
                lastEvalValue = 0;
            }
        }

        private float RemapRange(float value, float from1, float to1, float from2, float to2)
        {
            return ((value - from1) / (to1 - from1)) * (to2 - from2) + from2;
        }

        private void StartMoveToAdjacentCellFromCenter()
        {
            if (moveToTargetRoutine != null)
                return;
            
            Vector2 radialInput = GetGamepadInput();
            
            //Get the current highlighted center, and then from there calculate the target cell
            var centerHex = GetViewportCenterCell();
            if (hexGrid == null)
            {
                hexGrid = Game.currentGame.hexGrid;
            }

            if (centerHex == null)
            {
                centerHex = GetMapCenterCell(hexGrid);
            }
            
            if(GetAdjacentTargetPosition(radialInput, centerHex, out var position))
            { 
                moveToTargetRoutine = StartCoroutine(MoveToTargetRoutine(position));
            }
        }

        private bool GetAdjacentTargetPosition(Vector2 dirInputValue, HexCell startCell, out Vector3 position)
        {
            position = Vector3.zero;
            
            if (applyAxisInversionToHexMovement)
            {
                //Apply axis inversion
                if (PlayerInput.InvertX)
                {
                    dirInputValue = new Vector2(-dirInputValue.x, dirInputValue.y);
                }

                if (PlayerInput.InvertY)
                {
                    dirInputValue = new Vector2(dirInputValue.x, -dirInputValue.y);
                }
            }
            
            //Transform the input vector to world space before rounding it
            Vector3 worldSpaceDir = Quaternion.AngleAxis(transform.rotation.eulerAngles.y, Vector3.up) * new Vector3(dirInputValue.x, 0, dirInputValue.y);
            dirInputValue = new Vector2(worldSpaceDir.x, worldSpaceDir.z);

            //Store world space hex center
            Vector2 startCellPosition = new Vector2(startCell.WorldPosition.x, startCell.WorldPosition.z);
            
            //Get the radius of the radial input and add it to the center position of the cell
            float circleRadius = this.circleRadius;
            Vector2 normalizedTargetPos = dirInputValue * circleRadius + startCellPosition;
            
            //Normalizedtarget pos being a possible halfway center between neighbours, so define
            //how far away we need to have the input move to be applied
            var distance = Vector2.Distance(startCellPosition, normalizedTargetPos);
            if (distance < (circleRadius * gamepadNavigationThreshold)) 
                return false;
                        
            //Get the position of the transformed radial input to the map, which lets us find the target cell
            //we want to move to
            Vector2 normalizedRadialPos = dirInputValue.normalized * circleRadius + startCellPosition; 
            
            //than from there we get the closest neighbour by using the offsets
            HexCell closestCell = null;
            float distanceToCell = float.PositiveInfinity;
            
            List<HexCoordinates> neighbourCoords = startCell.GetCellCoordsInRange(1);
            for (int i = 0; i < neighbourCoords.Count; i++)
            {
                HexCell c = hexGrid.GetCell(neighbourCoords[i]);
                if (c == null || c == startCell)
                    continue;
                
                float newDist = Vector2.Distance(normalizedRadialPos, new Vector2(c.WorldPosition.x, c.WorldPosition.z));

                if (newDist < distanceToCell)
                {
                    distanceToCell = newDist;
                    closestCell = c;
                }
            }

            if (closestCell == null)
            {
                return false;
            }
            
            position = closestCell.WorldPosition;
            
            return true;
        }
        
        private void OnDrawGizmosSelected()
        {
            if (!showGizmos)
                return;

            if (PlayerInput.IsGamepad && Game.currentGame != null && Game.currentGame.HasBuildingPreview)
            {
                Color oldColor = Gizmos.color;

                HexCell currentCell = GetViewportCenterCell();

                //Draw the center grid position, the radial actuation position and from this the final
                //transformed target position.
                
                Gizmos.DrawWireSphere(currentCell.WorldPosition, this.circleRadius);

                Vector2 actuatedGamePadInput = GetGamepadInput();
                float circleRadius = this.circleRadius;
                Vector2 inputDirPosition = actuatedGamePadInput * circleRadius;
                
                Vector3 currentInputPos = currentCell.WorldPosition + new Vector3(inputDirPosition.x, currentCell.WorldPosition.y, inputDirPosition.y);
                Gizmos.DrawLine(currentCell.WorldPosition, currentInputPos);
                Gizmos.DrawSphere(currentInputPos, 1f);
                
                //now just the position along the circle/border for the closest cell we get
                
                Vector2 normalizedRadialPos = actuatedGamePadInput.normalized * circleRadius; //original radius position

                Vector3 rotatedCirclePoint = currentCell.WorldPosition + new Vector3(normalizedRadialPos.x, currentCell.WorldPosition.y, normalizedRadialPos.y);
                
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(currentCell.WorldPosition, rotatedCirclePoint);
                Gizmos.DrawSphere(rotatedCirclePoint, 1f);
                
                Gizmos.color = oldColor;
            }
        }

        private HexCell GetViewportCenterCell()
        {
            if (Physics.Raycast(camera.ViewportPointToRay(new Vector3(.5f, .5f)), out var hit, Mathf.Infinity, raycastHelperLayerMask))
            {
                return hexGrid.GetCell(hit.point);
            }

            return null;
        }

        private HexCell GetMapCenterCell(HexGrid hexGrid)
        {
            var cells = hexGrid.cells;
            
            float xMax = 0 , zMax = 0;

            foreach (var cell in cells)
            {
                xMax += cell.WorldPosition.x;
                zMax += cell.WorldPosition.z;
            }

            float xCenter = xMax / cells.Length, zCenter = zMax / cells.Length;
            
            return hexGrid.GetCell(new Vector3(xCenter, 0, zCenter));
        }

        private IEnumerator MoveToTargetRoutine(Vector3 target)
        {
            if (showGizmos)
            {
                hexGrid.GetCell(target).Highlight(true, Color.red, true);
            }
            
            isAdjustingPosition = true;
            
            Vector2 start2D = new Vector2(transform.position.x, transform.position.z);
            Vector2 target2D = new Vector2(target.x, target.z);
            
            float duration = gamepadCellMoveDuration / CameraMoveMultiplier * speedUpMultiplier;
            float timer = 0f;
            bool completed = false;
            var velocity = Vector2.zero;
            
            while (!completed)
            {
                timer += Time.deltaTime;

                Vector2 lerpedValue;
                switch (moveType)
                {
                    case MoveToTargetType.SmoothStep:
                        float smoothedX = Mathf.SmoothStep(start2D.x, target2D.x, timer / duration);
                        float smoothedY = Mathf.SmoothStep(start2D.y, target2D.y, timer / duration);
                        
                        lerpedValue = new Vector2(smoothedX, smoothedY);
                        
                        if(timer >= duration)
                        {
                            completed = true;
                        }

                        break;
                    case MoveToTargetType.SmoothDamp:
                        //Use different function, which is smoothdamp, so for each frame and position we change the velocity is modified
                        //Over time it reaches the target position in the given time window
                        lerpedValue = Vector2.SmoothDamp(new Vector2(transform.position.x, transform.position.z), target2D, ref velocity, duration / 2f);
                        
                        if(velocity.sqrMagnitude <= smoothDampingLimit)
                        {
                            completed = true;
                        }
                        
                        break;
                    default:
                        lerpedValue = Vector2.Lerp(start2D, target2D, timer / duration);
                        
                        if(timer >= duration)
                        {
                            completed = true;
                        }
                        
                        break;
                }
                
                transform.position = new Vector3(lerpedValue.x, transform.position.y, lerpedValue.y);
                yield return null;
            }
            moveToTargetRoutine = null;

            isAdjustingPosition = false;

            if (showGizmos)
            {
                hexGrid.GetCell(target).Highlight(false, Color.red, true);
            }
        }

        private Vector2 GetGamepadInput()
        {
            return radialNavigationReference.action.ReadValue<Vector2>();
        }

        public enum MoveToTargetType
        {
            Lerp,
            SmoothStep,
            SmoothDamp
        }
    }
}
