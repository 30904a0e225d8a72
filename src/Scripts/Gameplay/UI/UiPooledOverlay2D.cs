/*
 * Pools 2D UI elements that follow world positions in screen space. The pool is prefilled with
 * startPoolAmount elements; callers then fill it by index, with TryUpdateElementAtIndex reusing an
 * active slot or activating a new one, and DisableActiveElementAfterIndex returning the surplus to
 * the inactive queue. Screen positions come from the main camera's WorldToScreenPoint and are
 * recomputed on enable, whenever an element is shown, and every frame while the map camera moves.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
	public class UiPooledOverlay2D : MapOverlay
	{
		[SerializeField] int sortOrder = 1;
		[SerializeField] int startPoolAmount = 16;
		[SerializeField] GameObject canvasPrefab;
		[SerializeField] GameObject elementPrefab;

		protected Canvas canvas;
		protected Transform canvasTransform;
		protected CanvasGroup canvasGroup;
		protected Camera mainCamera;
		HexMapCamera hexMapCamera;

		/// <summary>
		/// Elements move between this queue and the active list; none are destroyed here.
		/// </summary>
		Queue<IOverlayElement> inactiveElements = new Queue<IOverlayElement>();
		List<IOverlayElement> activeElements = new List<IOverlayElement>();

		public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
		{
			// New collections drop any elements held from an earlier call.
			inactiveElements = new Queue<IOverlayElement>();
			activeElements = new List<IOverlayElement>();
			base.CreateOverlay(parent, buttonContainer);
			CreateCanvas();
			// References are set before CreateElements because InitializeElement positions
			// elements with mainCamera.
			SetReferences();
			CreateElements();
			TryActivateByDefault();
		}

		public override void OnOverlayEnable()
		{
			if (IsHidden) { return; }
			base.OnOverlayEnable();
			canvas.enabled = true;
			// Positions are refreshed at once, since Update only refreshes them while the map
			// camera moves.
			OnUpdate();
		}

		public override void OnOverlayDisable()
		{
			if (IsHidden) { return; }
			base.OnOverlayDisable();
			canvas.enabled = false;
		}

		public override void Hide(bool state)
		{
			base.Hide(state);
			if (IsActive)
			{
				canvas.gameObject.SetActive(!state);
			}
		}

		private void SetReferences()
		{
			mainCamera = Camera.main;
			hexMapCamera = HexMapCamera._hexMapCamera;
		}

		private void CreateCanvas()
		{
			canvas = Instantiate(canvasPrefab, Parent).GetComponent<Canvas>();
			canvas.sortingOrder = sortOrder;
			canvas.name = $"Canvas - {GetOverlayName}";

			canvasGroup = canvas.GetComponent<CanvasGroup>();
			canvasTransform = canvas.transform;
		}

		private IOverlayElement CreateUiElement()
		{
			return Instantiate(elementPrefab, canvasTransform).GetComponent<IOverlayElement>();
		}

		protected virtual void CreateElements()
		{
			for (int i = 0; i < startPoolAmount; i++)
			{
				IOverlayElement overlayHexCell = CreateUiElement();
				inactiveElements.Enqueue(overlayHexCell);
				// Each prefilled element receives its creation index 0 to startPoolAmount - 1.
				InitializeElement(overlayHexCell, i);
			}
		}

		protected virtual void InitializeElement(IOverlayElement overlayElement, int creationIndex)
		{
			overlayElement.Initialize(creationIndex);
			SetCellPosition(overlayElement);
		}

		protected void AddActiveElement(IOverlayElement element)
		{
			activeElements.Add(element);
		}

		protected void RemoveActiveElementAtIndex(int index)
		{
			activeElements.RemoveAt(index);
		}

		public IOverlayElement TryUpdateElementAtIndex(int index, int dataIndex)
		{
			//Step through current active hexcells
			if (index < activeElements.Count)
			{
				// Example: with 3 active elements, indices 0 to 2 reuse slots, and indices 3 and 4
				// activate new ones. Any index at or past the active count appends to the end, so
				// indices are expected to rise from 0.
				IOverlayElement overlayCell = activeElements[index];
				overlayCell.Show(true, dataIndex);
				SetCellPosition(overlayCell);
				return overlayCell;
			}
			//Add new hex cells to fill the active set

			return ActivateElement(dataIndex);
		}

		public IOverlayElement ActivateElement(int elementIndex)
		{
			IOverlayElement overlayCell = DequeueElement();
			AddActiveElement(overlayCell);
			overlayCell.Show(true, elementIndex);
			SetCellPosition(overlayCell);
			return overlayCell;
		}

		private IOverlayElement DequeueElement()
		{
			if (inactiveElements.Count == 0)
			{
				IOverlayElement overlayCell = CreateUiElement();
				// The pool grows when empty; the new element's creation index is the current
				// active count, for example 16 when all 16 prefilled elements are active.
				InitializeElement(overlayCell, activeElements.Count);
				return overlayCell;
			}
			return inactiveElements.Dequeue();
		}

		public void DisableActiveElementAfterIndex(int index)
		{
			// Index -1 returns every active element to the pool; anything below -1 does nothing.
			// The loop runs from last to first so RemoveAt does not shift entries still to be
			// visited. Example: 5 active and index 1 returns entries 4, 3 and 2.
			if (index < -1) { return; }

			//Step through current non active hexcells from last to first
			for (int i = activeElements.Count - 1; i > index; i--)
			{
				//Deactivate hex cell object
				activeElements[i].Show(false);

				//Move the hexcell object to the inactive list
				inactiveElements.Enqueue(activeElements[i]);

				//Remove the hexcell object from the active list
				RemoveActiveElementAtIndex(i);
			}
		}

		/// <summary>
		/// Returns every active element to the inactive queue, walking backwards so removal by
		/// index stays valid.
		/// </summary>
		public virtual void DeactivateAll()
		{
			//Step through current non active hexcells from last to first
			for (int i = activeElements.Count - 1; i >= 0; i--)
			{
				//Deactivate hex cell object
				activeElements[i].Show(false);

				//Move the hexcell object to the inactive list
				inactiveElements.Enqueue(activeElements[i]);

				//Remove the hexcell object from the active list
				RemoveActiveElementAtIndex(i);
			}
		}

		private void Update()
		{
			// Positions are recomputed each frame only while the overlay is active and the map
			// camera reports movement.
			OnUpdate(IsActive && hexMapCamera.IsMoving);
		}

		protected virtual void OnUpdate(bool state = true)
		{
			if (state) { UpdatePositions(); }
		}

		protected virtual void UpdatePositions()
		{
			// The active count is read once before the loop.
			for (int count = activeElements.Count, i = 0; i < count; i++)
			{
				IOverlayElement overlayCell = activeElements[i];
				SetCellPosition(overlayCell);
			}
		}

		protected void SetCellPosition(IOverlayElement element)
		{
			// WorldToScreenPoint returns pixel x and y plus depth; the conversion to Vector2 drops
			// the depth.
			element.SetPosition(GetScreenSpacePosition(element.GetWorldPosition()));
		}

		private Vector2 GetScreenSpacePosition(Vector3 worldPosition)
		{
			return mainCamera.WorldToScreenPoint(worldPosition);
		}
	}

}
