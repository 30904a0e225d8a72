/*
 * Places one icon per built structure on a 2D overlay: an ordinary building gets an icon on its
 * own cell, while a keep or a merged building gets a single icon on its center cell. Icons come
 * from a table filled from the configs before the base overlay is created, keyed by type value
 * plus an offset that separates merged types. When a range preview is applied, each cell in range
 * is mapped to its structure's center, and a set of IDs records structures already switched off so
 * a multi-cell structure is handled once per preview. The set is cleared when a preview starts
 * while the overlay is active.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
	public class BuildingsOverlay : UiMapOverlay2D
	{
		/// <summary>
		/// Icon lookup keyed by type value plus prefix: building prefix is 0, merged prefix is
		/// 1000, so building type 5 maps to 5 and merged type 5 to 1005. Dictionary.Add throws if
		/// two entries reach the same key.
		/// </summary>
		Dictionary<int, Sprite> iconTable = new Dictionary<int, Sprite>();
		int buildingHashcodePrefix;
		int mergedBuildingHashcodePrefix = 1000;
		GameData gameData;

		/// <summary>
		/// IDs of keeps and merged buildings already switched off in the current preview.
		/// </summary>
		HashSet<string> tempBuildingsIDs = new HashSet<string>(128);

		public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
		{
			// gameData and the icon table are filled first because IsValidCell, SetIcon and
			// SetElementWorldPosition read them, so they are ready before the base overlay is
			// created.
			gameData = GameData.loadedData;
			InitializeBuildings();
			base.CreateOverlay(parent, buttonContainer);
		}

		protected override bool IsValidCell(HexCell hexCell)
		{
			// Ghost and partial cells never get an icon; a non-keep building is valid on any of
			// its cells, a keep only on its own cell, a merged building only on its center
			// coordinates, and an empty cell never.
			if (hexCell.IsGhostCell || hexCell.IsHalfOrThirdCell) { return false; }
			if (hexCell.BuildingType != BuildingType.None) { return hexCell.BuildingType != BuildingType.Keep || IsCenterCell(hexCell, true); }
			if (hexCell.MergedBuildingType != MergedBuildingType.None) { return IsCenterCell(hexCell, false); }
			return false;
		}

		private bool IsCenterCell(HexCell hexCell, bool keep = false)
		{
			if (keep)
			{
				// The keep record is fetched by builtObjectId and its cell compared with this one.
				return hexCell == gameData.GetBuiltBuildingCached(BuildingType.Keep, hexCell.builtObjectId).GetHexCell();
			}
			else
			{
				return hexCell.Coordinates.Equals(gameData.GetBuiltMergedBuildingCached(hexCell.MergedBuildingType, hexCell.builtObjectId).centerCoordinates);
			}
		}

		protected override void SetElementWorldPosition(HexCell hexCell, IOverlayElement overlayElement)
		{
			Vector3 position = hexCell.WorldPosition;
			// A merged building's icon sits at the structure's center position rather than at this
			// cell.
			if (hexCell.MergedBuildingType != MergedBuildingType.None)
			{
				position = gameData.GetBuiltMergedBuildingCached(hexCell.MergedBuildingType, hexCell.builtObjectId).GetCenterPosition();
			}
			overlayElement.SetWorldPosition(position);
		}

		private void InitializeBuildings()
		{
			Building[] buildings = Configurations._configs.buildings.GetAllBuildings();
			for (int i = 0; i < buildings.Length; i++)
			{
				// useBakedIcon selects the baked sprite instead of the plain image for every
				// entry.
				iconTable.Add(buildingHashcodePrefix + (int)buildings[i].BuildingType, useBakedIcon ? buildings[i].BakedImage : buildings[i].Image);
			}

			List<MergedBuilding> mergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();
			for (int i = 0; i < mergedBuildings.Count; i++)
			{
				iconTable.Add(mergedBuildingHashcodePrefix + (int)mergedBuildings[i].MergedBuildingType, useBakedIcon ? mergedBuildings[i].BakedImage : mergedBuildings[i].Image);
			}
		}

		private bool TryGetIcon(HexCell hexCell, out Sprite sprite)
		{
			int hashCode;
			// BuildingType takes priority; a cell with only a merged building uses the 1000
			// offset.
			if (hexCell.BuildingType != BuildingType.None)
			{
				hashCode = buildingHashcodePrefix + (int)hexCell.BuildingType;
			}
			else
			{
				hashCode = mergedBuildingHashcodePrefix + (int)hexCell.MergedBuildingType;
			}

			if (iconTable.TryGetValue(hashCode, out sprite))
			{
				return true;
			}

			return false;
		}

		protected override void SetIcon(HexCell hexCell, IOverlayElement overlayElement)
		{
			if (TryGetIcon(hexCell, out Sprite icon))
			{
				overlayElement.SwitchIcon(icon);
			}
			else
			{
				// A cell with no table entry has its element removed rather than shown without an
				// icon.
				DestroyUiElement(hexCell, overlayElement);
			}
		}

		protected override void OnHexcellPreview(HexCell hexCell, bool state)
		{
			// A new preview on an active overlay starts with an empty ID set, so structures
			// switched off earlier can be processed again.
			if (IsActive && state == true)
			{
				ClearTempBuildingIDs();
			}

			base.OnHexcellPreview(hexCell, state);
		}

		protected override void SetStateForPreviewRange(HexCell hexCell, bool state)
		{
			// A range of 0 affects only the previewed cell.
			if (previewBuildingData.GetRange(previewLegendaryBuildingType) == 0)
			{
				SetStateForPreviewBuilding(hexCell, state);
				return;
			}

			List<HexCoordinates> hexCoordinates = hexCell.GetCellCoordsInRange(previewBuildingData.GetRange(previewLegendaryBuildingType));

			for (int i = 0; i < hexCoordinates.Count; i++)
			{
				HexCell newHexCell = hexGrid.GetCell(hexCoordinates[i]);

				// Coordinates for which the grid returns no cell are skipped.
				if (newHexCell == null) { continue; }

				// Cells of a keep or merged building are redirected to the structure's center
				// cell; other cells are set directly.
				if (TryGetCenterCell(newHexCell, out HexCell centerCell))
				{
					if (!ContainsBuildingID(centerCell.builtObjectId))
					{
						SetStateForPreviewBuilding(centerCell, state);

						// Example: turning off a preview over three cells of one merged building
						// switches its center off at the first cell, records its ID, and skips the
						// other two. When turning on, no ID is recorded, so the center is set once
						// per cell in range.
						if (!state)
						{
							AddTempBuildingID(centerCell.builtObjectId);
						}
					}
				}
				else
				{
					SetStateForPreviewBuilding(newHexCell, state);
				}
			}
		}

		private bool TryGetCenterCell(HexCell hexCell, out HexCell centerCell)
		{
			centerCell = null;

			// Keeps are tested before merged buildings; ordinary buildings return false and are
			// handled cell by cell.
			if (hexCell.BuildingType == BuildingType.Keep)
			{
				centerCell = gameData.GetBuiltBuildingCached(hexCell.BuildingType, hexCell.builtObjectId).GetHexCell();
				return true;
			}
			else if (hexCell.MergedBuildingType != MergedBuildingType.None)
			{
				centerCell = gameData.GetBuiltMergedBuildingCached(hexCell.MergedBuildingType, hexCell.builtObjectId).GetCenterHexCell();
				return true;
			}

			return false;
		}

		private bool ContainsBuildingID(string id)
		{
			return tempBuildingsIDs.Contains(id);
		}

		private void AddTempBuildingID(string id)
		{
			tempBuildingsIDs.Add(id);
		}

		private void ClearTempBuildingIDs()
		{
			tempBuildingsIDs.Clear();
		}
	}
}
