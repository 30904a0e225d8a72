/*
 * Decides when a match ends and what happens next. CheckWinLoseCondition works out a candidate
 * GameOverState from the local player's stored state, objectives, free cells, playable cards and
 * points, but applies nothing. HandleGameOverState or HandleGameOverStateImmediate then stores
 * that state on the local player, sets CurrentSettings.isOver, fires the static callbacks, saves
 * and shows the game-over panel. Rewards go through HandleGameOverRewards into AddReward, which
 * adds to static XP counters that only ResetXp zeroes. Everything reads the shared
 * GameData.loadedData mode and Game.currentGame, and Sandbox mode skips both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MyBox;

using TerraScape.Configs;
using TerraScape.Utilities;
using TerraScape.Networking;
using TerraScape.Objectives;
using TerraScape.Save;
using TerraScape.PlayerProfile;
using TerraScape.Settings;

namespace TerraScape.Gameplay
{
	/// <summary>
	/// Static, so the callbacks and XP counters below outlive a single game until ResetXp or
	/// reassignment.
	/// </summary>
	public static class GameOver
	{
		/// <summary>
		/// Medal thresholds for the current challenge. Outside Challenge mode each is 0, so a
		/// points &gt;= check against them passes for any non-negative score.
		/// </summary>
		public static int threeStarMapRankingPoints => GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge) ? GameData.loadedData.challengeData.GetChallengeRankingValue(MapRanking.Gold) : 0;
		public static int twoStarMapRankingPoints => GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge) ? GameData.loadedData.challengeData.GetChallengeRankingValue(MapRanking.Silver) : 0;
		public static int oneStarMapRankingPoints => GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge) ? GameData.loadedData.challengeData.GetChallengeRankingValue(MapRanking.Bronze) : 0;
		/// <summary>
		/// Points target for multiplayer; GameOverWon and the VS reward treat a value of 0 or less
		/// as having no goal.
		/// </summary>
		public static int multiplayerMapGoal => GameData.loadedData.GetMultiplayerMapGoal();

		/// <summary>
		/// Terminal states that count as a win in each mode, used only to choose the won or lost
		/// look of the game-over panel.
		/// </summary>
		private static List<GameOverState> freeWinningStates = new List<GameOverState> { GameOverState.SPWon, GameOverState.SPCannotBuildWon };
		private static List<GameOverState> challengeWinningStates = new List<GameOverState> { GameOverState.ChallengeCannotBuildWon, GameOverState.ChallengeWon };
		private static List<GameOverState> mpVsWinningStates = new List<GameOverState> { GameOverState.MPWon };
		/// <summary>
		/// In coop, MPGameOver is listed as a win as well as MPWon.
		/// </summary>
		private static List<GameOverState> mpCoopWinningStates = new List<GameOverState> { GameOverState.MPWon, GameOverState.MPGameOver };

		/// <summary>
		/// Sandbox and any unlisted mode get a fresh empty list, so their panel is always shown as
		/// not won.
		/// </summary>
		private static List<GameOverState> winningStates
		{
			get
			{
				switch (GameData.loadedData.GetCurrentGameMode())
				{
					case GameMode.Free: return freeWinningStates;
					case GameMode.Challenge: return challengeWinningStates;
					case GameMode.MultiplayerVS: return mpVsWinningStates;
					case GameMode.MultiplayerCoop: return mpCoopWinningStates;
					case GameMode.Sandbox:
					default: return new List<GameOverState>();
				}
			}
		}

		/// <summary>
		/// Fired just before onGameOverCallback, and only when the state being handled grants
		/// rewards.
		/// </summary>
		public static Action onHandleRewardsCallback;
		/// <summary>
		/// Within one HandleGameOverState call this can fire twice: once when isOver flips to true
		/// and again just before the panel is shown.
		/// </summary>
		public static Action<GameOverState> onGameOverCallback;

		/// <summary>
		/// startXp is the profile XP at the last ResetXp, receivedXp the XP granted since then, and
		/// receivedMedalXp the challenge-medal part of receivedXp.
		/// </summary>
		public static int startXp;
		public static int receivedXp;
		public static int receivedMedalXp;

		/// <summary>
		/// Applies a state only when it is not running and differs from the player's stored state,
		/// deriving three flags from it: end play, recycle all cards, grant rewards. Returns
		/// CurrentSettings.isOver, unchanged in Sandbox.
		/// </summary>
		public static bool HandleGameOverState(GameOverState gameOverState)
		{
			if (GameData.loadedData.GetCurrentGameMode().NotEquals(GameMode.Sandbox))
			{
				var currentGame = Game.currentGame;
				var localPlayer = currentGame.localPlayer;
				// This guard makes a repeated call with the same state a no-op, so rewards, saving
				// and the panel happen once per transition.
				if (gameOverState.NotEquals(GameOverState.running) && localPlayer.GetGameOverState().NotEquals(gameOverState))
				{
					// Flag table: SPWon, MPWon and ChallengeWon set nothing, so play continues
					// after a win; ChallengeLost, ChallengeCannotBuildWon, MPMapFull and
					// MPGameOver end play and grant rewards; MPCannotBuild ends play without
					// rewards in VS only; any other state sets all three.
					bool cancelGame = false,
							 recycleAll = false,
							 handleRewards = false;

					if (gameOverState.Equals(GameOverState.SPWon) || gameOverState.Equals(GameOverState.MPWon))
					{
						cancelGame = false;
						recycleAll = false;
						handleRewards = false;
					}
					else if (gameOverState.Equals(GameOverState.ChallengeWon))
					{
						cancelGame = false;
						recycleAll = false;
						handleRewards = false;
					}
					else if (gameOverState.Equals(GameOverState.ChallengeLost) || gameOverState.Equals(GameOverState.ChallengeCannotBuildWon))
					{
						cancelGame = true;
						recycleAll = false;
						handleRewards = true;
					}
					else if (gameOverState.Equals(GameOverState.MPMapFull) || gameOverState.Equals(GameOverState.MPGameOver))
					{
						cancelGame = true;
						recycleAll = false;
						handleRewards = true;
					}
					else if (gameOverState.Equals(GameOverState.MPCannotBuild))
					{
						// A player already at MPGameOver keeps all three flags false for
						// MPCannotBuild.
						if (localPlayer.GetGameOverState().NotEquals(GameOverState.MPGameOver))
						{
							if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
							{
								cancelGame = false;
								recycleAll = false;
								handleRewards = false;
							}
							else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS))
							{
								cancelGame = true;
								recycleAll = false;
								handleRewards = false;
							}
						}
					}
					else if (gameOverState.NotEquals(GameOverState.running))
					{
						// Reached by the remaining states, such as SPLost, SPMapFullWon or
						// SPCannotBuildLost.
						cancelGame = true;
						recycleAll = true;
						handleRewards = true;
					}

					// isOver is only written when it changes, so a non-ending state arriving while
					// isOver is true sets it back to false, and the callback and recycling run
					// only on that change.
					if (CurrentSettings.isOver.NotEquals(cancelGame))
					{
						CurrentSettings.isOver = cancelGame;
						if (cancelGame)
						{
							onGameOverCallback?.Invoke(gameOverState);
						}

						// Recycling is skipped when the player holds no selectable cards.
						if (recycleAll && localPlayer.HasCurrentSelectableCards())
						{
							Game.currentGame.RecycleAll();
						}
					}

					if (handleRewards)
					{
						// Rewards use the player's points at this moment, before the panel is
						// shown.
						HandleGameOverRewards(gameOverState, localPlayer.GetCurrentPoints());
					}

					if (cancelGame)
					{
						currentGame.gameMenu.HideBuildingsPanelOnGameOver();
						// The game is saved as soon as play ends, before the state is stored
						// below.
						SaveLoadManager.Instance.SaveCurrentGame(null);
					}

					if (gameOverState.NotEquals(GameOverState.running))
					{
						if (localPlayer.GetGameOverState().NotEquals(gameOverState))
						{
							// Stored before any callback runs, so a later call with this same
							// state is stopped by the guard above.
							localPlayer.SetGameOverState(gameOverState);

							// MPGameOver is recorded but gets no callbacks and no panel from this
							// method.
							if (gameOverState.NotEquals(GameOverState.MPGameOver))
							{
								// if no recycle -> get the last deck progress
								if (recycleAll && Game.currentGame.gameMenu.IsDeckButtonProgressUpdating())
								{
									// When cards were recycled and the deck progress bar is still
									// updating, the callbacks and panel are handed to AddPoints(0,
									// ...) as its completion action; otherwise they run at once in
									// the same order.
									Game.currentGame.AddPoints(0, () =>
									{
										if (handleRewards)
										{
											onHandleRewardsCallback?.Invoke();
										}
										onGameOverCallback?.Invoke(gameOverState);
										// The won flag comes from winningStates for the current
										// mode, so the same state can show as won in one mode and
										// lost in another.
										currentGame.gameMenu.ShowGameOverPanel(winningStates.Contains(gameOverState));
										GameManager.highscores.SaveCurrentPeriodicChallengeHighscoreToSteamLeaderboards();
									});
								}
								else
								{
									if (handleRewards)
									{
										onHandleRewardsCallback?.Invoke();
									}
									onGameOverCallback?.Invoke(gameOverState);
									currentGame.gameMenu.ShowGameOverPanel(winningStates.Contains(gameOverState));
									GameManager.highscores.SaveCurrentPeriodicChallengeHighscoreToSteamLeaderboards();
								}
							}
						}
					}
					else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
					{
						if (gameOverState.NotEquals(localPlayer.GetGameOverState()))
						{
							localPlayer.SetGameOverState(gameOverState);
						}
					}
				}
				// check coop cannot build loss situation
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop) &&
								 localPlayer.GetGameOverState().Equals(GameOverState.MPCannotBuild) &&
								 gameOverState.Equals(GameOverState.running))
				{
					// Coop resume: a player stuck at MPCannotBuild who is told running again gets
					// play back, with isOver cleared directly even though it was never set by
					// MPCannotBuild in coop.
					CurrentSettings.isOver = false;
					localPlayer.SetGameOverState(gameOverState);
				}
			}

			return CurrentSettings.isOver;
		}
		/// <summary>
		/// Unlike HandleGameOverState there is no change guard, no recycling and no rewards: the
		/// state is always stored, and isOver is only ever set true here, never cleared.
		/// </summary>
		public static bool HandleGameOverStateImmediate(GameOverState gameOverState, bool forceGameOver = false)
		{
			if (GameData.loadedData.GetCurrentGameMode().NotEquals(GameMode.Sandbox))
			{
				var localPlayer = Game.currentGame.localPlayer;
				var currentGame = Game.currentGame;

				Debug.LogFormat("%% HandleGameOverStateImmediate: {0} (prev: {1})", gameOverState, localPlayer.GetGameOverState());

				bool cancelGame = false;
				// Non-ending states. MPCannotBuild ends play only in VS and leaves cancelGame
				// false in every other mode.
				if (gameOverState.Equals(GameOverState.running) ||
						gameOverState.Equals(GameOverState.SPWon) ||
						gameOverState.Equals(GameOverState.MPWon) ||
						gameOverState.Equals(GameOverState.ChallengeWon) ||
						gameOverState.Equals(GameOverState.ScenarioJustWon))
				{
					cancelGame = false;
				}
				else if (gameOverState.Equals(GameOverState.MPCannotBuild))
				{
					if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
					{
						cancelGame = false;
					}
					else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS))
					{
						cancelGame = true;
					}
				}
				else
				{
					cancelGame = true;
				}

				localPlayer.SetGameOverState(gameOverState);

				// forceGameOver ends play even for a winning or running state, e.g. SPWon with
				// forceGameOver true still saves and shows the panel as won.
				if (cancelGame || forceGameOver)
				{
					CurrentSettings.isOver = cancelGame || forceGameOver;

					onGameOverCallback?.Invoke(gameOverState);

					currentGame.gameMenu.HideBuildingsPanelOnGameOver();
					SaveLoadManager.Instance.SaveCurrentGame(null);
					// Here the highscore upload runs before the panel and also for MPGameOver,
					// which skips only the panel.
					GameManager.highscores.SaveCurrentPeriodicChallengeHighscoreToSteamLeaderboards();

					if (gameOverState.NotEquals(GameOverState.MPGameOver))
					{
						currentGame.gameMenu.ShowGameOverPanel(winningStates.Contains(gameOverState));
					}
				}
			}

			return CurrentSettings.isOver;
		}

		/// <summary>
		/// Only computes a state. Checks run in a fixed order and the first result that differs
		/// from the current state is returned: lose objective, then pending deck or keep actions
		/// hold the current state, then per mode map full, cannot build and goal reached.
		/// </summary>
		public static GameOverState CheckWinLoseCondition(int points)
		{
			var currentGameOverState = Game.currentGame.localPlayer.GetGameOverState();
			// The substitution changes only this local copy; the helper checks below read the
			// player's stored state directly.
			if (Game.currentGame.localPlayer.GetGameOverState().Equals(GameOverState.ScenarioJustWon))
			{
				currentGameOverState = GameOverState.SPWon;
			}

			// MPGameOver is final; no further check can replace it.
			if (currentGameOverState.Equals(GameOverState.MPGameOver))
			{
				return currentGameOverState;
			}

			var gameOverState = GameOverRequirement();
			if (gameOverState.NotEquals(currentGameOverState))
			{
				return gameOverState;
			}

			// A pending deck choice or keep upgrade means the player still has a move, so
			// fullness, buildability and goal are not checked.
			if (Game.currentGame.localPlayer.HasDeckChoice() ||
				 Game.currentGame.localPlayer.CanUpgradeKeep())
			{
				return currentGameOverState;
			}

			// Example in VS with a goal of 500, 520 points, state running and free cells: map full
			// and cannot build both return running, so GameOverWon yields MPWon.
			if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Free) ||
				 GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS) ||
				 GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
			{
				gameOverState = GameOverMapFull(points);
				if (gameOverState.NotEquals(currentGameOverState))
				{
					return gameOverState;
				}

				gameOverState = GameOverCannotBuild(points);
				if (gameOverState.NotEquals(currentGameOverState))
				{
					return gameOverState;
				}

				gameOverState = GameOverWon(points);
				if (gameOverState.NotEquals(currentGameOverState))
				{
					return gameOverState;
				}
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge))
			{
				gameOverState = GameOverCannotBuild(points);
				if (gameOverState.NotEquals(currentGameOverState))
				{
					return gameOverState;
				}

				gameOverState = GameOverWon(points);
				if (gameOverState.NotEquals(currentGameOverState))
				{
					return gameOverState;
				}
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Sandbox))
			{
				gameOverState = GameOverMapFull(points);
				if (gameOverState.NotEquals(currentGameOverState))
				{
					return gameOverState;
				}
			}

			return currentGameOverState;
		}
		/// <summary>
		/// Any free buildable cell means the map is not full. Otherwise it is full unless some held
		/// extra card has a target: a recycle card and a demolishable building, a merge card and a
		/// demolishable merged building, or a joker and a demolishable blocker.
		/// </summary>
		public static GameOverState GameOverMapFull(int points)
		{
			var localPlayer = Game.currentGame.localPlayer;

			bool hasAnyFreeBuildableCell = Game.currentGame.hexGrid.HasAnyFreeBuildableCell();
			if (hasAnyFreeBuildableCell)
			{
				return localPlayer.GetGameOverState();
			}

			bool hasDemolitions = localPlayer.GetCurrentSelectableExtraCards(ExtraCardType.Recycle).count > 0; // recycling
			bool hasMergeCards = localPlayer.GetCurrentSelectableExtraCards(ExtraCardType.Merge).count > 0; // merge
			bool hasJokerCards = localPlayer.GetCurrentSelectableExtraCards(ExtraCardType.Joker).count > 0; // joker

			bool todoHasDemolishableBuildings = Game.currentGame.hexGrid.HasAnyDemolishableBuilding();
			bool todoHasDemolishableMergedBuildings = Game.currentGame.hexGrid.HasAnyDemolishableMergedBuilding();
			bool todoHasDemolishableBlockers = Game.currentGame.hexGrid.HasAnyDemolishableBlocker();

			bool mapIsFull = !((hasDemolitions && todoHasDemolishableBuildings) ||
												 (hasMergeCards && todoHasDemolishableMergedBuildings) ||
												 (hasJokerCards && todoHasDemolishableBlockers));
			if (mapIsFull)
			{
				Debug.LogFormat("%% mapIsFull: {0} = hasAnyFreeBuildableCell: {1} || !(hasAnyDemolishableBuilding: {2} && hasDemolitions: {3})",
																						mapIsFull,
																						hasAnyFreeBuildableCell,
																						todoHasDemolishableBuildings,
																						hasDemolitions);

				// All multiplayer modes, and Free on a map with IsKingdomTerra, report MPMapFull.
				if (GameData.loadedData.IsCurrentGameModeMultiplayer() ||
					 (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Free) && Game.currentGame.currentMapInfo.IsKingdomTerra))
				{
					Debug.LogFormat("!!!!!!!! MAP IS BUILT-UP");
					return GameOverState.MPMapFull;
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Free))
				{
					Debug.LogFormat("!!!!!!!! MAP IS BUILT-UP");
					if (Game.currentGame.currentMapInfo.IsKingdomTerra)
					{
						return GameOverState.SPMapFullWon;
					}
					else
					{
						Debug.LogFormat("!!!!!!!! MAP IS BUILT-UP");
						// On other Free maps the result depends on whether the player had already
						// won: SPWon gives SPMapFullWon, anything else SPMapFullLost.
						if (localPlayer.GetGameOverState().Equals(GameOverState.SPWon))
						{
							return GameOverState.SPMapFullWon;
						}
						else
						{
							return GameOverState.SPMapFullLost;
						}
					}
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge) ||
								 GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Sandbox))
				{
					Debug.LogFormat("!!!!!!!! MAP IS BUILT-UP");
					return GameOverState.SPMapFullWon;
				}
			}

			// Also returned when the map is not full, so callers see no change.
			return localPlayer.GetGameOverState();
		}
		/// <summary>
		/// An active winning requirement from the objectives blocks any win. A win is only reported
		/// from running, and SetShownGameOverPanel(true) is called before returning it.
		/// </summary>
		public static GameOverState GameOverWon(int points)
		{
			var currentGameOverState = Game.currentGame.localPlayer.GetGameOverState();

			if (GlobalObjectiveManager.HasActiveWinningRequirement())
			{
				return currentGameOverState;
			}

			if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge))
			{
				// The bronze threshold is enough: with bronze at 1000, a score of 1000 returns
				// ChallengeWon.
				if (currentGameOverState.Equals(GameOverState.running) &&
					 points >= oneStarMapRankingPoints)
				{
					Debug.LogFormat("!!!!!!!! YOU REACHED {0} POINTS - YOU WON =)", threeStarMapRankingPoints);

					Game.currentGame.gameMenu.SetShownGameOverPanel(true);

					return GameOverState.ChallengeWon;
				}
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS))
			{
				// A goal of 0 or less disables the multiplayer win, so a VS or coop game with no
				// goal never ends here.
				if (currentGameOverState.Equals(GameOverState.running) &&
					 multiplayerMapGoal > 0 && points >= multiplayerMapGoal)
				{
					Debug.LogFormat("!!!!!!!! YOU REACHED {0} POINTS - YOU WON IN MULTIPLAYER VERSUS =)", multiplayerMapGoal);

					Game.currentGame.gameMenu.SetShownGameOverPanel(true);

					return GameOverState.MPWon;
				}
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
			{
				if (currentGameOverState.Equals(GameOverState.running) &&
					 multiplayerMapGoal > 0 && points >= multiplayerMapGoal)
				{
					Debug.LogFormat("!!!!!!!! YOU REACHED {0} POINTS TOGETHER - YOU ALL WON IN MULTIPLAYER COOP =)", multiplayerMapGoal);

					Game.currentGame.gameMenu.SetShownGameOverPanel(true);

					return GameOverState.MPWon;
				}
			}

			return currentGameOverState;
		}
		/// <summary>
		/// Cell-aware variant of GameOverCannotBuild. In Challenge it ignores extra cards;
		/// elsewhere it weighs free land and water cells, card ground types, recycling targets and
		/// remaining deck selections before mapping the outcome through
		/// GetGameOverStateOnCannotBuild.
		/// </summary>
		public static GameOverState GameOverCannotBuildWithoutRecycling(int points)
		{
			var localPlayer = Game.currentGame.localPlayer;

			GameOverState currentGameOverState = localPlayer.GetGameOverState();

			if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge))
			{
				bool hasSelectableBuildings = localPlayer.GetCurrentSelectableBuildings().Count > 0;
				if (!hasSelectableBuildings &&
					 (currentGameOverState.Equals(GameOverState.running) || currentGameOverState.Equals(GameOverState.ChallengeWon)))
				{
					var challengeRankings = GameData.loadedData.challengeData.GetChallengeRankings();
					// Picks the last ranking in list order whose threshold the score meets. A None
					// ranking or a zero threshold counts as a loss, anything else as a win with
					// that medal.
					var lastReachedChallenge = challengeRankings.LastOrDefault(x => points >= x.points);
					if (lastReachedChallenge.mapRanking.Equals(MapRanking.None) || lastReachedChallenge.points == 0)
					{
						Debug.LogFormat("!!!!!!!! YOU CANNOT BUILD ANYTHING NEW");

						return GameOverState.ChallengeLost;
					}
					else
					{
						Debug.LogFormat("!!!!!!!! YOU WON WITH: {0}", lastReachedChallenge.mapRanking);

						return GameOverState.ChallengeCannotBuildWon;
					}
				}
			}
			else
			{
				bool canBuild = false, hasDeckSelection = false;

				// When a deck action is pending the cell analysis is skipped and the player counts
				// as able to build.
				bool hasSelectableDecks = localPlayer.CanUpgradeKeep() || localPlayer.CanChooseNewDeck() || localPlayer.HasDeckChoice();
				if (!hasSelectableDecks)
				{
					List<BuildingStack> selectableBuildings = localPlayer.GetCurrentSelectableBuildings();
					bool hasSelectableBuildings = selectableBuildings.Count > 0;

					bool hasSelectableExtraCard = localPlayer.GetCurrentSelectableExtraCards(ExtraCardType.Recycle).count > 0;
					localPlayer.GetCurrentSelectableExtraCards(ExtraCardType.Merge);
					localPlayer.GetCurrentSelectableExtraCards(ExtraCardType.Joker);

					int countLeveledBuildings, countLandBuildings, countWaterBuildings, countMergedLeveledBuildings;
					int countWaterCells, countLandCells, countLandMergedLeveledBuildings, countWaterMergedLeveledBuildings, countBlockers;
					// Of these counts only the free land and water cell counts are used below.
					Game.currentGame.hexGrid.GetCellCount(out countLeveledBuildings,
																					 out countLandBuildings,
																					 out countWaterBuildings,
																					 out countMergedLeveledBuildings,
																					 out countWaterCells,
																					 out countLandCells,
																					 out countLandMergedLeveledBuildings,
																					 out countWaterMergedLeveledBuildings,
																					 out countBlockers);

					bool canBuildLandBuilding = countLandCells > 0,
							 canBuildWaterBuilding = countWaterCells > 0;

					// The quick path needs a card plus free cells of both kinds; the steps below
					// loosen this one ground type at a time.
					canBuild = hasSelectableBuildings && canBuildLandBuilding && canBuildWaterBuilding;

					Debug.LogFormat("%% hasSelectableBuildings: {0} | {1} {2} {3}",
																		hasSelectableBuildings,
																		canBuildLandBuilding,
																		canBuildWaterBuilding,
																		hasSelectableExtraCard);
					if (!canBuild)
					{
						// With only one kind of free cell, a card whose ground type matches that
						// kind is enough. When both kinds are free but no card is held, the loop
						// is skipped.
						if (!canBuildLandBuilding || !canBuildWaterBuilding)
						{
							for (int i = 0; i < selectableBuildings.Count; i++)
							{
								Building building = Configurations._configs.buildings.GetBuildingByType(selectableBuildings[i].buildingType);
								if (building.GroundType.Equals(GroundType.Land) && canBuildLandBuilding)
								{
									canBuild = true;
									break;
								}
								else if (building.GroundType.Equals(GroundType.Water) && canBuildWaterBuilding)
								{
									canBuild = true;
									break;
								}
							}
						}

						// With a recycle card, a card of a ground type counts as buildable when a
						// demolishable building of the same type exists, land checked before
						// water.
						if (!canBuild && selectableBuildings.Count > 0 && hasSelectableExtraCard)
						{
							bool selectableLandBuildings = false, selectableWaterBuildings = false;
							for (int i = 0; i < selectableBuildings.Count; i++)
							{
								Building building = Configurations._configs.buildings.GetBuildingByType(selectableBuildings[i].buildingType);
								if (building.GroundType.Equals(GroundType.Land))
								{
									selectableLandBuildings = true;
								}
								else if (building.GroundType.Equals(GroundType.Water))
								{
									selectableWaterBuildings = true;
								}
							}

							if (selectableLandBuildings)
							{
								canBuild = Game.currentGame.hexGrid.HasDemolishableLandBuildings();
							}

							if (!canBuild && selectableWaterBuildings)
							{
								canBuild = Game.currentGame.hexGrid.HasDemolishableWaterBuildings();
							}
						}

						if (!canBuild)
						{
							// Last resort: deck selections left at the current points and
							// selectable decks, plus any unlocked non-keep building matching a
							// free ground type.
							bool hasDeckSel = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0;

							Debug.LogFormat("%% hasDeckSelection: {0}, hasSelectableDecks: {1}",
																					hasDeckSel,
																					localPlayer.HasSelectableDecks());

							if (hasDeckSel && localPlayer.HasSelectableDecks())
							{
								List<Building> buildingList = Configurations._configs.buildings.GetAllBuildingsExceptKeep();
								for (int i = 0; i < buildingList.Count; i++)
								{
									Building building = buildingList[i];
									if (building.GroundType.Equals(GroundType.Land) &&
										 canBuildLandBuilding &&
										 building.IsUnlocked())
									{
										hasDeckSelection = true;
										break;
									}
									else if (building.GroundType.Equals(GroundType.Water) &&
													 canBuildWaterBuilding &&
													 building.IsUnlocked())
									{
										hasDeckSelection = true;
										break;
									}
								}
							}
						}
					}
					Debug.LogFormat("%% Canbuild: {0} ({1} || {2})",
													canBuild || hasDeckSelection,
													canBuild,
													hasDeckSelection);
					canBuild = canBuild || hasDeckSelection;
				}

				// Pending deck actions count as being able to build.
				currentGameOverState = GetGameOverStateOnCannotBuild(localPlayer,
																														 currentGameOverState,
																														 hasSelectableDecks || canBuild,
																														 hasDeckSelection);
			}

			return currentGameOverState;
		}
		/// <summary>
		/// Card-only check. Challenge ends when no buildings or extra cards are left; other modes
		/// end only when there are no buildings, no extra cards, no deck actions and no deck
		/// selections left at the current points.
		/// </summary>
		public static GameOverState GameOverCannotBuild(int points)
		{
			var localPlayer = Game.currentGame.localPlayer;

			GameOverState currentGameOverState = localPlayer.GetGameOverState();

			if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge))
			{
				bool hasSelectableBuildings = localPlayer.GetCurrentSelectableBuildings().Count > 0,
						 hasSelectableRecycle = localPlayer.GetCurrentSelectableExtraCards().Count > 0;
				if (!hasSelectableBuildings && !hasSelectableRecycle &&
					 (currentGameOverState.Equals(GameOverState.running) || currentGameOverState.Equals(GameOverState.ChallengeWon)))
				{
					var challengeRankings = GameData.loadedData.challengeData.GetChallengeRankings();
					var lastReachedChallenge = challengeRankings.LastOrDefault(x => points >= x.points);
					if (lastReachedChallenge.mapRanking.Equals(MapRanking.None) || lastReachedChallenge.points == 0)
					{
						Debug.LogFormat("!!!!!!!! YOU CANNOT BUILD ANYTHING NEW");

						return GameOverState.ChallengeLost;
					}
					else
					{
						Debug.LogFormat("!!!!!!!! YOU WON WITH: {0}", lastReachedChallenge.mapRanking);

						return GameOverState.ChallengeCannotBuildWon;
					}
				}
			}
			else
			{
				bool hasSelectableBuildings = localPlayer.GetCurrentSelectableBuildings().Count > 0,
						 hasSelectableExtraCard = localPlayer.GetCurrentSelectableExtraCards().Count > 0;

				bool hasSelectableDecks = localPlayer.CanUpgradeKeep() || localPlayer.CanChooseNewDeck() || localPlayer.HasDeckChoice();

				bool hasDeckSelection = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0;

				if (!hasSelectableBuildings && !hasSelectableExtraCard && !hasSelectableDecks && !hasDeckSelection)
				{
					currentGameOverState = GetGameOverStateOnCannotBuild(localPlayer, currentGameOverState, false, false);
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
				{
					// In coop, having anything playable always returns running, which lets
					// HandleGameOverState resume a player who was at MPCannotBuild.
					return GameOverState.running;
				}
			}

			return currentGameOverState;
		}

		/// <summary>
		/// Maps cannot-build to a per-mode state. Free: scenario maps give SPCannotBuildWon only
		/// after SPWon and SPCannotBuildLost otherwise; other maps give SPCannotBuildWon. VS gives
		/// MPCannotBuild only from running; coop from running or MPWon. Any other case keeps the
		/// current state.
		/// </summary>
		private static GameOverState GetGameOverStateOnCannotBuild(NetworkPlayer localPlayer,
																															 GameOverState currentGameOverState,
																															 bool canBuild,
																															 bool possibleToSelectBuildingsWithGroundType)
		{
			if (!canBuild)
			{
				if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Free))
				{
					if (Game.currentGame.currentMapInfo.IsScenarioTerra)
					{
						if (currentGameOverState.Equals(GameOverState.SPWon))
						{
							Debug.LogFormat("!!!!!!!! YOU CANNOT BUILD ANYTHING NEW");
							return GameOverState.SPCannotBuildWon;
						}
						else
						{
							return GameOverState.SPCannotBuildLost;
						}
					}
					else
					{
						Debug.LogFormat("!!!!!!!! YOU CANNOT BUILD ANYTHING NEW");
						return GameOverState.SPCannotBuildWon;
					}
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS))
				{
					if (currentGameOverState.Equals(GameOverState.running))
					{
						Debug.LogFormat("!!!!!!!! YOU CANNOT BUILD ANYTHING NEW");
						return GameOverState.MPCannotBuild;
					}
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop) &&
								 (currentGameOverState.Equals(GameOverState.running) || currentGameOverState.Equals(GameOverState.MPWon)))
				{
					Debug.LogFormat("!!!!!!!! YOU CANNOT BUILD ANYTHING NEW");

					return GameOverState.MPCannotBuild;
				}
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop) &&
							 currentGameOverState.NotEquals(GameOverState.running))
			{
				currentGameOverState = GameOverState.running;

				Debug.LogFormat("%% !! CANNOT BUILD REFVERTED -> {0}", currentGameOverState);
			}

			return currentGameOverState;
		}
		/// <summary>
		/// Only a running player can lose through a completed lose objective. Challenge is not
		/// listed, so its state is returned unchanged.
		/// </summary>
		private static GameOverState GameOverRequirement()
		{
			var currentGameOverState = Game.currentGame.localPlayer.GetGameOverState();

			if (currentGameOverState.Equals(GameOverState.running) &&
				 GlobalObjectiveManager.HasCompletedLoseRequirement())
			{
				if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Free))
				{
					return GameOverState.SPLost;
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS))
				{
					return GameOverState.MPGameOver;
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
				{
					return GameOverState.MPGameOver;
				}
				else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Sandbox))
				{
					return GameOverState.SPLost;
				}
			}

			return currentGameOverState;
		}

		/// <summary>
		/// Cheating grants nothing, stats included. Free and coop pay by reached tier, Challenge by
		/// new medals, VS in proportion to the goal; every mode except Sandbox then adds the stats
		/// reward.
		/// </summary>
		public static void HandleGameOverRewards(GameOverState gameOverState, int points)
		{
			if (GameManager.PlayerIsCheating())
			{
				return;
			}

			if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Free))
			{
				AddRewardForCurrentTier(points);
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.Challenge))
			{
				TryAddRewardForNewChallengeHighscore(points);
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerVS))
			{
				AddRewardForMultiplayerVS(points);
			}
			else if (GameData.loadedData.GetCurrentGameMode().Equals(GameMode.MultiplayerCoop))
			{
				AddRewardForCurrentTier(points);
			}

			if (GameData.loadedData.GetCurrentGameMode().NotEquals(GameMode.Sandbox))
			{
				AddRewardForStats();
			}
		}

		/// <summary>
		/// Only newly earned medals pay. The loop walks MapRanking values down from the new one to
		/// just above the old one: old 1 and new 3 grant the rewards for 3 and 2, each also counted
		/// in receivedMedalXp.
		/// </summary>
		public static void TryAddRewardForNewChallengeHighscore(int points, ThemeType themeType = ThemeType.Default)
		{
			var cr = GetChallengeRanking(points);

			if (GameManager.IsNewChallengeHighscore(cr.mapRanking, out MapRanking old))
			{
				for (int i = (int)cr.mapRanking; i > (int)old; i--)
				{
					int val = GameManager.GetChallengeRewardByRanking((MapRanking)i);
					receivedMedalXp += val;
					AddReward(val, themeType);
				}
			}
		}

		/// <summary>
		/// A periodic challenge ranks the score with its own table and echoes the score as points.
		/// Otherwise rankings are scanned from the end and the first met threshold wins; none met
		/// gives a default ChallengeRanking.
		/// </summary>
		private static ChallengeRanking GetChallengeRanking(int points)
		{
			if (GameData.loadedData.IsPeriodicChallenge)
			{
				var ranking = new ChallengeRanking
				{
					mapRanking = GameData.loadedData.PeriodicChallenge.GetMapRanking(points),
					points = points
				};
				return ranking;
			}
			else
			{
				var challengeRankings = GameData.loadedData.challengeData.rankings;
				for (int i = challengeRankings.Count - 1; i >= 0; i--)
				{
					var cr = challengeRankings[i];
					if (points >= cr.points)
					{
						return cr;
					}
				}

				return new ChallengeRanking();
			}
		}

		public static void AddRewardForCurrentTier(int points, ThemeType themeType = ThemeType.Default)
		{
			// Points are scaled with the default game speed multiplier before the tier is looked
			// up.
			var tier = Game.currentGame.currentMapInfo.GetCurrentReachedTierFromPoints(points, GameData.defaultGameSpeedPointsMultiplier);

			if (!tier.tierType.Equals(TierType.None))
			{
				Tier rTier = Configurations._configs.tiers.GetTierByType(tier.tierType);
				// The tier reward is scaled by the map multiplier and truncated, e.g. 150 times
				// 1.5 gives 225; a missing tier config still calls AddReward with 0.
				int reward = rTier != null ? (int)(rTier.Reward * Game.currentGame.currentMapInfo.MapTierRewardMultiplier) : 0;

				AddReward(reward, themeType);
			}
		}

		/// <summary>
		/// Pays points divided by the goal times the map's base reward, truncated: 300 of 500 with
		/// a base of 200 gives 120. The result is not capped, so passing the goal pays more than
		/// the base.
		/// </summary>
		public static void AddRewardForMultiplayerVS(int points, ThemeType themeType = ThemeType.Default)
		{
			int maxReward = Game.currentGame.currentMapInfo.MultiplayerVSBaseReward;
			int mapGoal = GameData.loadedData.GetMultiplayerMapGoal();
			// Without a goal the divisor is the player's own points, at least 1, which gives the
			// full base reward when both point values match.
			AddReward((int)(((float)points / (mapGoal > 0 ? mapGoal : Mathf.Max(1, Game.currentGame.localPlayer.GetPlayerPoints()))) * maxReward), themeType);
		}

		/// <summary>
		/// Same formula as AddRewardForMultiplayerVS, but only returns the amount, and returns 0
		/// when the player is cheating.
		/// </summary>
		public static int GetRewardForMultiplayerVS(int points, ThemeType themeType = ThemeType.Default)
		{
			if (GameManager.PlayerIsCheating())
			{
				return 0;
			}

			int maxReward = Game.currentGame.currentMapInfo.MultiplayerVSBaseReward;
			int mapGoal = GameData.loadedData.GetMultiplayerMapGoal();
			return (int)(((float)points / (mapGoal > 0 ? mapGoal : Mathf.Max(1, Game.currentGame.localPlayer.GetPlayerPoints()))) * maxReward);
		}

		/// <summary>
		/// Sums stat value times XP over every configured reward entry: a stat of 10 at 5 XP and
		/// one of 3 at 20 XP give 110.
		/// </summary>
		public static void AddRewardForStats(ThemeType themeType = ThemeType.Default)
		{
			int val = 0;
			var rewards = Configurations._configs.rewardXPs.GetAllRewards();

			GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
			for (int i = 0; i < rewards.Length; i++)
			{
				val += gameStats.GetStatByType(rewards[i].gameStatType) * rewards[i].xp;
			}

			AddReward(val, themeType);
		}

		/// <summary>
		/// Every grant goes through here, so receivedXp always matches what was added to the
		/// profile's theme experience since the last ResetXp.
		/// </summary>
		public static void AddReward(int xp, ThemeType themeType = ThemeType.Default)
		{
			Debug.LogFormat("GAME OVER: AddReward: {0} XP", xp);

			receivedXp += xp;
			
			MetaProgression.GetPlayerProfileData().AddThemeExperience(xp, themeType);
		}

		/// <summary>
		/// The counters are only zeroed here, so without a call before a game's rewards the totals
		/// keep growing across games.
		/// </summary>
		public static void ResetXp(ThemeType themeType = ThemeType.Default)
		{
			startXp = MetaProgression.GetPlayerProfileData().GetThemeExperience(themeType);
			
			Debug.LogFormat("GAME OVER: ResetXp - START XP: {0}", startXp);

			receivedXp = 0;
			receivedMedalXp = 0;
		}
	}
}
