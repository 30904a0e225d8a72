/*
 * Decides whether a UI panel type may open and, as a side effect, closes panels that must not stay
 * open beside it. A static table maps each panel type to a rule function. CanOpen looks the type
 * up and runs its rule, and types without a rule may always open. Most rules first check a blocker
 * list through UiManager and refuse if any blocker is active; otherwise they close the active
 * panels on a closed list and allow the open. The Escape menu rule may also restore hidden UI
 * elements or set the console inactive.
 */
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.HintSystem;
using UnityEngine;

namespace TerraScape.UI
{
    public static class UiPanelDependencies
    {
        /// <summary>
        /// Maps a panel type to its rule. Several types share one rule: the four glossary panels
        /// all use CanOpenGlossary, and both multiplayer game-over panels use
        /// CanOpenMultiplayerGameOverPanel.
        /// </summary>
        private static readonly Dictionary<Type, Func<bool>> _dependencies;

        // BuildingPreviewPanel
        private static Type[] _buildingPreviewPanelClosedTypes;

        // MapRatingPanel
        private static Type[] _mapRatingBlockerTypes;
        private static Type[] _mapRatingClosedTypes;

        // RadialPanel
        private static Type[] _radialPanelBlockerTypes;
        private static Type[] _radialPanelClosedTypes;

        // GlossaryPanel
        private static Type[] _glossaryPanelBlockerTypes;
        private static Type[] _glossaryPanelClosedTypes;

        // EscMenuPanel
        private static Type[] _escMenuPanelClosedTypes;
        private static bool _iterativeEscape; // note: Does not make sense if all deps are in the same frame.

        // DeckSelectionPanel
        private static Type[] _deckSelectionPanelBlockerTypes;
        private static Type[] _deckSelectionPanelClosedTypes;

        // DeckChoicePanel
        private static Type[] _deckChoicePanelBlockerTypes;
        private static Type[] _deckChoicePanelClosedTypes;

        // DeckTreePanel
        private static Type[] _deckTreePanelBlockerTypes;
        private static Type[] _deckTreePanelClosedTypes;

        // LogPanel
        private static Type[] _logPanelBlockerTypes;
        private static Type[] _logPanelClosedTypes;

        // MultiplayerGameOverPanel
        private static Type[] _gameOverPanelClosedTypes;

        // WorldTooltipPanel
        private static Type[] _worldTooltipPanelBlockerTypes;

        // HintTooltipPanel
        private static Type[] _hintTooltipPanelBlockerTypes;

        /// <summary>
        /// Convenience overload that forwards typeof(T), so both forms consult the same table.
        /// </summary>
        public static bool CanOpen<T>()
        {
            return CanOpen(typeof(T));
        }

        /// <summary>
        /// This is not a pure query, because a matching rule may close other panels before
        /// returning true. A type with no entry returns true without touching any panel.
        /// </summary>
        public static bool CanOpen(Type type)
        {
            if (_dependencies.TryGetValue(type, out Func<bool> dependency))
            {
                return dependency();
            }

            return true;
        }

        /// <summary>
        /// Returns true at the first listed type that UiManager reports as active, and returns
        /// false for an empty list. The array is only read, never reassigned.
        /// </summary>
        private static bool IsBlocked(ref Type[] blockingTypes)
        {
            for (int i = 0; i < blockingTypes.Length; i++)
            {
                if (UiManager.IsActivePanel(blockingTypes[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Types that UiManager cannot find, or whose panel is already inactive, are skipped, so
        /// listing a panel that is not on screen does nothing. Each active match gets OnClose in
        /// list order.
        /// </summary>
        private static void CloseTypes(ref Type[] closedTypes)
        {
            for (int i = 0; i < closedTypes.Length; i++)
            {
                Panel panel;

                if (UiManager.TryGetPanel(closedTypes[i], out panel) && panel.isActive)
                {
                    panel.OnClose();
                }
            }
        }

        #region Deps
        /// <summary>
        /// Never refuses. It only closes an active WorldTooltipPanel first.
        /// </summary>
        private static bool CanOpenBuildingPreviewPanel()
        {
            CloseTypes(ref _buildingPreviewPanelClosedTypes);
            return true;
        }
        /// <summary>
        /// Blockers are checked before anything is closed, so a refused request leaves every panel
        /// as it was. Example: with RadialPanel and WorldTooltipPanel open and no blocker active,
        /// both get OnClose and true is returned. If DeckTreePanel is also open, false is returned
        /// and RadialPanel stays open.
        /// </summary>
        private static bool CanOpenMapRatingPanel()
        {
            if (IsBlocked(ref _mapRatingBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _mapRatingClosedTypes);
            return true;
        }

        private static bool CanOpenRadialPanel()
        {
            if (IsBlocked(ref _radialPanelBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _radialPanelClosedTypes);
            return true;
        }

        /// <summary>
        /// Shared by GlossaryPanel and its three sub-panels, so the same blocker and closed lists
        /// apply to all four.
        /// </summary>
        private static bool CanOpenGlossary()
        {
            if (IsBlocked(ref _glossaryPanelBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _glossaryPanelClosedTypes);
            return true;
        }

        /// <summary>
        /// When the Escape menu is already the topmost active panel, true is returned at once,
        /// without closing the listed panels and without running EscSpecialDependencies. Only when
        /// this check fails does EscPanelOpen decide.
        /// </summary>
        private static bool CanToggleEscMenu()
        {
            if (EscPanelClose())
            {
                return true;
            }

            // Works, because we are not iterative, or when we want to close the BuildingsPanel with an OnHover Building.
            return EscPanelOpen();
        }

        /// <summary>returns false if the deps should be checked again for the panel in the current frame.</summary>
        private static bool EscPanelClose()
        {
            if (UiManager.IsLastActivePanelOfType<EscMenuPanel>())
            {
                return true;
            }

            return false;
        }

        /// <summary>returns true, even if there are no deps, to allow opening multiple times.</summary>
        private static bool EscPanelOpen()
        {
            // Works, because we open it again, when pressing Esc key with open BuildingsPanel.
            if (_iterativeEscape && PlayerInput.IsKeyboard)
            {
                // Reached only when _iterativeEscape is set and input is keyboard. In that mode
                // the open is allowed only while BuildingsPanel is the topmost panel, and no
                // listed panels are closed.
                if (!UiManager.IsLastActivePanelOfType<BuildingsPanel>())
                {
                    return false;
                }
            }
            else
            {
                // If the Escape menu is already active and shows content besides itself, the open
                // is refused before anything is closed and before the special steps run.
                if (UiManager.TryGetActivePanel(out EscMenuPanel panel) && panel.isAnyContentActiveWithoutIfself)
                {
                    // Is active
                    return false;
                }
                CloseTypes(ref _escMenuPanelClosedTypes);
            }

            // Runs on every allowed open from either branch.
            EscSpecialDependencies();
            return true;
        }

        /// <summary>
        /// Undoes at most one mode per call because of the else-if. Hidden UI is restored first.
        /// The console is set inactive only when there is no current game or all UI elements are
        /// already shown.
        /// </summary>
        private static void EscSpecialDependencies()
        {
            // If we are in fshots mode -> Deactivate fshots
            if ((Game.currentGame != null) && !Game.currentGame.gameMenu.ShowAllUiElements)
            {
                Game.currentGame.gameMenu.ToggleShowAllUIElements();
            }
            else if (UiManager.TryGetPanel(out ConsolePanel panel) && panel.isActive)
            {
                Game.currentGame.gameMenu.ToggleConsoleView(ConsoleView.inactive);
            }
        }

        /// <summary>
        /// Same shape as the other blocker-then-close rules: an active Escape menu, deck choice,
        /// deck tree or map rating panel refuses the open.
        /// </summary>
        private static bool CanToggleDeckSelectionPanel()
        {
            if (IsBlocked(ref _deckSelectionPanelBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _deckSelectionPanelClosedTypes);
            return true;
        }

        private static bool CanOpenDeckChoicePanel()
        {
            if (IsBlocked(ref _deckChoicePanelBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _deckChoicePanelClosedTypes);
            return true;
        }

        /// <summary>
        /// Same as the deck choice rule, except that its closed list also drops an open
        /// GlossaryPanel.
        /// </summary>
        private static bool CanOpenDeckTreePanel()
        {
            if (IsBlocked(ref _deckTreePanelBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _deckTreePanelClosedTypes);
            return true;
        }

        private static bool CanOpenLogPanelPanel()
        {
            if (IsBlocked(ref _logPanelBlockerTypes))
            {
                return false;
            }
            CloseTypes(ref _logPanelClosedTypes);
            return true;
        }

        /// <summary>
        /// Never refuses. It clears map rating, world tooltip and building preview panels for
        /// either game-over panel.
        /// </summary>
        private static bool CanOpenMultiplayerGameOverPanel()
        {
            CloseTypes(ref _gameOverPanelClosedTypes);
            return true;
        }

        /// <summary>
        /// Only checks blockers and closes nothing, so this rule can refuse but has no side effect.
        /// </summary>
        private static bool CanOpenWorldTooltipPanel()
        {
            if (IsBlocked(ref _worldTooltipPanelBlockerTypes))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Never refuses. With a gamepad it closes an active BuildingPreviewPanel, the only type on
        /// its list, before the hint tooltip opens. With other input nothing is closed.
        /// </summary>
        private static bool CanOpenHintTooltipPanel()
        {
            if (PlayerInput.IsGamepad)
            {
                CloseTypes(ref _hintTooltipPanelBlockerTypes);
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Runs once, before the first use of any member. Every array is therefore set before a
        /// rule reads it, even though the rule table is built first.
        /// </summary>
        static UiPanelDependencies()
        {
            #region Deps
            // Each entry stores a delegate to one of the private rule methods, so a rule can be
            // changed without touching the table.
            _dependencies = new Dictionary<Type, Func<bool>>
            {
                { typeof(MapRatingPanel),       CanOpenMapRatingPanel },
                { typeof(GlossaryPanel),        CanOpenGlossary },
                { typeof(GlossaryMergedBuildingsPanel), CanOpenGlossary },
                { typeof(GlossaryDecksPanel), CanOpenGlossary },
                { typeof(GlossaryHintsPanel), CanOpenGlossary },
                { typeof(RadialPanel),          CanOpenRadialPanel },
                { typeof(EscMenuPanel),         CanToggleEscMenu },
                { typeof(DeckSelectionPanel),   CanToggleDeckSelectionPanel },
                { typeof(DeckChoicePanel),      CanOpenDeckChoicePanel },
                { typeof(MultiplayerCoopGameOverPanel), CanOpenMultiplayerGameOverPanel },
                { typeof(MultiplayerVSGameOverPanel),   CanOpenMultiplayerGameOverPanel },
                { typeof(WorldTooltipPanel),    CanOpenWorldTooltipPanel },
                { typeof(BuildingPreviewPanel), CanOpenBuildingPreviewPanel },
                { typeof(HintTooltipPanel),     CanOpenHintTooltipPanel },
                { typeof(DeckTreePanel),        CanOpenDeckTreePanel },
                { typeof(LogPanel),             CanOpenLogPanelPanel },
            };

            _buildingPreviewPanelClosedTypes = new Type[] { typeof(WorldTooltipPanel) };
            // The map rating panel cannot open over deck screens, the Escape menu or either
            // game-over panel.
            _mapRatingBlockerTypes = new Type[]
            {
                typeof(DeckChoicePanel), typeof(DeckTreePanel), typeof(EscMenuPanel),
                typeof(MultiplayerVSGameOverPanel), typeof(MultiplayerCoopGameOverPanel), typeof(DeckSelectionPanel)
            };
            _mapRatingClosedTypes = new Type[] { typeof(BuildingPreviewPanel), typeof(RadialPanel), typeof(WorldTooltipPanel) };
            _radialPanelBlockerTypes = new Type[]
            {
                typeof(MapRatingPanel), typeof(EscMenuPanel), typeof(DeckChoicePanel), typeof(DeckTreePanel)
            };
            _radialPanelClosedTypes = new Type[] { typeof(DeckSelectionPanel), typeof(WorldTooltipPanel), typeof(BuildingPreviewPanel) };
            _glossaryPanelBlockerTypes = new Type[]
            {
                typeof(EscMenuPanel)
            };
            _glossaryPanelClosedTypes = new Type[] { typeof(RadialPanel) };

            // These are the panels the Escape menu closes when it opens through the non-iterative
            // branch.
            _escMenuPanelClosedTypes = new Type[]
            {
                typeof(RadialPanel), typeof(BuildingPreviewPanel), typeof(DeckSelectionPanel), typeof(MapRatingPanel)
            };
            // Keeps EscPanelOpen on its non-iterative branch, which checks the Escape menu's own
            // content and closes the listed panels.
            _iterativeEscape = false;

            _deckSelectionPanelBlockerTypes = new Type[]
            {
                typeof(EscMenuPanel), typeof(DeckChoicePanel), typeof(DeckTreePanel), typeof(MapRatingPanel)
            };
            _deckSelectionPanelClosedTypes = new Type[] { typeof(RadialPanel), typeof(BuildingPreviewPanel), typeof(MapRatingPanel) };

            _deckChoicePanelBlockerTypes = new Type[]
            {
                typeof(EscMenuPanel), typeof(MapRatingPanel)
            };
            _deckChoicePanelClosedTypes = new Type[]
            {
                typeof(RadialPanel), typeof(BuildingPreviewPanel), typeof(WorldTooltipPanel), typeof(DeckSelectionPanel)
            };

            _deckTreePanelBlockerTypes = new Type[]
            {
                typeof(EscMenuPanel), typeof(MapRatingPanel)
            };
            _deckTreePanelClosedTypes = new Type[]
            {
                typeof(RadialPanel), typeof(BuildingPreviewPanel), typeof(WorldTooltipPanel), typeof(DeckSelectionPanel), typeof(GlossaryPanel)
            };

            _logPanelBlockerTypes = new Type[]
            {
                typeof(EscMenuPanel), typeof(MapRatingPanel)
            };
            _logPanelClosedTypes = new Type[]
            {
                typeof(RadialPanel), typeof(BuildingPreviewPanel), typeof(WorldTooltipPanel), typeof(DeckSelectionPanel)
            };

            _gameOverPanelClosedTypes = new Type[] { typeof(MapRatingPanel), typeof(WorldTooltipPanel), typeof(BuildingPreviewPanel) };

            // The world tooltip is refused while any modal-style screen listed here is active.
            _worldTooltipPanelBlockerTypes = new Type[]
            {
                typeof(EscMenuPanel), typeof(MapRatingPanel), typeof(DeckChoicePanel), typeof(DeckTreePanel),
                typeof(MultiplayerCoopGameOverPanel), typeof(MultiplayerVSGameOverPanel)
            };

            // Unlike the other blocker lists, this one is passed to CloseTypes by
            // CanOpenHintTooltipPanel rather than to IsBlocked.
            _hintTooltipPanelBlockerTypes = new Type[] { typeof(BuildingPreviewPanel) };
            #endregion
        }
    }
}
