/*
 * Keeps at most one UI element per valid hex cell on a canvas of its own, and places each element
 * over its cell with a depth taken from the cell's height. Creation runs in order: base setup,
 * canvas, elements for every valid cell, then optional default activation. The elements dictionary
 * maps each cell to its element, and OnOverlayUpdate keeps it current by repositioning, destroying
 * or creating the element as the cell's validity changes. Visibility is switched through the
 * canvas group's alpha, while Hide turns the canvas GameObject on or off.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
	/// <summary>
	/// An overlay that creates a canvas, and a 3D representation of the map.
	/// </summary>
	public abstract class UiMapOverlay3D : MapOverlay
	{
		[Header("3D Overlay")]
		[SerializeField] private float zOffset = -2f;
		[SerializeField] private int sortOrder = 1;
		[SerializeField] private GameObject canvasPrefab;
		[SerializeField] private GameObject elementPrefab;

		protected Transform canvas;
		protected CanvasGroup canvasGroup;
		/// <summary>
		/// One element per cell; InitializeElement uses Add, so initializing the same cell twice
		/// throws.
		/// </summary>
		protected Dictionary<HexCell, IOverlayElement> elements = new Dictionary<HexCell, IOverlayElement>();

		public float Z_Offset => zOffset;

		public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
		{
			base.CreateOverlay(parent, buttonContainer);
			CreateCanvas();
			CreateElements();
			TryActivateByDefault();
		}

		public override void OnOverlayEnable()
		{
			// While hidden, enable and disable do nothing, including the base call.
			if (IsHidden) { return; }
			base.OnOverlayEnable();
			canvasGroup.alpha = 1;
		}

		public override void OnOverlayDisable()
		{
			if (IsHidden) { return; }

			base.OnOverlayDisable();
			canvasGroup.alpha = 0;
		}

		public override void OnOverlayUpdate(HexCell hexCell)
		{
			base.OnOverlayUpdate(hexCell);
			// Three cases: a known valid cell is repositioned, a known cell that became invalid
			// loses its element, and an unknown cell that became valid gets a new one.
			if (elements.TryGetValue(hexCell, out IOverlayElement element))
			{
				if (IsValidCell(hexCell)) { SetCellPosition(element, hexCell); }
				else { DestroyUiElement(hexCell, element); }
				return;
			}

			if (IsValidCell(hexCell))
			{
				CreateAndInitUiElement(hexCell);
			}
		}

		/// <summary>
		/// The default accepts every cell; subclasses narrow it.
		/// </summary>
		protected virtual bool IsValidCell(HexCell cell)
		{
			return true;
		}

		public override void Hide(bool state)
		{
			base.Hide(state);
			// An inactive overlay leaves its canvas unchanged.
			if (IsActive)
			{
				canvas.gameObject.SetActive(!state);
			}
		}

		private void CreateCanvas()
		{
			canvas = Instantiate(canvasPrefab, Parent).transform;
			canvas.GetComponent<Canvas>().sortingOrder = sortOrder;
			canvas.name = $"Canvas - {GetOverlayName}";
			canvasGroup = canvas.GetComponent<CanvasGroup>();
			// The canvas starts with alpha 0; TryActivateByDefault may then enable it.
			OnOverlayDisable();
		}

		protected virtual void CreateElements()
		{
			HexCell[] cells = Game.currentGame.hexGrid.cells;
			for (int i = 0; i < cells.Length; i++)
			{
				if (IsValidCell(cells[i])) { CreateAndInitUiElement(cells[i]); }
			}
		}

		protected virtual IOverlayElement CreateAndInitUiElement(HexCell hexCell)
		{
			IOverlayElement overlayCell = Instantiate(elementPrefab, canvas).GetComponent<IOverlayElement>();
			InitializeElement(hexCell, overlayCell);
			return overlayCell;
		}

		protected virtual IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
		{
			elements.Add(hexCell, overlayElement);
			// The cell's local x and z become the element's 2D position; height is applied as
			// depth by SetCellPosition.
			overlayElement.SetPosition(new Vector2(hexCell.transform.localPosition.x, hexCell.transform.localPosition.z));
			SetCellPosition(overlayElement, hexCell);
			return overlayElement;
		}

		/// <summary>
		/// Looks the element up first, so an unknown cell is ignored.
		/// </summary>
		protected virtual void DestroyUiElement(HexCell hexCell)
		{
			if (TryGetElement(hexCell, out IOverlayElement element))
			{
				elements.Remove(hexCell);
				Destroy(element.GetGameObject());
			}
		}

		/// <summary>
		/// Removes the given pair without checking that the element belongs to this cell.
		/// </summary>
		protected virtual void DestroyUiElement(HexCell hexCell, IOverlayElement overlayElement)
		{
			elements.Remove(hexCell);
			Destroy(overlayElement.GetGameObject());
		}

		protected virtual bool TryGetElement(HexCell hexCell, out IOverlayElement element)
		{
			if (elements.TryGetValue(hexCell, out element))
			{
				return true;
			}
			return false;
		}

		protected virtual void SetCellPosition(IOverlayElement overlayElement, HexCell hexCell)
		{
			Vector3 position = overlayElement.GetLocalPosition();
			// Example with zOffset -2: a cell at height 1 gives -(1+2-2) = -1, which the clamp
			// lowers to -1.9; a cell at height 3 gives -3. Underwater cells move another 0.1
			// lower, so -1.9 becomes -2.0.
			position.z = -(hexCell.transform.localPosition.y + 2f + zOffset);
			position.z = Mathf.Min(position.z, -1.9f);
			if (hexCell.IsUnderwater) { position.z += -0.1f; }
			overlayElement.SetLocalPosition(position);
		}
	}
}
