/*
 * Keeps several stacked UI layers over the whole map: one canvas per element prefab, and every
 * non-null cell gets one element from each prefab, stored in an array in prefab order. All
 * elements are created up front and kept; cell updates only reposition them. Callers fetch one
 * element by layer index through TryGetElement, which records it in activeElements, so
 * ResetActiveElements can hide just those, while ResetElements hides every element. Enabling and
 * disabling set the alpha of all layer canvases.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
	public class UiMultiMapOverlay3D : MapOverlay
	{
		[SerializeField] private float zOffset = -2f;
		[SerializeField] private int sortOrder = 1;
		[SerializeField] private GameObject canvasPrefab;
		[SerializeField] private GameObject[] elementPrefabs;

		protected Transform[] canvases;
		protected CanvasGroup[] canvasGroups;
		/// <summary>
		/// Each array has one slot per prefab, and slot i lives on canvases[i].
		/// </summary>
		protected Dictionary<HexCell, IOverlayElement[]> elements = new Dictionary<HexCell, IOverlayElement[]>();

		/// <summary>
		/// Grows with each successful TryGetElement call, repeats included, until
		/// ResetActiveElements clears it.
		/// </summary>
		List<IOverlayElement> activeElements = new List<IOverlayElement>();

		public float Z_Offset => zOffset;

		public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
		{
			base.CreateOverlay(parent, buttonContainer);
			CreateCanvases();
			CreateElements();
			TryActivateByDefault();
		}

		public override void OnOverlayEnable()
		{
			base.OnOverlayEnable();
			for (int i = 0; i < canvasGroups.Length; i++) { canvasGroups[i].alpha = 1; }
		}

		public override void OnOverlayDisable()
		{
			base.OnOverlayDisable();
			for (int i = 0; i < canvasGroups.Length; i++) { canvasGroups[i].alpha = 0; }
		}

		public override void OnOverlayUpdate(HexCell hexCell)
		{
			base.OnOverlayUpdate(hexCell);
			// Elements are never created or removed here; only their depth follows the cell.
			if (TryGetElements(hexCell, out IOverlayElement[] overlayElements))
			{
				for (int i = 0; i < overlayElements.Length; i++)
				{
					SetCellPosition(overlayElements[i], hexCell);
				}
			}
		}

		public virtual bool TryGetElements(HexCell hexCell, out IOverlayElement[] overlayCell)
		{
			overlayCell = null;
			if (elements.TryGetValue(hexCell, out overlayCell))
			{
				return true;
			}
			return false;
		}

		public virtual bool TryGetElement(int index, HexCell hexCell, out IOverlayElement overlayCell)
		{
			overlayCell = null;
			if (elements.TryGetValue(hexCell, out IOverlayElement[] overlayElements))
			{
				// An index outside 0 to elementPrefabs.Length - 1 throws IndexOutOfRangeException.
				overlayCell = overlayElements[index];
				activeElements.Add(overlayCell);
				return true;
			}

			return false;
		}

		public virtual void ResetElements()
		{
			foreach (IOverlayElement[] overlayElements in elements.Values)
			{
				foreach (IOverlayElement item in overlayElements)
				{
					item.Show(false);
				}
			}
		}

		/// <summary>
		/// Hides only elements handed out since the last reset, then empties the list.
		/// </summary>
		public virtual void ResetActiveElements()
		{
			for (int i = 0; i < activeElements.Count; i++)
			{
				activeElements[i].Show(false);
			}
			activeElements.Clear();
		}

		public override void Hide(bool state)
		{
			// When active, each layer canvas is switched on or off; an inactive overlay leaves
			// them unchanged.
			if (IsActive)
			{
				for (int i = 0; i < canvases.Length; i++)
				{
					canvases[i].gameObject.SetActive(!state);
				}
			}
		}

		private void CreateCanvases()
		{
			// One canvas per prefab, all with the same sort order and name, starting at alpha 0 so
			// the overlay begins invisible.
			canvases = new Transform[elementPrefabs.Length];
			canvasGroups = new CanvasGroup[elementPrefabs.Length];
			for (int i = 0; i < elementPrefabs.Length; i++)
			{
				canvases[i] = Instantiate(canvasPrefab, Parent).transform;
				canvases[i].GetComponent<Canvas>().sortingOrder = sortOrder;
				canvases[i].name = $"Canvas - {GetOverlayName}";
				canvasGroups[i] = canvases[i].GetComponent<CanvasGroup>();
				canvasGroups[i].alpha = 0;
			}
		}

		private IOverlayElement CreateUiElement(int index)
		{
			// The index selects both the prefab and the canvas it is placed on.
			return Instantiate(elementPrefabs[index], canvases[index]).GetComponent<IOverlayElement>();
		}

		protected virtual void CreateElements()
		{
			HexCell[] cells = Game.currentGame.hexGrid.cells;
			for (int i = 0; i < cells.Length; i++)
			{
				// Empty grid slots are skipped and get no elements.
				if (cells[i] == null) { continue; }
				IOverlayElement[] overlayCells = new IOverlayElement[elementPrefabs.Length];
				for (int j = 0; j < elementPrefabs.Length; j++)
				{
					overlayCells[j] = CreateUiElement(j);
					InitializeElement(cells[i], overlayCells[j]);
				}
				elements.Add(cells[i], overlayCells);
			}
		}

		/// <summary>
		/// Unlike the single-element overlay, this does not register anything; CreateElements adds
		/// the whole array after all layers are built.
		/// </summary>
		protected virtual void InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
		{
			overlayElement.SetPosition(new Vector2(hexCell.transform.localPosition.x, hexCell.transform.localPosition.z));
			SetCellPosition(overlayElement, hexCell);
		}

		protected virtual void SetCellPosition(IOverlayElement overlayElement, HexCell hexCell)
		{
			Vector3 position = overlayElement.GetLocalPosition();
			// Same depth rule as the single overlay: with zOffset -2, height 1 gives -1, clamped
			// to -1.9; height 3 gives -3; underwater adds another -0.1.
			position.z = -(hexCell.transform.localPosition.y + 2f + zOffset);
			position.z = Mathf.Min(position.z, -1.9f);
			if (hexCell.IsUnderwater) { position.z += -0.1f; }
			overlayElement.SetLocalPosition(position);
		}
	}
}
