/*
 * Builds a scrollable list with one button per glossary hint and shows the chosen hint's title and
 * text in a detail area. CreateHintsList runs from Start and instantiates a button per hint. It
 * places a separator between neighbouring buttons, registers each button with the container's
 * TabBar when there is one, and wires vertical navigation. A button's click handler passes the
 * hint's title loca id to ShowHint, which looks the hint up again by that id. The spawned entries
 * are kept so that selection queries can check against them.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Objectives;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    /// This Panel just creates buttons based on the attached prefab asset
    public class GlossaryHintsPanel : TabPanel
    {
        [SerializeField] private GlossaryHints glossaryHints;
        [SerializeField] private TMPLocalization hintTitleLoca;
        [SerializeField] private TMPLocalization hintTextLoca;

        [SerializeField] private RectTransform hintListContainer;
        [SerializeField] private GlossaryScrollEntry hintButtonPrefab;

        [SerializeField] private GameObject listSeperatorPrefab;
        [SerializeField] public string headingLocaId = "ui_glossray_hints";
        
        /// <summary>
        /// Holds the entries spawned by CreateHintsList, in hint order; IsSelected and
        /// GetFirstSelection read it.
        /// </summary>
        private List<GlossaryScrollEntry> glossaryScrollEntries = new List<GlossaryScrollEntry>();

        public override void Start()
        {
            base.Start();
            // Each call to CreateHintsList appends new buttons to the container without removing
            // earlier ones.
            CreateHintsList();
        }

        public void CreateHintsList()
        {
            List<GlossaryHint> hints = glossaryHints.GetGlossaryHints();

            // With no hints, no buttons are made and the detail area is left as it was; hints[0]
            // further down is only reached inside this guard.
            if (hints.Count > 0)
            {
                // Filled at the same index as the hints so that the navigation order matches the
                // list order.
                UnityEngine.UI.Selectable[] locaTextButtonControl = new UnityEngine.UI.Selectable[hints.Count];
                TabBar tabBar = hintListContainer.GetComponent<TabBar>();

                for (int i = 0; i < hints.Count; i++)
                {
                    GlossaryHint hint = hints[i];

                    GlossaryScrollEntry newButton = Instantiate(hintButtonPrefab, hintListContainer);
                    glossaryScrollEntries.Add(newButton);
                    locaTextButtonControl[i] = newButton.GetComponent<UnityEngine.UI.Selectable>();
                    newButton.name = "HintButton_" + hint.hintTitleLoca;

                    newButton.SetLoca(hint.hintTitleLoca);
                    // The handler captures the per-iteration local, so each button shows its own
                    // hint rather than the last one in the loop.
                    newButton.onClick += () => ShowHint(hint.hintTitleLoca);

                    if (tabBar != null)
                    {
                        TabButton tabButton = newButton.GetComponent<TabButton>();
                        if (tabButton != null)
                        {
                            tabBar.AddTabButton(tabButton);
                            // Only the first tab button is selected, so one entry starts
                            // highlighted.
                            if (i == 0)
                            {
                                tabButton.SelectAndShow(true, false);
                            }
                        }
                    }

                    // Separators go only between entries: for example, 3 hints give button,
                    // separator, button, separator, button.
                    if (i < hints.Count - 1)
                    {
                        Instantiate(listSeperatorPrefab, hintListContainer);
                    }
                }
                GenerateExplicitEntryNavigation(locaTextButtonControl);
                ShowHint(hints[0].hintTitleLoca);
            }
        }

        public void ShowHint(string hintTitleLoca)
        {
            // The lookup yields a nullable struct; null means no hint has this title id.
            GlossaryHint? usedHint = glossaryHints.GetGlossaryHintByTitleLoca(hintTitleLoca);

            if (usedHint != null)
            {
                this.hintTitleLoca.SetLoca(usedHint.Value.hintTitleLoca);
                hintTextLoca.SetLoca(usedHint.Value.hintTextLoca);
            }
            else
            {
                // Only the text is cleared, so the title keeps whatever was shown before.
                hintTextLoca.SetLoca("");
            }
            // The layout is rebuilt after the text changes so the panel fits the new content.
            RebuildLayout();
        }

        private void GenerateExplicitEntryNavigation(UnityEngine.UI.Selectable[] selectables)
        {
            NavigationCreator.GenerateVerticalNavigationValidated(ref selectables);
        }

        public bool IsSelected(GameObject selection)
        {
            bool selected = false;
            for (int i = 0; i < glossaryScrollEntries.Count; i++)
            {
                if (glossaryScrollEntries[i].gameObject == selection)
                {
                    selected = true;
                    break;
                }
            }
            return selected;
        }

        public override GameObject GetFirstSelection()
        {
            // Without entries, the current selection is kept rather than moving focus.
            if (glossaryScrollEntries == null || glossaryScrollEntries.Count == 0)
            {
                return SelectionManager.Selection;
            }
            else
            {
                return glossaryScrollEntries[0].gameObject;
            }
        }
    }
}
