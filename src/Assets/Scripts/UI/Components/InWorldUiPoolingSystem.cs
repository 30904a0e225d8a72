/*
 * Keeps static pools of four kinds of in-world UI elements (point labels, animated point labels,
 * animated range labels and building buttons), created under their containers and reused by
 * toggling their GameObject active state. Awake publishes the instance through
 * pointsLabelPoolingSystem and Start pre-fills the pools. Callers ask either for any free element
 * or for one bound to a HexCell, which is reused if already present and otherwise taken from the
 * free ones, placed at the cell and activated. OnDestroy empties the static lists so the next
 * instance starts with empty pools.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.UI {
	public class InWorldUiPoolingSystem : MonoBehaviour {
		[SerializeField] private PointsLabel pointsLabel;
		[SerializeField] private PointsLabelAnimated pointsLabelAnimated;
		[SerializeField] private PointsRangeLabelAnimated pointsRangeLabelAnimated;
		[SerializeField] private BuildingButton buildingButton;
		[SerializeField] private RectTransform pointsLabelContainer;
		[SerializeField] private RectTransform animatedPointsLabelContainer;
		[SerializeField] private RectTransform buildingButtonContainer;
		[SerializeField] private Canvas gameMenu;

		/// <summary>
		/// Start creates this many point labels and this many range labels, while animated labels
		/// and building buttons start with one each.
		/// </summary>
		[SerializeField] private int startCount = 37;

		/// <summary>
		/// These lists are static, so they outlive any one instance until OnDestroy clears them;
		/// each element also leaves its list when its onDestroy event fires.
		/// </summary>
		private static List<PointsLabel> pooledPointsLabels = new List<PointsLabel>();
		private static List<PointsLabelAnimated> pooledPointsLabelsAnimated = new List<PointsLabelAnimated>();
		private static List<PointsRangeLabelAnimated> pooledPointsRangeLabelsAnimated = new List<PointsRangeLabelAnimated>();
		private static List<BuildingButton> pooledBuildingButtons = new List<BuildingButton>();

		public static InWorldUiPoolingSystem pointsLabelPoolingSystem;

		private void Awake() {
			pointsLabelPoolingSystem = this;
		}
		private void Start() {
			for (int i = 0; i < startCount; i++) {
				InstantiatePointsLabel();
			}
			for (int i = 0; i < startCount; i++) {
				InstantiatePointsRangeLabelAnimated();
			}
			InstantiatePointsLabelAnimated();
			InstantiateBuildingButton();
		}
		private void OnDestroy() {
			pointsLabelPoolingSystem = null;
			pooledPointsLabels.Clear();
			pooledPointsLabelsAnimated.Clear();
			pooledPointsRangeLabelsAnimated.Clear();
			pooledBuildingButtons.Clear();
		}

		public void RemovePooledElement<T>(T elem, List<T> pool) where T : PooledUiElement {
			pool.Remove(elem);
		}

		/// <summary>
		/// T must be one of the four pooled types; for any other type inst stays null and setting
		/// gameMenu throws. Each element is named from the list count before it is added, so the
		/// third label becomes "PooledPointsLabel 2", and it is left inactive so it counts as free.
		/// </summary>
		private T InstantiatePooledElement<T>() where T : PooledUiElement {
			T inst = null;

			if (typeof(T) == typeof(PointsLabel)) {
				PointsLabel pLabel = Instantiate(pointsLabel, pointsLabelContainer);
				pLabel.name = "PooledPointsLabel " + pooledPointsLabels.Count;
				pLabel.onDestroy += () => RemovePooledElement(pLabel, pooledPointsLabels);
				pooledPointsLabels.Add(pLabel);
				inst = pLabel as T;
			}
			else if (typeof(T) == typeof(PointsLabelAnimated)) {
				PointsLabelAnimated pLabelAnimated = Instantiate(pointsLabelAnimated, animatedPointsLabelContainer);
				pLabelAnimated.name = "PooledPointsLabelAnimated " + pooledPointsLabelsAnimated.Count;
				pLabelAnimated.onDestroy += () => RemovePooledElement(pLabelAnimated, pooledPointsLabelsAnimated);
				pooledPointsLabelsAnimated.Add(pLabelAnimated);
				inst = pLabelAnimated as T;
			}
			else if (typeof(T) == typeof(PointsRangeLabelAnimated)) {
				PointsRangeLabelAnimated pRangeLabelAnimated = Instantiate(pointsRangeLabelAnimated, animatedPointsLabelContainer);
				pRangeLabelAnimated.name = "PooledPointsRangeLabelAnimated " + pooledPointsRangeLabelsAnimated.Count;
				pooledPointsRangeLabelsAnimated.Add(pRangeLabelAnimated);
				pRangeLabelAnimated.onDestroy += () => RemovePooledElement(pRangeLabelAnimated, pooledPointsRangeLabelsAnimated);
				inst = pRangeLabelAnimated as T;
			}
			else if (typeof(T) == typeof(BuildingButton)) {
				BuildingButton buildingButton = Instantiate(this.buildingButton, buildingButtonContainer);
				buildingButton.name = "PooledBuildingButton " + pooledBuildingButtons.Count;
				buildingButton.onDestroy += () => RemovePooledElement(buildingButton, pooledBuildingButtons);
				pooledBuildingButtons.Add(buildingButton);
				inst = buildingButton as T;
			}

			inst.gameMenu = gameMenu;
			inst.gameObject.SetActive(false);
			return inst;
		}

		private PointsLabel InstantiatePointsLabel() {
			return InstantiatePooledElement<PointsLabel>();
		}
		private PointsLabelAnimated InstantiatePointsLabelAnimated() {
			return InstantiatePooledElement<PointsLabelAnimated>();
		}
		private PointsRangeLabelAnimated InstantiatePointsRangeLabelAnimated() {
			return InstantiatePooledElement<PointsRangeLabelAnimated>();
		}
		private BuildingButton InstantiateBuildingButton() {
			return InstantiatePooledElement<BuildingButton>();
		}

		/// <summary>
		/// Returns the first inactive element as it is, leaving activation to the caller. Only when
		/// every element is active does it grow the pool, and that new element comes back already
		/// active.
		/// </summary>
		public T GetPooledElement<T>(List<T> pool) where T : PooledUiElement {
			for (int i = 0; i < pool.Count; i++) {
				if (!pool[i].gameObject.activeSelf) {
					return pool[i];
				}
			}
			T elem = InstantiatePooledElement<T>();
			elem.ActivateContent(true);
			elem.gameObject.SetActive(true);
			return elem;
		}

		public PointsLabel GetPooledPointsLabel() {
			return GetPooledElement(pooledPointsLabels);
		}
		public PointsLabelAnimated GetPooledPointsLabelAnimated() {
			return GetPooledElement(pooledPointsLabelsAnimated);
		}
		public PointsRangeLabelAnimated GetPooledPointsRangeLabelAnimated() {
			return GetPooledElement(pooledPointsRangeLabelsAnimated);
		}
		public BuildingButton GetPooledBuildingButton() {
			return GetPooledElement(pooledBuildingButtons);
		}

		/// <summary>
		/// Matches by cell alone, whether active or not, and returns the earliest match.
		/// </summary>
		public T GetExistingPooledElement<T>(HexCell cell, List<T> pool) where T : PooledUiElement {
			for (int i = 0; i < pool.Count; i++) {
				if (pool[i].GetHexCell() == cell) {
					return pool[i];
				}
			}
			return null;
		}
		public PointsLabel GetExistingPooledPointsLabel(HexCell cell) {
			return GetExistingPooledElement(cell, pooledPointsLabels);
		}
		/// <summary>
		/// Walks the list in order. A cell match with the wanted type is returned. A cell match
		/// with another type ends the search with null if that element is inactive, and is skipped
		/// if it is active. Example: given [A(cell, other type, active), B(cell, Building)] and
		/// type Building, A is skipped and B is returned.
		/// </summary>
		public PointsLabelAnimated GetExistingPooledPointsLabelAnimated(HexCell cell, PointsLabelBuildingType type = PointsLabelBuildingType.Building) {
			for (int i = 0; i < pooledPointsLabelsAnimated.Count; i++) {
				if (pooledPointsLabelsAnimated[i].GetHexCell() == cell) {
					if (pooledPointsLabelsAnimated[i].pointsLabelBuildingType == type)
						return pooledPointsLabelsAnimated[i];
					else if (!pooledPointsLabelsAnimated[i].gameObject.activeSelf)
						return null;
				}
			}
			return null;
		}
		/// <summary>
		/// Both the labelled cell and the building cell must match, so one cell can hold a separate
		/// range label for each building cell.
		/// </summary>
		public PointsRangeLabelAnimated GetExistingPooledPointsRangeLabelAnimated(HexCell cell, HexCell buildingCell) {
			for (int i = 0; i < pooledPointsRangeLabelsAnimated.Count; i++) {
				if (pooledPointsRangeLabelsAnimated[i].GetHexCell() == cell && pooledPointsRangeLabelsAnimated[i].buildingHexCell == buildingCell) {
					return pooledPointsRangeLabelsAnimated[i];
				}
			}
			return null;
		}
		public BuildingButton GetExistingPooledBuildingButton(HexCell cell) {
			return GetExistingPooledElement(cell, pooledBuildingButtons);
		}

		/// <summary>
		/// Reuses the element already bound to the cell; otherwise it binds a free one through
		/// GetNewPooledElement.
		/// </summary>
		public T GetPooledElement<T>(HexCell cell, List<T> pool) where T : PooledUiElement {
			T elemExisting = GetExistingPooledElement(cell, pool);
			if (elemExisting != null)
				return elemExisting;

			return GetNewPooledElement(cell, pool);
		}
		public PointsLabel GetPooledPointsLabel(HexCell cell) {
			return GetPooledElement(cell, pooledPointsLabels);
		}
		/// <summary>
		/// An existing match already has the requested type, so the reassignment leaves it
		/// unchanged. A new element gets its cell, type and position before it is shown.
		/// </summary>
		public PointsLabelAnimated GetPooledPointsLabelAnimated(HexCell cell, PointsLabelBuildingType type = PointsLabelBuildingType.Building) {
			PointsLabelAnimated elemExisting = GetExistingPooledPointsLabelAnimated(cell, type);
			if (elemExisting != null) {
				elemExisting.pointsLabelBuildingType = type;
				return elemExisting;
			}
			PointsLabelAnimated elem = GetPooledPointsLabelAnimated();
			elem.hexCell = cell;
			elem.pointsLabelBuildingType = type;
			elem.SetPosition(new Vector2(cell.Position.x, cell.Position.z));
			elem.ActivateContent(true);
			elem.gameObject.SetActive(true);
			return elem;
		}
		public PointsRangeLabelAnimated GetPooledPointsRangeLabelAnimated(HexCell cell, HexCell buildingCell) {
			PointsRangeLabelAnimated elemExisting = GetExistingPooledPointsRangeLabelAnimated(cell, buildingCell);
			if (elemExisting != null)
				return elemExisting;

			PointsRangeLabelAnimated elem = GetPooledPointsRangeLabelAnimated();
			elem.hexCell = cell;
			elem.buildingHexCell = buildingCell;
			elem.SetPosition(new Vector2(cell.Position.x, cell.Position.z));
			elem.ActivateContent(true);
			elem.gameObject.SetActive(true);
			return elem;
		}
		public BuildingButton GetPooledBuildingButton(HexCell cell) {
			return GetPooledElement(cell, pooledBuildingButtons);
		}

		/// <summary>
		/// Takes a free element, binds it to the cell and places it at the cell's world x and z
		/// before activating it.
		/// </summary>
		public T GetNewPooledElement<T>(HexCell cell, List<T> pool) where T : PooledUiElement {
			T elem = GetPooledElement(pool);
			elem.SetHexCell(cell);
			elem.SetPosition(new Vector2(cell.Position.x, cell.Position.z));
			elem.ActivateContent(true);
			elem.gameObject.SetActive(true);
			return elem;
		}
	}
}
