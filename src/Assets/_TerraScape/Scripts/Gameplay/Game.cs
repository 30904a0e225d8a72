/*
 * Implements the in-game actions behind the Game partial class. They cover camera focus on
 * buildings, placing and removing map markers and pings for the local player or for other players,
 * and recycling cards into points, including the end-of-game conversion of the whole hand. They
 * also cover points and level bookkeeping, multiplayer panel refreshes, points and reach
 * animations, and undoing the last action. The methods share localPlayer, hexGrid, gameMenu and
 * lastPlayerAction. Every points change here goes through AddPoints into SetPoints, which does
 * nothing in Sandbox mode. Recycling records lastPlayerAction, and UndoLastPlayerAction consumes
 * that record and then clears it.
 */
using System;
using System.Collections.Generic;
using TerraScape.Animations;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Map.Editor;
using TerraScape.Networking;
using TerraScape.Settings;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Gameplay {
	public partial class Game : MonoBehaviour {

		/// <summary>
		/// A plain building is focused at its own cell position. A merged building is looked up by
		/// the cell's builtObjectId among the local player's merged buildings and focused at its
		/// center. If the cell has neither, or the id is not found, the camera does not move.
		/// </summary>
		public void FocusBuildingOrMergedBuildingAtCoordinates(HexCoordinates coordinates) {
			HexCell hexCell = hexGrid.GetCell(coordinates);
			if (hexCell.BuildingType != BuildingType.None) {
				HexMapCamera.FocusStatic(hexCell.Position, Configurations._configs.buildings.FocusZoomLevel);
			}
			else if (hexCell.MergedBuildingType != MergedBuildingType.None) {
				var mergedOrNull = localPlayer.GetBuiltMergedBuildings().GetByID(hexCell.builtObjectId);
				if (mergedOrNull.HasValue) {
					HexMapCamera.FocusStatic(mergedOrNull.Value.GetCenterPosition(), Configurations._configs.buildings.FocusZoomLevel);
				}
			}
		}
		public void FocusMergedBuilding(BuiltMergedBuilding mergedbuilding) {
			HexMapCamera.FocusStatic(mergedbuilding.GetCenterPosition(), Configurations._configs.buildings.FocusZoomLevel);
		}

		#region Markers and Pings

		/// <summary>
		/// Local placement. The PlacedMapMarker record carries the local player id and is handed to
		/// the player even for Delete, where PlaceMarker clears the cell and returns null.
		/// OnPlacedMarker is called here without the flag because PlaceMarker only calls it for
		/// other players' markers. Reselection needs both the caller's keepSelected and the
		/// keepMarkersSelected setting.
		/// </summary>
		public void SetMapMarker(HexCell hexCell, MapMarker marker, MapMarkerColorType markerColorType, bool keepSelected) {
			var markerData = new PlacedMapMarker(localPlayer.GetPlayerId(), null, marker.MarkerType, markerColorType, hexCell.Coordinates);
			var newPlacedMarker = PlaceMarker(hexCell, marker, markerColorType);
			localPlayer.AddPlacedMarker(markerData);

			if (newPlacedMarker != null) {
				newPlacedMarker.OnPlacedMarker();
			}
			DeselectPreview(hexCell, true);
			MapMarkerPanelVertical.Instance.DeselectAllMarkerButtons();
			if (keepSelected && GameSettings.gameSettings.keepMarkersSelected) {
				SelectMapMarker(marker.MarkerType);
			}
		}

		/// <summary>
		/// Entry point for stored or received marker records: the marker config is resolved by type
		/// and the cell by coordinates before delegating.
		/// </summary>
		public PlacedBuilding PlaceMarker(PlacedMapMarker placedMarker, bool byOtherPlayer = false) {
			var marker = Configurations._configs.markers.GetMarkerByType(placedMarker.markerType);
			HexCell hexCell = hexGrid.GetCell(placedMarker.coordinates);
			return PlaceMarker(hexCell, marker, placedMarker.markerColorType, byOtherPlayer);
		}

		/// <summary>
		/// Delete only clears the cell and returns null. For any other type, the existing marker is
		/// removed first so the cell shows one marker, and true tells PlaceMarkerOrPing this is a
		/// marker, not a ping. Follow-up callbacks run here only for other players; local callers
		/// such as SetMapMarker do their own.
		/// </summary>
		public PlacedBuilding PlaceMarker(HexCell hexCell, MapMarker marker, MapMarkerColorType markerColorType, bool byOtherPlayer = false) {
			if (marker.MarkerType == MapMarkerType.Delete) {
				RemoveMarker(hexCell, false);
				return null;
			}

			RemoveMarker(hexCell, byOtherPlayer);
			var newPlacedMarker = PlaceMarkerOrPing(hexCell, marker.Prefab, true, markerColorType, byOtherPlayer);
			hexCell.SetMapMarker(marker.MarkerType);
			if (byOtherPlayer && newPlacedMarker != null) {
				newPlacedMarker.OnPlacedMarker(byOtherPlayer);
				newPlacedMarker.OnPlaced();
			}
			return newPlacedMarker;
		}

		public void RemoveMarker(PlacedMapMarker placedMarker, bool byOtherPlayer = false) {
			// None and Delete records have nothing on the map to remove, so they are skipped.
			if (placedMarker.markerType != MapMarkerType.None && placedMarker.markerType != MapMarkerType.Delete) {
				HexCell hexCell = hexGrid.GetCell(placedMarker.coordinates);
				RemoveMarker(hexCell, byOtherPlayer);
			}
		}

		public void RemoveMarker(HexCell hexCell, bool byOtherPlayer = false) {
			// The cell's marker type must be a real marker before DestroyMapMarker is called.
			// After it, the type is reset to None and placedMarker is cleared, so a repeated call
			// finds nothing to remove.
			if (hexCell != null && hexCell.MapMarkerType != MapMarkerType.None && hexCell.MapMarkerType != MapMarkerType.Delete) {
				DestroyMapMarker(hexCell);
				hexCell.SetMapMarker(MapMarkerType.None);
				hexCell.placedMarker = null;
			}
		}

		/// <summary>
		/// Ping version of SetMapMarker: the player stores only the coordinates, the existing
		/// marker is not removed, and reselection uses the keepPingSelected setting.
		/// </summary>
		public void SetMapPing(HexCell hexCell, MapPing ping, bool keepSelected) {
			var newPlacedMarker = PlacePing(hexCell, ping);
			localPlayer.AddPing(hexCell.Coordinates);
			if (newPlacedMarker != null) {
				newPlacedMarker.OnPlacedPing();
			}
			DeselectPreview(hexCell, true);
			MapMarkerPanelVertical.Instance.DeselectAllMarkerButtons();
			if (keepSelected && GameSettings.gameSettings.keepPingSelected) {
				SelectMapMarker(MapMarkerType.Ping);
			}
		}

		/// <summary>
		/// A null ping places nothing and returns null. Pings are placed with the marker flag false
		/// and the Board color, and only other players' pings get their callbacks here.
		/// </summary>
		public PlacedBuilding PlacePing(HexCell hexCell, MapPing ping, bool byOtherPlayer = false) {
			if (ping != null) {
				var newPlacedMarker = PlaceMarkerOrPing(hexCell, ping.Prefab, false, MapMarkerColorType.Board, byOtherPlayer);
				if (byOtherPlayer && newPlacedMarker != null) {
					newPlacedMarker.OnPlacedPing(byOtherPlayer);
					newPlacedMarker.OnPlaced();
				}
				return newPlacedMarker;
			}
			return null;
		}

		public PlacedBuilding PlacePing(HexCoordinates coordinates, bool byOtherPlayer = false) {
			// The ping prefab always comes from the markers config, so remote pings need only
			// coordinates.
			var pingMarker = Configurations._configs.markers.MapPing;
			HexCell hexCell = hexGrid.GetCell(coordinates);
			return PlacePing(hexCell, pingMarker, byOtherPlayer);
		}

		#endregion

		#region Recycle

		/// <summary>
		/// Sandbox never recycles. When both an extra card and a building are selected, the extra
		/// card wins and exactly one card is recycled.
		/// </summary>
		public void TryRecycleCurrent() {
			if (GameData.loadedData.GetCurrentGameMode() != GameMode.Sandbox) {
				if (currentExtraCard != null && currentExtraCard.CardType != ExtraCardType.None) {
					RecycleExtra(currentExtraCard.CardType, 1);
				}
				else if (currentBuildingData != null && currentBuildingData.Value.buildingType != BuildingType.None) {
					RecycleBuilding(currentBuildingData.Value.buildingType, currentBuildingData.Value.legendaryBuildingType, 1);
				}
			}
		}

		public void RecycleBuilding(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count) {
			// A Keep is never recycled. The count is clamped to what the hand holds: a request for
			// 3 with 2 selectable recycles 2, and 0 selectable does nothing.
			if (buildingType != BuildingType.Keep) {
				int maxCountSelectable = localPlayer.GetCurrentSelectableBuildingCount(buildingType, legendaryBuildingType);
				count = Mathf.Min(count, maxCountSelectable);
				if (count > 0) {
					// Points are per-card recycle points times the count, for example 5 × 2 = 10.
					// They are added before lastPlayerAction records them so undo can subtract the
					// same amount.
					int points = Configurations._configs.buildings.GetBuildingByType(buildingType).GetRecyclePoints(legendaryBuildingType);
					points *= count;
					AddPoints(points);

					lastPlayerAction = new PlayerAction(buildingType, legendaryBuildingType, count, points);

					localPlayer.ReduceCurrentSelectableBuilding(buildingType, legendaryBuildingType, count);

					gameMenu.ShowRecyclingNoticeAtCard(buildingType, points);
					// A true result from ReduceBuildingCount deselects a preview of this type and
					// runs the game-over check.
					if (gameMenu.ReduceBuildingCount(buildingType, legendaryBuildingType, count, true)) {
						currentGame.DeselectCurrentPreviewIfThis(buildingType, legendaryBuildingType);
						CheckAndHandleGameOverStateWhenCountingFinished();
					}

					// The card info panel is hidden only when a single card was recycled.
					if (count == 1) {
						CardInfoDynamicPanel.Instance.HideInfo();
					}

					localPlayer.OnPlayerRecycledBuilding(buildingType, legendaryBuildingType, count);
				}
			}
		}

		/// <summary>
		/// Overload for recycle events that only adjust points. A local event always adds them, and
		/// another player's event adds them only in co-op. It has no Keep check, clamping, hand
		/// change or undo record.
		/// </summary>
		public void RecycleBuilding(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count, bool byOtherPlayer) {
			if (!byOtherPlayer || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
				int points = Configurations._configs.buildings.GetBuildingByType(buildingType).GetRecyclePoints(legendaryBuildingType);
				points = points * count;
				AddPoints(points);
			}
		}

		/// <summary>
		/// Same flow as RecycleBuilding but with no Keep exclusion: clamp to the selectable count,
		/// add count × recycle points, record for undo, shrink the hand, and update the menu.
		/// </summary>
		public void RecycleExtra(ExtraCardType extraType, int count) {
			int maxCountSelectable = localPlayer.GetCurrentSelectableExtraCardCount(extraType);
			count = Mathf.Min(count, maxCountSelectable);
			if (count > 0) {
				int points = Configurations._configs.extraCards.GetExtraByType(extraType).RecyclePoints;
				points *= count;
				AddPoints(points);

				lastPlayerAction = new PlayerAction(extraType, count, points);

				localPlayer.ReduceCurrentSelectableExtraCard(extraType, count);

				gameMenu.ShowRecyclingNoticeAtCard(extraType, points);
				if (gameMenu.ReduceExtraCardCount(extraType, count, true)) {
					currentGame.DeselectCurrentPreviewIfThis(extraType);
					CheckAndHandleGameOverStateWhenCountingFinished();
				}

				if (count == 1) {
					CardInfoDynamicPanel.Instance.HideInfo();
				}

				localPlayer.OnPlayerRecycledExtra(extraType, count);
			}
		}

		/// <summary>
		/// Points-only counterpart for extra cards, with the same co-op rule as the building
		/// overload.
		/// </summary>
		public void RecycleExtra(ExtraCardType extraType, int count, bool byOtherPlayer) {
			if (!byOtherPlayer || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
				int points = Configurations._configs.extraCards.GetExtraByType(extraType).RecyclePoints;
				points = points * count;
				AddPoints(points);
			}
		}

		/// <summary>
		/// End-of-game conversion in four tallies, where total = recycle + keep + draw. Each tally
		/// is pushed to the menu after every step so the recycle animation can count up. Card
		/// points are added in one AddPoints call after both loops. Keep and draw points are added
		/// step by step because the loop conditions read the player's state after each addition.
		/// </summary>
		public void RecycleAll() {
			int totalPoints = 0;
			int recyclePoints = 0;
			int keepPoints = 0;
			int drawPoints = 0;

			gameMenu.InitRecyclePointsAnimation();
			currentGame.DeselectCurrentPreview();

			// first build cards
			var buildingCards = localPlayer.GetCurrentSelectableBuildings();
			for (int i = 0; i < buildingCards.Count; i++) {
				int points = Configurations._configs.buildings.GetBuildingByType(buildingCards[i].buildingType).GetRecyclePoints(buildingCards[i].legendaryBuildingType);
				gameMenu.ReduceBuildingCount(buildingCards[i].buildingType, buildingCards[i].legendaryBuildingType, buildingCards[i].count, true);
				int totalForCard = points * buildingCards[i].count;
				totalPoints += totalForCard;
				recyclePoints += totalForCard;
				gameMenu.SetRecyclePoints(totalPoints, recyclePoints, keepPoints, drawPoints);
			}

			// then extra cards
			var extraCards = localPlayer.GetCurrentSelectableExtraCards();
			for (int i = 0; i < extraCards.Count; i++) {
				int totalForCard = Configurations._configs.extraCards.GetExtraByType(extraCards[i].cardType).RecyclePoints * extraCards[i].count;

				gameMenu.ReduceExtraCardCount(extraCards[i].cardType, extraCards[i].count, true);
				totalPoints += totalForCard;
				recyclePoints += totalForCard;
				gameMenu.SetRecyclePoints(totalPoints, recyclePoints, keepPoints, drawPoints);
			}

			// The hands are emptied only after their points are summed; the menu counts were
			// already reduced inside the loops.
			AddPoints(recyclePoints);
			localPlayer.SetCurrentSelectableBuildings(new List<BuildingStack>());
			localPlayer.SetCurrentSelectableExtraCards(new List<CardStack>());

			// then upgrade keep if needed
			while (localPlayer.CanUpgradeKeep()) {
				var upgradeStep = localPlayer.GetNextKeepUpgradeStep();
				localPlayer.SetCurrentKeepLevel(upgradeStep.keepLevel);
				// Keep points are truncated toward zero by the int cast, for example 30 × 1.5 = 45
				// and 25 × 0.5 = 12.5, which becomes 12.
				int keepRecyclePoints = (int)(upgradeStep.additionalPoints * GameSettings.gameSettings.keepRecycleMultiplier);

				totalPoints += keepRecyclePoints;
				keepPoints += keepRecyclePoints;
				gameMenu.SetRecyclePoints(totalPoints, recyclePoints, keepPoints, drawPoints);

				AddPoints(keepRecyclePoints);
			}

			// final deck selections
			while (localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0) {
				AddToCurrentLevel();
				int drawRecyclePoints = (int)(GameHelper.GetDeckBudgetForLevel(localPlayer.GetCurrentLevel(), GameData.defaultGameSpeedPointsMultiplier) * GameSettings.gameSettings.drawRecycleMultiplier);

				totalPoints += drawRecyclePoints;
				drawPoints += drawRecyclePoints;
				gameMenu.SetRecyclePoints(totalPoints, recyclePoints, keepPoints, drawPoints);

				AddPoints(drawRecyclePoints);

				// check keep upgrade after each new level
				if (localPlayer.CanUpgradeKeep()) {
					var upgradeStep = localPlayer.GetNextKeepUpgradeStep();
					localPlayer.SetCurrentKeepLevel(upgradeStep.keepLevel);
					int keepRecyclePoints = (int)(upgradeStep.additionalPoints * GameSettings.gameSettings.keepRecycleMultiplier);

					totalPoints += keepRecyclePoints;
					keepPoints += keepRecyclePoints;
					gameMenu.SetRecyclePoints(totalPoints, recyclePoints, keepPoints, drawPoints);

					AddPoints(keepRecyclePoints);
				}
			}

			// this is required to make "UndoLastPlayerAction" work after recycling
			lastPlayerAction = new PlayerAction(PlayerAction.PlayerActionType.RecycledGameOver, cell: null, 0, 0, 0, 0);

			Debug.LogFormat("GAME: recycled all -> points: {0}", totalPoints);
			CheckAndHandleGameOverStateWhenCountingFinished();
		}

		#endregion

		#region Animation

		/// <summary>
		/// Returns Vector3.zero and adds nothing when the reward is not positive. The label sits at
		/// the mean of the center cell and every neighbor whose formation element, indexed by
		/// HexDirection, is valid and exists. For example, the center plus 3 neighbors gives the
		/// sum of 4 positions divided by 4.
		/// </summary>
		private Vector3 AddMergedBuildingPoints(MergedBuilding mergedBuilding, MergedBuildingFormationOnMap formationOnMap) {
			if (mergedBuilding.PointsReward > 0) {
				PointsLabelAnimated specialPointsLabel = currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabelAnimated(formationOnMap.centerCell, PointsLabelBuildingType.SpecialBuilding);
				specialPointsLabel.SetTotalSpecialPoints(mergedBuilding.PointsReward, CheckCurrentState);

				// Calculate the mid position of the center hex and neighboring hexes to set the position for the special points label
				var averagePosition = formationOnMap.centerCell.Position;
				int numberOfHexes = 1;
				foreach (var direction in (HexDirection[]) Enum.GetValues(typeof(HexDirection))) {
					if (formationOnMap.formation.outerElements[(int) direction].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations)) {
						HexCell neighboringCell = formationOnMap.centerCell.GetNeighbor(direction);
						if (neighboringCell != null) {
							averagePosition += neighboringCell.Position;
							numberOfHexes += 1;
						}
					}
				}

				var midPosition = averagePosition / numberOfHexes;
				specialPointsLabel.SetCustomPosition(midPosition);

				AddPoints(mergedBuilding.PointsReward);
				return midPosition;
			}
			return Vector3.zero;
		}

		private void PreparePointsRangeAnimation(HexCell hexCell, int range) {
			// With the internal preview, each previewed range cell other than the built one that
			// shows range points prepares its label to animate toward the built cell. Otherwise
			// PreviewSystem handles it.
			if (InternalUpdatePreview) {
				// prepare the animation of all current range labels from preview
				for (int i = 0; i < previewRangeCoordinates.Count; i++) {
					HexCell cell = hexGrid.GetCell(previewRangeCoordinates[i]);
					var pointsLabel = gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(cell);
					if (cell != hexCell && pointsLabel.HasRangePoints) {
						pointsLabel.PrepareRangeLabelAnimation(cell, hexCell);
					}
				}
			}
			else {
				PreviewSystem.SetAnimatedRangeLabelsOnBuild(hexCell);
			}
		}

		private void StartPointsAnimation(HexCell hexCell, int range, int totalPoints, int biomePoints = 0, int basePoints = 0, int currentPointsBudget = 0) {
			// CheckCurrentState is passed as the completion callback, so the game state is checked
			// after the label finishes counting.
			var labelAnimated = currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabelAnimated(hexCell, PointsLabelBuildingType.Building);
			labelAnimated.SetTotalPoints(totalPoints, range, biomePoints, basePoints, currentPointsBudget, CheckCurrentState);
		}

		private void StartReachAnimation(HexCell hexCell, int range) {
			// With the wave setting off, neither the wave nor the per-cell callback runs. With
			// range 0, no prefab is spawned and the built cell is reported directly. Otherwise the
			// spawned animation calls OnHexCellPointsReached per cell and OnRangeAnimationComplete
			// at the end.
			if (!GameSettings.gameSettings.playPointsWaveVfx) {
				return;
			}
			if (range > 0) {
				var pointsReachInstance = Instantiate(pointsAndReachAnimationPrefab, hexCell.Position, Quaternion.identity);
				pointsReachInstance.StartAnimation(hexCell, range, OnHexCellPointsReached, OnRangeAnimationComplete);
			} else {
				OnHexCellPointsReached(hexCell, range: 0);
			}
		}

		private void OnHexCellPointsReached(HexCell hexCell, int range) {
			int points = 0;
			// Range points are fed to the building's animated label only when
			// countBuildingPointsWithRange is enabled.
			if (GameSettings.gameSettings.countBuildingPointsWithRange) {
				gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabelAnimated(hexCell, PointsLabelBuildingType.Building).AddAnimationRangePoints(points);
			}
		}

		private void OnRangeAnimationComplete(HexCell builtCell) {
			// The lookup returns null when no label exists for the cell, and then there is nothing
			// to finish.
			var pointsLabel = gameMenu.inWorldUiPoolingSystem.GetExistingPooledPointsLabelAnimated(builtCell, PointsLabelBuildingType.Building);
			if (pointsLabel != null) {
				pointsLabel.FinishCountingAnimationPoints();
			}
		}

		#endregion

		#region Multiplayer

		/// <summary>
		/// Both network callbacks only log and refresh the panel row through OnPlayerDataChanged.
		/// </summary>
		public void OnPlayerPointsChanged(NetworkPlayer player, int previousDeckThreshhold = 0, int currentDeckThreshhold = 0) {
			Debug.LogFormat("GAME - OnPlayerPointsChanged: {0}, {1}", player.GetPlayerDisplayName(), player.playerData.points);
			OnPlayerDataChanged(player);
		}

		public void OnPlayerIsCheatingChanged(NetworkPlayer player, bool isCheating) {
			Debug.LogFormat("GAME - OnPlayerIsCheatingChanged: {0}, {1}", player.GetPlayerDisplayName(), isCheating);
			OnPlayerDataChanged(player);
		}

		public void OnPlayerDataChanged(NetworkPlayer player) {
			// The panel may not exist. In VS the row shows the player's cannotBuildMultiplayer
			// flag, in co-op it always passes false, and other modes show nothing.
			if (IngameMultiplayerPanel.Instance) {
				if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS) {
					IngameMultiplayerPanel.Instance.CreateOrUpdatePlayerPoints(player.playerData, player.playerGameData, player.isLocalPlayer, player.cannotBuildMultiplayer);
				}
				if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
					IngameMultiplayerPanel.Instance.CreateOrUpdatePlayerPoints(player.playerData, player.playerGameData, player.isLocalPlayer, false);
				}
			}
		}

		#endregion

		#region Points

		/// <summary>
		/// Relative change on top of the player's current points; undo passes negatives, for
		/// example 120 + (-15) gives 105.
		/// </summary>
		public void AddPoints(int points, Action callback = null) {
			int totalPoints = localPlayer.GetCurrentPoints() + points;
			SetPoints(totalPoints, callback);
		}

		public void SetPoints(int points, Action callback = null) {
			if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox) {
				return;
			}

			// The delta sent to GameManager must be computed before localPlayer.SetPoints, or it
			// would always be zero.
			GameManager.AddNewPoints(points - localPlayer.GetCurrentPoints());

			// Captured before the update so that rollNewRandomDecks is set only on the call that
			// first crosses the minimum deck points, not on every later call.
			bool hastMinDeckPoints = localPlayer.HasReachedMinDeckPoints();

			localPlayer.SetPoints(points);
			gameMenu.SetCurrentPoints(localPlayer.GetCurrentPoints(), true, callback);

			CheckNewDeckChoice(points);
			CheckAllowNewDeckSelection(points);

			if (localPlayer.HasReachedMinDeckPoints() && !hastMinDeckPoints) {
				rollNewRandomDecks = true;
			}
		}

		#endregion

		public void AddToCurrentLevel(int levels = 1) {
			int totalLevel = localPlayer.GetCurrentLevel() + levels;
			SetCurrentLevel(totalLevel);
		}

		/// <summary>
		/// Every level change copies the current keep level into the previous keep level.
		/// </summary>
		public void SetCurrentLevel(int level) {
			localPlayer.SetCurrentLevel(level);
			localPlayer.SetPreviousKeepLevel(localPlayer.GetCurrentKeepLevel());
		}

		public void UndoLastPlayerAction() {
			// Undo is allowed in Challenge and Free only when the matching setting is on, and
			// always in Sandbox.
			if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge && GameSettings.gameSettings.enableUndoInChallenges ||
				GameData.loadedData.GetCurrentGameMode() == GameMode.Free && GameSettings.gameSettings.enableUndoInFreePlay ||
				GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox) {
				// The open preview is dropped first so its placement state does not mix with the
				// restored map.
				if (currentPreview != null) {
					DeselectPreview(currentPreview.hexCell, true);
				}

				// Only builds, used extras, their merged variants and the two recycle types are
				// reverted; every other action type falls through with no effect.
				switch (lastPlayerAction.actionType) {
					case PlayerAction.PlayerActionType.Built:
						UndoLastPlayerBuildAction(lastPlayerAction);
						break;
					case PlayerAction.PlayerActionType.BuiltAndMerged:
						UndoLastPlayerBuiltAndMergeAction(lastPlayerAction);
						break;
					case PlayerAction.PlayerActionType.UsedExtra:
						UndoLastPlayerUsedExtraAction(lastPlayerAction);
						break;
					case PlayerAction.PlayerActionType.UsedExtraAndMerged:
						UndoLastPlayerUsedExtraAndMergeAction(lastPlayerAction);
						break;
					case PlayerAction.PlayerActionType.RecycledBuilding:
						UndoLastPlayerRecycledBuildingAction(lastPlayerAction);
						break;
					case PlayerAction.PlayerActionType.RecycledExtra:
						UndoLastPlayerRecycledExtraAction(lastPlayerAction);
						break;
					case PlayerAction.PlayerActionType.SelectedDeck:
						break;
					case PlayerAction.PlayerActionType.UpgradedKeep:
						break;
					case PlayerAction.PlayerActionType.DeckSelectionOpened:
						break;
					case PlayerAction.PlayerActionType.DeckChoiceOpened:
						break;
					case PlayerAction.PlayerActionType.DeckChosen:
						break;
					case PlayerAction.PlayerActionType.RecycledGameOver:
						break;
					case PlayerAction.PlayerActionType.SelectedExtra:
						break;
					case PlayerAction.PlayerActionType.DeckTreeOpened:
						break;
					case PlayerAction.PlayerActionType.GameOver:
						break;
					default:
						break;
				}

				// Listeners get the action before the record is cleared, so only the single most
				// recent action can be undone.
				onUndoPlayerAction?.Invoke(_lastPlayerAction);

				lastPlayerAction = null;
			}
		}

		private void UndoLastPlayerBuildAction(PlayerAction playerAction) {
			// enumIndex holds the BuildingType and enumIndex2 the LegendaryBuildingType. The loop
			// keeps the last built building whose coordinates equal the action's cell.
			var buildingType = (BuildingType) playerAction.enumIndex;
			var builtBuildings = localPlayer.GetOwnBuiltBuildings();
			BuiltBuilding? builtBuilding = null;
			for (int i = 0; i < builtBuildings.Count; i++) {
				BuiltBuilding previousData = builtBuildings[i];
				if (previousData.coordinates.Equals(playerAction.cell.Coordinates)) {
					builtBuilding = builtBuildings[i];
				}
			}
			// remove last built building
			if (builtBuilding != null) {
				// Removes the building and its stats, then restores the built cell from its saved
				// data. If the elevation differs, it is set first and the feature and biome follow
				// in the callback. Otherwise the transitions are repainted before the feature and
				// biome are reapplied.
				var setTerrainAction = new Action(() => {
					RemoveBuiltBuilding(builtBuilding.Value, false);

					localPlayer.RemoveGameStats(builtBuilding.Value.buildingType, playerAction.points);
					localPlayer.RemoveBuiltBuilding(builtBuilding.Value, false);

					HexCell recycleCell = hexGrid.GetCell(playerAction.cell.Coordinates);
					for (int i = 0; i < playerAction.prevCellDatas.Count; i++) {
						HexCellData prevCellData = playerAction.prevCellDatas[i];
						if (prevCellData.coordinates.Equals(recycleCell.Coordinates)) {
							if (playerAction.cell.Elevation != prevCellData.elevation) {
								HexMapEditor.SetElevationStatic(playerAction.cell, prevCellData.elevation, false, () => {
									HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(playerAction.cell, prevCellData.currentFeatureType, prevCellData.currentBiome, null);
								});
							}
							else {
								hexGrid.RepaintAllTransitions(playerAction.cell, updateServer: false, action: () => {
									HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(playerAction.cell, prevCellData.currentFeatureType, prevCellData.currentBiome, null);
								});
							}
							break;
						}
					}
					// special for keep, revert terrain inside keep range 1
					if (buildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange == 1) {
						for (int i = 0; i < recycleCell.neighbors.Length; i++) {
							var keepCell = recycleCell.neighbors[i];
							for (int j = 0; j < playerAction.prevCellDatas.Count; j++) {
								HexCellData prevCellData = playerAction.prevCellDatas[j];
								if (prevCellData.coordinates.Equals(keepCell.Coordinates)) {
									if (keepCell.Elevation != prevCellData.elevation) {
										HexMapEditor.SetElevationStatic(keepCell, prevCellData.elevation, false, () => {
											HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(keepCell, prevCellData.currentFeatureType, prevCellData.currentBiome, null);
										});
									} else {
										HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(keepCell, prevCellData.currentFeatureType, prevCellData.currentBiome, null);
									}
								}
							}
						}
					}
				});
				// set back terrain first, then remove building and reduce points
				if (playerAction.prevCellDatas != null && playerAction.prevCellDatas.Count > 1) {
					UndoRestoreMap(playerAction, setTerrainAction);
				} else if (playerAction.prevCellDatas != null && playerAction.prevCellDatas.Count == 1) {
					setTerrainAction.Invoke();
				}
			}
			// Points are subtracted and the card returned to the hand whether or not a matching
			// building was found.
			AddPoints(-1 * playerAction.points);
			AddBuilding(buildingType, (LegendaryBuildingType) playerAction.enumIndex2, 1, false);

			// Undoing a keep resets the keep UI, lowers the keep level by one and hides the cell's
			// building button.
			if (buildingType == BuildingType.Keep) {
				// reset keep upgrade
				gameMenu.SetKeepUpgradeButtonActive(false);
				gameMenu.SetKeepProgress(0);
				gameMenu.SetKeepLevelButton(0);
				localPlayer.SetCurrentKeepLevel(localPlayer.GetCurrentKeepLevel() - 1);
				gameMenu.inWorldUiPoolingSystem.GetPooledBuildingButton(playerAction.cell).HidePooledObject();
			}

			onPlayerUndoBuilding?.Invoke(Configurations._configs.buildings.GetBuildingByType(buildingType), playerAction.points);

			// check new deck selections
			if (GameData.loadedData.GetCurrentGameMode() is GameMode.Challenge or GameMode.MultiplayerVS or GameMode.MultiplayerCoop) {
				var building = Configurations._configs.buildings.GetBuildingByType(buildingType);
				CheckNewlyUnlockedBuildings(building, -1 * playerAction.points);
			}
		}
	}
}
