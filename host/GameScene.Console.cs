using System.Collections.Generic;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's parts for looking around: the glossary's tabs, the deck tree's unlock marks and the keep's focus button.</summary>
    public static partial class GameScene
    {
        /// <summary>Made under the game menu before it wakes, after the glossary, the deck tree and the keep's panel.</summary>
        private static void CreateGlossaryTabsAndDeckTreeStates(Transform menu)
        {
            CreateGlossaryTabs(menu.GetComponentInChildren<GlossaryPanel>(true));
            CreateDeckTreeStates(menu.GetComponentInChildren<DeckTreePanel>(true));
            CreateKeepFocusButton(menu.GetComponentInChildren<KeepButtonPanel>(true));
        }

        /// <summary>The glossary's tab bar: a button for each of its tabs (merged buildings first, shown when the glossary opens), each labelled with its name; the other tabs' contents start hidden.</summary>
        private static void CreateGlossaryTabs(GlossaryPanel glossary)
        {
            Transform content = Get<RectTransform>(glossary, "content");
            TabBar tabBar = Ui<TabBar>(content, "GlossaryTabBar");
            List<TabButton> tabButtons = new List<TabButton>();
            foreach (string[] tab in new[] { new[] { "mergedBuildingsPanel", "mergedBuildingButton", "Merged Buildings" }, new[] { "decksPanel", "decksButton", "Decks" }, new[] { "hintsPanel", "hintsButton", "Hints" } })
            {
                TabPanel panel = Get<TabPanel>(glossary, tab[0]);
                Set(panel, "deactivateContentAtStart", tabButtons.Count > 0);
                PlaceInContent(panel);
                Button button = Ui<Button>(tabBar.transform, tab[2].Replace(" ", "") + "Tab");
                Ui<TMPro.TextMeshProUGUI>(button.transform, "tabLabel").text = tab[2];
                TabButton tabButton = Unfilled<TabButton>(button.gameObject);
                Set(tabButton, "tabPanel", panel);
                Set(glossary, tab[1], button);
                tabButtons.Add(tabButton);
            }
            Set(tabBar, "tabButtons", tabButtons);
            Set(glossary, "tabBar", tabBar);
            Set(glossary, "glossaryHeading", Ui<TerraScape.Loca.TMPLocalization>(content, "glossaryHeading"));
        }

        /// <summary>A tab's texts, icons and lists, laid out in its content: hidden with it.</summary>
        private static void PlaceInContent(TabPanel panel)
        {
            RectTransform content = Get<RectTransform>(panel, "content");
            if (content == null)
            {
                content = Ui<RectTransform>(panel.transform, "Content");
                Set(panel, "content", content);
            }
            foreach (System.Reflection.FieldInfo field in panel.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if ((field.FieldType == typeof(RectTransform) || field.FieldType == typeof(Image) || field.FieldType == typeof(TerraScape.Loca.TMPLocalization)) && field.GetValue(panel) == null)
                {
                    field.SetValue(panel, Ui<Component>(content, field.Name, field.FieldType));
                }
            }
        }

        /// <summary>On each deck's button of the deck tree a mark for each unlock state, shown while the deck stands so: a label named after the deck that reads the state.</summary>
        private static void CreateDeckTreeStates(DeckTreePanel deckTree)
        {
            foreach (DeckTreeButton treeButton in Get<List<DeckTreeButton>>(deckTree, "deckTreeButtons"))
            {
                string deck = treeButton.name.Substring("DeckTreeButton_".Length);
                foreach (string[] state in new[] { new[] { "unlockedHighlightObjects", "Unlocked" }, new[] { "unlockableHighlightObjects", "Unlockable" }, new[] { "lockedHighlightObjects", "Locked" },
                    new[] { "unavailableHighlightObjects", "Not Available" }, new[] { "selectionHighlightObjects", "Selected" } })
                {
                    TMPro.TextMeshProUGUI mark = Ui<TMPro.TextMeshProUGUI>(treeButton.transform, deck);
                    mark.text = state[1];
                    mark.gameObject.SetActive(false);
                    Set(treeButton, state[0], new List<GameObject> { mark.gameObject });
                }
            }
        }

        /// <summary>The keep's focus button, shown once the player has a keep: it turns the camera to the keep.</summary>
        private static void CreateKeepFocusButton(KeepButtonPanel keepButtonPanel)
        {
            RectTransform focusContainer = Ui<RectTransform>(keepButtonPanel.transform, "FocusContainer");
            focusContainer.gameObject.SetActive(false);
            PanelButton(focusContainer, "FocusKeep", keepButtonPanel, nameof(KeepButtonPanel.SelectFocus));
            Set(keepButtonPanel, "focusContainer", focusContainer);
        }
    }
}
