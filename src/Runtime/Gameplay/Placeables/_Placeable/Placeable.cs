/*
 * Finds and then destroys the removable props that sit under this object's footprint. While a
 * building preview is shown, it caches the removable props of the previewed cell, or of a keep's
 * seven cells. When autoHideCollidingObjects is set, it hides each prop whose pivot falls inside a
 * triggerable collider and shows it again once the preview moves away or hides. On placement,
 * GatherAndDestroyPlaceables or its delayed coroutine removes those props from their cells,
 * destroys them and disables the triggerables. lastCells and cachedPlaceableProps carry state
 * between preview calls; InitializePreviewMode must come before preview events, and
 * ResetPreviewMode undoes it.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class Placeable : MonoBehaviour
    {
        /// <summary>
        /// Only props with this tag are cached, hidden or destroyed; the validity checks test
        /// nothing else.
        /// </summary>
        [SerializeField] private string removableTag = "Removable";

        [SerializeField] private GameObject hideableGameObject;
        [SerializeField] private bool autoHideCollidingObjects = false;

        /// <summary>
        /// Colliders whose world bounds form the footprint; a prop overlaps when its pivot position
        /// lies inside any of them.
        /// </summary>
        [SerializeField] private List<Triggerable> triggerables;


        /* Caches */
        private List<Placeable> cachedPlaceableProps;
        /// <summary>
        /// Cells scanned for the current preview, compared on the next call to decide whether the
        /// prop cache must be rebuilt; null means no cache exists.
        /// </summary>
        private HexCell[] lastCells;

        /// <summary>
        /// True while the delayed destroy routine runs; it blocks preview updates and the immediate
        /// destroy path.
        /// </summary>
        private bool destroying = false;

        public HexCell hexCell;

        public Transform CachedTransform { get; private set; }

        private bool isHideableGameObjectHidden = false;
        public bool IsHideableGameObjectHidden { get { return isHideableGameObjectHidden; } }

        public bool HasHideableObject { get; private set; }


        private void Awake()
        {
            CachedTransform = transform;
            if (hideableGameObject != null)
            {
                HasHideableObject = true;
            }
        }

        private void OnDisable()
        {
            // Triggerables are re-enabled so the object has them active if it is enabled again;
            // during a delayed destroy the routine is stopped too.
            SetTriggerableState(true);
            if (destroying)
                StopAllCoroutines();
        }

        public void ShowHideableGameObject(bool show = true)
        {
            // Acts only when the active state differs, keeping isHideableGameObjectHidden in step
            // with the change it makes.
            if (HasHideableObject && hideableGameObject.activeSelf != show)
            {
                hideableGameObject.SetActive(show);
                isHideableGameObjectHidden = !show;
            }
        }

        void SetTriggerableState(bool state)
        {
            for (int i = 0; i < triggerables.Count; i++)
            {
                triggerables[i].gameObject.SetActive(state);
            }
        }

        public void InitializePreviewMode()
        {
            // Without this subscription the preview events never reach this object;
            // ResetPreviewMode removes it and restores hidden props.
            Game.currentGame.onShowPreview += OnShowPreview;
            Game.currentGame.onHidePreview += OnHidePreview;
        }

        public void ResetPreviewMode()
        {
            Game.currentGame.onShowPreview -= OnShowPreview;
            Game.currentGame.onHidePreview -= OnHidePreview;
            ClearPlaceables();
        }

        void OnShowPreview(BuildingPreview buildingPreview, Building data, LegendaryBuildingType legendaryBuildingType, HexCell hexCell)
        {
            if (destroying)
                return;

            // Keep buildings use a seven-cell footprint; anything else falls back to the single
            // previewed cell.
            if (!UpdateKeep(data, hexCell))
            {
                UpdateSingleCell(hexCell);
            }
        }

        bool CanProcessCell(HexCell hexCell)
        {
            // Cells with a building, river or blocker are rejected, and the caller then restores
            // any props it had hidden.
            if (hexCell.HasBuilding || hexCell.HasRiver || hexCell.BlockerType != HexCellFeature.None)
                return false;

            return true;
        }

        void OnHidePreview(BuildingPreview buildingPreview, Building data, HexCell hexcell)
        {
            ClearPlaceables();
        }

        bool UpdateKeep(Building data, HexCell hexCell)
        {
            if(data != null && data.BuildingType == BuildingType.Keep)
            {
                if (lastCells == null)
                {
                    // Seven slots, for the center cell and its range-1 ring; the first cache is
                    // built from these still-empty slots.
                    lastCells = new HexCell[7];
                    CachePlaceableProps(lastCells);
                }

                List<HexCoordinates> coords = hexCell.GetCellCoordsInRange(1);
                // The copy starts as the previous footprint and each current cell is removed from
                // it, so anything left over means the footprint moved. Example: on the first call
                // the copy holds seven nulls, no real cell matches them, seven remain, and the
                // cache is rebuilt from the new cells.
                List<HexCell> cells = new List<HexCell>(lastCells);

                for (int i = 0; i < coords.Count; i++)
                {
                    HexCell cell = Game.currentGame.hexGrid.GetCell(coords[i]);
                    cells.Remove(cell);
                    lastCells[i] = cell;
                }

                if(cells.Count > 0)
                {
                    // Previously hidden props are shown again before re-caching, so none stay
                    // hidden after the preview leaves them.
                    ActivatePlaceables();
                    CachePlaceableProps(lastCells);
                }

                for (int i = 0; i < lastCells.Length; i++)
                {
                    SetCollidablesStateFromCache();
                }

                return true;
            }

            return false;
        }

        void UpdateSingleCell(HexCell hexCell)
        {
            if (!CanProcessCell(hexCell))
            {
                ClearPlaceables();
                return;
            }

            // First call caches the cell's props; later calls rebuild only when the previewed cell
            // changes.
            if (lastCells == null)
            {
                lastCells = new HexCell[1];
                lastCells[0] = hexCell;
                CachePlaceableProps(lastCells);
            }

            if (lastCells[0] != hexCell)
            {
                lastCells[0] = hexCell;
                ActivatePlaceables();
                CachePlaceableProps(lastCells);
            }

            SetCollidablesStateFromCache();
        }

        void CachePlaceableProps(HexCell[] hexCells)
        {
            cachedPlaceableProps = new List<Placeable>();

            for (int i = 0; i < hexCells.Length; i++)
            {
                // The scan stops at the first null, ghost or half/third cell, so slots after it
                // are not read.
                if (hexCells[i] == null || hexCells[i].IsGhostCell || hexCells[i].IsHalfOrThirdCell)
                    break;

                for (int j = 0, count = hexCells[i].props.Count; j < count; j++)
                {
                    Placeable placeable;
                    if (IsValidObject(hexCells[i].props[j], out placeable))
                    {
                        cachedPlaceableProps.Add(placeable);
                    }
                }
            }
        }

        void ActivatePlaceables()
        {
            // Shows every cached prop again when hiding is enabled; null entries are skipped.
            if(autoHideCollidingObjects && cachedPlaceableProps != null)
            {
                for (int i = 0; i < cachedPlaceableProps.Count; i++)
                {
                    if (cachedPlaceableProps[i] != null)
                    {
                        cachedPlaceableProps[i].ShowHideableGameObject(true);
                    }
                }
            }
        }

        /// <summary>
        /// Restores hidden props, then drops both caches so the next preview call rebuilds from
        /// scratch.
        /// </summary>
        public void ClearPlaceables()
        {
            ActivatePlaceables();
            cachedPlaceableProps = null;
            lastCells = null;
        }

        public List<Placeable> GetCollidables(HexCell hexCell, bool disable = false)
        {
            // Null, ghost or half/third cells yield null rather than an empty list.
            if (hexCell == null || hexCell.IsGhostCell || hexCell.IsHalfOrThirdCell)
                return null;

            List<Placeable> props = new List<Placeable>();

            for (int i = 0, count = hexCell.props.Count; i < count; i++)
            {
                for (int j = 0; j < triggerables.Count; j++)
                {
                    Placeable placeable;
                    if(IsValidObject(hexCell.props[i], out placeable) 
                        && IsInBounds(triggerables[j], hexCell.props[i].transform))
                    {
                        props.Add(placeable);
                        if (disable)
                        {
                            placeable.ShowHideableGameObject(false);
                        }
                        // Stops at the first matching triggerable so each prop is added, and
                        // hidden, only once.
                        break;
                    }
                }
            }

            return props;
        }

        void SetCollidablesStateFromCache()
        {
            if (cachedPlaceableProps == null)
                return;

            for (int i = 0, count = cachedPlaceableProps.Count; i < count; i++)
            {
                // A prop inside any triggerable is hidden when hiding is enabled; a prop outside
                // all of them is shown, so a moving preview reveals what it leaves.
                bool overlapped = false;
                for (int j = 0; j < triggerables.Count; j++)
                {
                    if (IsInBounds(triggerables[j], cachedPlaceableProps[i].CachedTransform))
                    {
                        overlapped = true;
                        if (autoHideCollidingObjects)
                        {
                            cachedPlaceableProps[i].ShowHideableGameObject(false);
                        }
                        break;
                    }
                }
                if(!overlapped && cachedPlaceableProps[i] != null)
                {
                    cachedPlaceableProps[i].ShowHideableGameObject(true);
                }
            }
        }

        public void GatherAndDestroyPlaceables(List<HexCell> hexCells)
        {
            if (!destroying)
            {
                // Keep for simulation on destroying the first time so is immediate
                Physics.autoSyncTransforms = true;

                for (int i = 0; i < hexCells.Count; i++)
                {
                    DestroyCollidables(hexCells[i]);
                }

                // Triggerables are disabled once their props are gone, and lastCells is cleared so
                // the next preview rebuilds its cache.
                SetTriggerableState(false);
                lastCells = null;
                Physics.autoSyncTransforms = false;
            }
        }

        void DestroyCollidables(HexCell hexCell)
        {
            if (hexCell == null || hexCell.IsGhostCell || hexCell.IsHalfOrThirdCell)
                return;

            int count = hexCell.props.Count;

            for (int i = 0; i < triggerables.Count; i++)
            {
                // Walks props backwards so RemovePropAtIndex does not shift unvisited entries, and
                // count shrinks so the next triggerable starts at the new last index. Example:
                // with five props, removing index 4 makes the next pass start at 3.
                for (int j = count - 1; j >= 0; j--)
                {
                    if (IsValidObjectToDestroy(hexCell.props[j])
                        && IsInBounds(triggerables[i], hexCell.props[j].transform))
                    {
                        GameObject prop = hexCell.props[j];
                        hexCell.RemovePropAtIndex(j);

                        Destroy(prop);
                        count--;
                    }
                }
            }

            // Raised once per valid cell, even when nothing was removed.
            hexCell.onChangeProps?.Invoke(hexCell);
        }

        public void GatherAndDestroyPlaceablesDelayed(List<HexCell> hexCells, bool byOtherPlayer = false)
        {
            StartCoroutine(DestroyPlaceablesRoutine(hexCells, byOtherPlayer));
        }

        IEnumerator DestroyPlaceablesRoutine(List<HexCell> hexCells, bool byOtherPlayer)
        {
            Physics.autoSyncTransforms = true;
            destroying = true;

            // Waits a fixed update and a frame before testing bounds; when another player
            // triggered it, the routine waits one more fixed update.
            yield return new WaitForFixedUpdate();
            yield return null;
            if (byOtherPlayer)
                yield return new WaitForFixedUpdate();

            for (int i = 0; i < hexCells.Count; i++)
            {
                DestroyCollidables(hexCells[i]);
            }

            SetTriggerableState(false);
            lastCells = null;
            destroying = false;
            Physics.autoSyncTransforms = false;
        }

        bool IsValidObject(GameObject gameObject, out Placeable placeable)
        {
            if(gameObject == null)
            {
                placeable = null;
                return false;
            }
            // The result depends only on the tag, so placeable can be null for a tagged object
            // lacking the component.
            placeable = gameObject.GetComponent<Placeable>();
            return gameObject.CompareTag(removableTag);
        }

        bool IsValidObjectToDestroy(GameObject gameObject)
        {
            if (gameObject == null)
                return false;

            return gameObject.CompareTag(removableTag);
        }

        bool IsInBounds(Triggerable triggerable, Transform transform)
        {
            if (transform == null || triggerable == null)
                return false;

            // Tests the prop's pivot point against the collider's axis-aligned world bounds, not
            // against its actual shape.
            return triggerable.GetCollider().bounds.Contains(transform.position);
        }
    }
}
