/*
 * Runs a radial context menu opened over a hex cell. One content group is chosen by type, its
 * buttons are refreshed for that cell, the panel moves to a screen point and the cell is
 * highlighted; Close removes the highlight and forgets the cell. With a mouse the menu closes once
 * the cursor leaves a circle around the panel centre, and with a gamepad the stick direction picks
 * a button on the menu's ring. OnStateEnter and OnstateExit must come in pairs, because they lock
 * and unlock the camera for gamepads, subscribe and unsubscribe the device handler, and swap
 * SelectionManager's navigation.
 */
using System;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.UI
{
    public class RadialPanel : Panel, IUiPanelState
    {
		[Range(0, 1)][Tooltip("Defines the percentage of the actuation radius that will be ignored, to reduce snapping and unprecise input changes. Everything above is valid.")]
		[SerializeField] private float navigationThreshold = 0.7f;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy; Instance searches the scene only while this is
		/// null.
		/// </summary>
		private static RadialPanel instance;

		[SerializeField] private Canvas canvas;

		[SerializeField]
		[Tooltip("Optional, assign a rect that defines the RADIAL mouse boundaries (panel is hidden when cursor is outside of this)")]
		private RectTransform mouseBoundariesRect;

		[Header("Content")]
		[SerializeField] private MenuContent[] menuContents = null;
		/// <summary>
		/// Null until the first UpdateContent; if no group matches a type, it keeps the previous
		/// group.
		/// </summary>
		private MenuContent currentMenuContent = null;

		[Header("Camera Lock")]
		[SerializeField] private CameraLockMask cameraLockMask = 0;

		[Header("Navigation")]
		[SerializeField] [Tooltip("When enabled it will check if the selection is inside of the element otherwise it uses a distance approximation.")]
		private bool preciseNavigation = false;

		[Header("Debug")]
		[SerializeField] private bool debug = false;
		[SerializeField] private RectTransform debugNavigationPoint;

		public static RadialPanel Instance
		{
			get
			{
				if(instance == null)
				{
					instance = FindObjectOfType<RadialPanel>();
				}
				return instance;
			}
		}

		private RectTransform rect;
		/// <summary>
		/// Half the boundary width in screen pixels; for example, width 400 at canvas scale 1.5
		/// gives 300.
		/// </summary>
		private float hideMouseOffsetFromCenter;
		private HexCell cell;
		public HexCell HexCell
		{
			get { return cell; }
		}


		private InputActionReference radialNavigationReference;
		public RadialMenuContentType contentType
		{
			get
			{
				if (currentMenuContent != null) return currentMenuContent.Type;
				else return RadialMenuContentType.NONE;
			}
		}
		#region initialization
		private void Awake()
		{
			// Assigned unconditionally, so the last panel to wake becomes the instance;
			// debugNavigationPoint has to be assigned because it is dereferenced here.
			instance = this;
			if(rect == null)
			{
				rect = gameObject.GetComponent<RectTransform>();
			}
			InitializeContent();
			InitializeNavigation();

			debugNavigationPoint.gameObject.SetActive(debug);
		}

		private void InitializeContent()
		{
			for (int i = 0; i < menuContents.Length; i++)
			{
				menuContents[i].Initialize(this);
			}
		}
		private void InitializeNavigation()
		{
			if (radialNavigationReference == null)
			{
				radialNavigationReference = SelectionManager.GetRadialNavigation();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			instance = null;
		}

		public override void Start()
		{
			base.Start();

			UpdateHideMouseOffsetFromCenter();
		}

		private void Update()
		{
			if (isActive) CheckMousePositionToClose();
		}

		private void UpdateHideMouseOffsetFromCenter()
		{
			// For a gamepad the radius keeps its old value, and the mouse close check also returns
			// early for gamepads.
			if (PlayerInput.IsGamepad) return;

			if(mouseBoundariesRect != null)
			{
				// The optional boundary rect takes precedence over the panel's own rect, so the
				// close circle can differ from the visible menu.
				hideMouseOffsetFromCenter = ((mouseBoundariesRect.sizeDelta.x / 2f) * canvas.scaleFactor);
			}
			else if(rect != null)
			{
				hideMouseOffsetFromCenter = ((rect.sizeDelta.x / 2f) * canvas.scaleFactor);
			}
		}

		#endregion

		#region panel activation
		/// <summary>
		/// Toggle the Radial Menu and show the content for a RadialMenuContentType
		/// </summary>
		public void Toggle(HexCell cell, Vector2 mousePosition, RadialMenuContentType contentType)
		{
			if (isActive)
			{
				Close();
			}
			else
            {
				Open(cell, mousePosition, contentType);
			}
		}

		/// <summary>
		/// Open the Menu at a specific position and show the content for a specific RadialMenuContentType
		/// </summary>
		public void Open(HexCell cell, Vector2 mousePosition, RadialMenuContentType contentType)
		{
			// After the CanOpen check, a null cell makes this overload do nothing.
			if (!CanOpen()) return;

			//save cell
			if (cell != null)
            {
				UpdateHideMouseOffsetFromCenter();

				// The cell has to be stored before UpdateContent and OpenAtPosition, because the
				// buttons are refreshed for it and OpenAtPosition highlights it.
				this.cell = cell;

                MapMarkerPanelVertical.Instance.DeselectAllMarkerButtons();

				UpdateContent(contentType);
				OpenAtPosition(mousePosition);
			}
		}

		/// <summary>
		/// Open the Menu at a specific cell and show the content for a specific RadialMenuContentType
		/// </summary>
		public void Open(HexCell cell, RadialMenuContentType contentType)
		{
			if (!CanOpen()) return;
			if (cell == null) return;

			UpdateHideMouseOffsetFromCenter();

			this.cell = cell;

			MapMarkerPanelVertical.Instance.DeselectAllMarkerButtons();

			UpdateContent(contentType);
			// The cell's world position is projected with the main camera, and the depth component
			// is dropped when it becomes a Vector2.
			OpenAtPosition(Camera.main.WorldToScreenPoint(cell.WorldPosition));
		}

		/// <summary>
		/// Swaps the visible group in place, with no CanOpen check and no move; the buttons are
		/// refreshed for whichever cell is already stored.
		/// </summary>
		public void OpenContent(RadialMenuContentType contentType)
		{
			UpdateHideMouseOffsetFromCenter();

			MapMarkerPanelVertical.Instance.DeselectAllMarkerButtons();

			UpdateContent(contentType);
		}

		private void UpdateContent(RadialMenuContentType contentType)
		{
			if (menuContents == null) return;

			// Every group of the requested type is enabled and all others are hidden; if several
			// share a type, the last one becomes current.
			for (int i = 0; i < menuContents.Length; i++)
			{
				if (menuContents[i].IsType(contentType))
				{
					currentMenuContent = menuContents[i];
					menuContents[i].EnableContent(cell);
				}
				else
				{
					menuContents[i].DisableContent();
				}
			}
		}

		private void OpenAtPosition(Vector2 screenPosition)
		{
			rect.position = screenPosition;
			SetContentActive(true);
			cell.Highlight(true, Configurations._configs.buildingPreviewSettings.colorPreviewMarker, true);
		}

		/// <summary>
		/// Close the Menu
		/// </summary>
		public void Close()
		{
			if (isActive == true)
			{
				SetContentActive(false);

				if(cell != null)
                {
					// Turning the highlight off with transparent white clears the marker set in
					// OpenAtPosition.
					cell.Highlight(false, new Color(1f,1f,1f,0f), true);
					cell = null;
				}
			}
		}

		/// <summary>
		/// Close the Menu when the Mouse is not in the element (only for Mouse - Input)
		/// </summary>
		private void CheckMousePositionToClose()
		{
			if (PlayerInput.IsGamepad) return;

			Vector2 mousePosition = PlayerInput.MousePosition;

			// For example, with the panel at (500, 300) and radius 300, a cursor at (850, 300) is
			// 350 away and closes the menu.
			if (Vector2.Distance(rect.position, mousePosition) > hideMouseOffsetFromCenter)
			{
				Close();
			}
		}
		#endregion

		#region input
		public void OnStateEnter()
		{

			if (PlayerInput.IsGamepad)
			{
				HexMapCamera._hexMapCamera.LockCamera(cameraLockMask);
			}
            
			PlayerInput.onControlsChanged += OnControlsChangedWhileActive;

			// RadialNavigation sets the selection itself while the panel is active, so
			// SelectionManager is given null navigation until exit restores the default.
			SelectionManager.SetNavigation(null);
		}

		public void OnStateUpdate()
		{
			CheckMousePositionToClose();
			RadialNavigation();
		}


		public void OnstateExit()
		{

			if (PlayerInput.IsGamepad)
			{
				HexMapCamera._hexMapCamera.UnlockCamera();
			}

            PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;

			SelectionManager.SetToDefaultNavigation();
		}

		/// <summary>
		/// Keeps the camera lock in step with the device if the player switches input while the
		/// menu is open.
		/// </summary>
		private void OnControlsChangedWhileActive(string device)
        {
            if (PlayerInput.IsGamepad)
            {
				HexMapCamera._hexMapCamera.LockCamera(cameraLockMask);
            }
            else
            {
				HexMapCamera._hexMapCamera.UnlockCamera();
			}
        }

		/// <summary>
		/// Receive Navigation Information and Select corresponding button in content
		/// </summary>
		private void RadialNavigation()
		{
			if (PlayerInput.IsKeyboard) return;
			if(!currentMenuContent.HasSelectables)
            {
				Debug.LogWarning(name + " has content with no selectables");
				return;
            }

			//collect data
			Transform rem_pivotPoint = currentMenuContent.Pivot;
			Vector2 rem_Navigation = radialNavigationReference.action.ReadValue<Vector2>();
			IRadialMenuButton[] rem_RadialMenuButtons = currentMenuContent.RadialMenuButtons;

			if (rem_Navigation == Vector2.zero)
				return;

			Vector2 rem_pivotPoint2 = rem_pivotPoint.position;
			UnityEngine.UI.Selectable rem_bestSelectable = null;

			//setup radial distance
			float rem_shortestDistanceToButton = Mathf.Infinity;

			//calculate radial distance
			float rem_distanceActation = Vector2.Distance(rem_pivotPoint2, rem_RadialMenuButtons[0].Hitbox.transform.position);

			//navigation point (radial (threshold))
			Vector2 rem_navigationVector = (rem_Navigation * rem_distanceActation) + rem_pivotPoint2;

			//threshold check
			if(Vector2.Distance(rem_pivotPoint2, rem_navigationVector) < rem_distanceActation * navigationThreshold)
            {
				if(debug) Debug.Log(this.name + " Threshold - Distance: " + string.Format("{0} ", Vector2.Distance(rem_pivotPoint2, rem_navigationVector)) + string.Format("MaxDistance: {0}", rem_distanceActation * navigationThreshold));
				return;
			}
			
			//normalized radial navigation
			Vector2 rem_normilzed = (rem_Navigation.normalized * rem_distanceActation) + rem_pivotPoint2;

			if(debug) debugNavigationPoint.position = rem_normilzed;

			for (int i = 0; i < rem_RadialMenuButtons.Length; i++)
			{
				if (rem_RadialMenuButtons[i].IsInteractable)
				{
					// Precise mode takes the first interactable button whose hitbox contains the
					// point; otherwise the interactable hitbox with the nearest centre wins.
					if(preciseNavigation)
                    {
						//is navigation point in hit rect
						if(RectTransformUtility.RectangleContainsScreenPoint(rem_RadialMenuButtons[i].Hitbox.rectTransform, rem_normilzed))
                        {
							rem_bestSelectable = rem_RadialMenuButtons[i].Button;
							break;
                        }
                    }
					else
                    {
						//approximation (distance)
						float rem_distanceMouseToObject = Vector2.Distance(rem_normilzed, rem_RadialMenuButtons[i].Hitbox.transform.position);

						if (rem_distanceMouseToObject < rem_shortestDistanceToButton)
						{
							rem_shortestDistanceToButton = rem_distanceMouseToObject;
							rem_bestSelectable = rem_RadialMenuButtons[i].Button;
						}
					}
				}
			}

			//closest button is only selected
			if (rem_bestSelectable != null)
			{
				SelectionManager.Selection = rem_bestSelectable.gameObject;
			}
		}
		#endregion

		/// <summary>
		/// RadialmenuContent (pivot, active/inactive, buttons) ("MenuContent")
		/// </summary>
		[Serializable]
		private sealed class MenuContent
		{
			/// <summary>
			/// Its active state shows or hides this group, and its transform is the pivot that
			/// stick directions are measured from.
			/// </summary>
			[SerializeField] private GameObject container;

			[SerializeField] private RadialMenuContentType type = RadialMenuContentType.Marker;

			private RadialPanel panel;
			/// <summary>
			/// Fetched once, on the first EnableContent, from the children active at that moment,
			/// then cached; buttons added later are not picked up.
			/// </summary>
			private IRadialMenuButton[] radialMenuButtons;

			public Transform Pivot
			{
				get { return container.transform; }
			}
			public IRadialMenuButton[] RadialMenuButtons
			{
				get { return radialMenuButtons; }
			}

			public bool HasSelectables
			{
				get { return radialMenuButtons != null && radialMenuButtons.Length > 0; }
			}

			public RadialMenuContentType Type
			{
				get { return type; }
			}

			public void Initialize(RadialPanel panel)
			{
				this.panel = panel;
			}

			public void EnableContent(HexCell cell)
			{
				if (!container.activeSelf)
				{
					container.SetActive(true);
				}
				// Buttons are looked up after the container is activated, so its children can be
				// active in the search; InitializeAsRadial runs once per button, while
				// UpdateButtons runs on every enable.
				if (radialMenuButtons == null)
				{
					radialMenuButtons = container.GetComponentsInChildren<IRadialMenuButton>();
					InitializeButtons();
				}
				UpdateButtons(cell);
			}
			public void DisableContent()
			{
				if (container.activeSelf)
				{
					container.SetActive(false);
				}
			}

			public bool IsType(RadialMenuContentType type)
			{
				return this.type == type;
			}

			private void InitializeButtons()
			{
				for (int i = 0; i < radialMenuButtons.Length; i++)
				{
					radialMenuButtons[i].InitializeAsRadial(null);
				}
			}

			private void UpdateButtons(HexCell cell)
			{
				for (int i = 0; i < radialMenuButtons.Length; i++)
				{
					radialMenuButtons[i].UpdateButtons(cell);
				}
			}
		}
    }
}
