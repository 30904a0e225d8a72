using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace TerraScape.Host
{
    /// <summary>
    /// Runs the frame loop and delivers a person's input, line by line:
    ///   click NAME|LABEL     a click on the UI control of that object name or label
    ///   type TEXT            text typed into the focused input field
    ///   key KEY              a key pressed and released (Input System key names: Escape, R, Digit1, ...)
    ///   action NAME [X Y]    an input action pressed and released, with an optional value
    ///   hold NAME [X Y]      an input action held down for a second, with an optional value
    ///   pad CONTROL [X Y [S]] a gamepad button pressed and released, or a stick held at X Y for a second (or S seconds)
    ///   point X Z|NAME       the pointer over the map cell at offset coordinates X, Z, or resting on a control
    ///   cell X Z             the pointer over that cell and a left click
    ///   drag X1 Z1 X2 Z2     the left button pressed over the first cell, held to the next and released there
    ///   drag NAME onto NAME  a control dragged onto another
    ///   wait [SECONDS]       time passes
    ///   show                 the panels and texts on screen, the hand of cards
    ///   map                  the map of the game: biomes, features, buildings, by offset coordinates
    ///   find NAME            the active objects whose name starts with NAME: where they are, and the clip each plays
    ///   quit
    /// After each line it prints what changed: panels opened and closed, texts, points, scenes.
    /// </summary>
    public class Runner
    {
        public const float FrameTime = 1f / 30f;

        private readonly TextWriter output;
        private Dictionary<int, string> shownTexts = new Dictionary<int, string>();
        private HashSet<string> shownPanels = new HashSet<string>();
        private List<GameObject> hovered = new List<GameObject>();
        private string shownScene = string.Empty;
        private bool quit;

        private Runner(TextWriter output)
        {
            this.output = output;
        }

        public bool QuitRequested => quit || Application.isQuitRequested;

        public static Runner Start(TextWriter output)
        {
            Runner runner = new Runner(output);
            // the game's internet and time checks go to this machine unless the setting names a server
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TERRASCAPE_CONNECTIVITY_HOST")))
            {
                Environment.SetEnvironmentVariable("TERRASCAPE_CONNECTIVITY_HOST", "127.0.0.1:1");
            }
            Scenes.Register();
            RunStartupMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadScene(Scenes.Boot);
            EngineLoop.Step(FrameTime);
            RunStartupMethods(RuntimeInitializeLoadType.AfterSceneLoad);
            return runner;
        }

        /// <summary>Calls the game's [RuntimeInitializeOnLoadMethod] methods, as Unity does at start.</summary>
        private static void RunStartupMethods(RuntimeInitializeLoadType when)
        {
            foreach (Type type in typeof(GameManager).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute == null || method.GetParameters().Length != 0)
                    {
                        continue;
                    }
                    bool before = attribute.loadType == RuntimeInitializeLoadType.BeforeSceneLoad || attribute.loadType == RuntimeInitializeLoadType.SubsystemRegistration || attribute.loadType == RuntimeInitializeLoadType.AfterAssembliesLoaded || attribute.loadType == RuntimeInitializeLoadType.BeforeSplashScreen;
                    if (before == (when == RuntimeInitializeLoadType.BeforeSceneLoad))
                    {
                        try
                        {
                            method.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                        }
                    }
                }
            }
        }

        /// <summary>Runs frames for the given time, and on while the screen fades or a loading screen shows (a scene loads), as a person waits.</summary>
        public void Settle(float seconds = 1f)
        {
            int frames = Mathf.CeilToInt(seconds / FrameTime);
            int longest = frames + Mathf.CeilToInt(20f / FrameTime);
            // a quit that the game asks for ends the program at the end of the frame, as the player quits
            for (int i = 0; i < frames || (i < longest && Busy()); i++)
            {
                EngineLoop.Step(FrameTime);
                if (QuitRequested)
                {
                    break;
                }
            }
        }

        private static bool Busy()
        {
            return LoadingScreen.Exists || (OverlayPanel.Instance != null && OverlayPanel.Instance.IsFading);
        }

        public void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "click": Click(rest); break;
                    case "type": Type(rest); break;
                    case "key": Key(rest); break;
                    case "action": Action(rest); break;
                    case "hold": Hold(rest); return;
                    case "pad": Pad(rest); return;
                    case "point": Point(rest, false); break;
                    case "cell": Point(rest, true); break;
                    case "drag": Drag(rest); break;
                    case "wait": Settle(rest.Length > 0 ? float.Parse(rest, CultureInfo.InvariantCulture) : 1f); return;
                    case "show": Show(); return;
                    case "find": Find(rest); return;
                    case "map": foreach (string row in Scenes.DescribeMap()) output.WriteLine(row); return;
                    case "quit": quit = true; Application.Quit(); EngineLoop.Step(FrameTime); return;
                    default: output.WriteLine("? unknown command: " + words[0]); return;
                }
            }
            catch (HostInputException e)
            {
                output.WriteLine("? " + e.Message);
                return;
            }
            Settle();
        }

        public void Shutdown()
        {
            if (!Application.isQuitRequested)
            {
                Application.Quit();
                EngineLoop.Step(FrameTime);
            }
        }

        private void Click(string target)
        {
            GameObject clicked = FindControl(target);
            Hover(clicked);
            PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(clicked, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(clicked, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(clicked, data, ExecuteEvents.pointerClickHandler);
            if (clicked.GetComponent<TMP_InputField>() != null || clicked.GetComponent<UnityEngine.UI.InputField>() != null)
            {
                EventSystem.current?.SetSelectedGameObject(clicked);
            }
        }

        private void Type(string text)
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            TMP_InputField tmpField = selected != null ? selected.GetComponent<TMP_InputField>() : null;
            UnityEngine.UI.InputField field = selected != null ? selected.GetComponent<UnityEngine.UI.InputField>() : null;
            if (tmpField != null)
            {
                tmpField.TypeText(text);
            }
            else if (field != null)
            {
                field.TypeText(text);
            }
            else
            {
                throw new HostInputException("no input field has the focus: click one first");
            }
            // text typed on Steam's floating keyboard closes it
            Steamworks.SteamUtils.DismissFloatingGamepadTextInput();
        }

        private void Key(string name)
        {
            if (!Enum.TryParse(name, true, out Key key))
            {
                throw new HostInputException("no key named " + name);
            }
            InputSimulation.TapKey(key);
        }

        private void Action(string text)
        {
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                throw new HostInputException("action NAME [X Y]");
            }
            object value = null;
            if (parts.Length == 2)
            {
                value = float.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            else if (parts.Length >= 3)
            {
                value = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
            }
            if (InputSimulation.Trigger(parts[0], value) == 0)
            {
                throw new HostInputException("no enabled input action named " + parts[0]);
            }
        }

        /// <summary>An input action held down for a second, with an optional value (a key held to move, turn or zoom the camera), then released.</summary>
        private void Hold(string text)
        {
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            object value = parts.Length == 2 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : parts.Length >= 3 ? (object)new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture)) : null;
            if (parts.Length == 0 || InputSimulation.Press(parts[0], value) == 0)
            {
                throw new HostInputException("no enabled input action named " + text);
            }
            try
            {
                Settle();
            }
            finally
            {
                InputSimulation.Release(parts[0]);
            }
        }

        /// <summary>A gamepad's button pressed and released, or its stick or d-pad held at X Y for a second (or the given seconds); the first such line connects an Xbox gamepad.</summary>
        private void Pad(string text)
        {
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 1 && parts.Length != 3 && parts.Length != 4)
            {
                throw new HostInputException("pad BUTTON or pad STICK X Y [SECONDS]");
            }
            if (Gamepad.current == null)
            {
                InputSystem.AddDevice("XInputControllerWindows");
            }
            string path = "<Gamepad>/" + parts[0];
            bool stick = parts.Length >= 3;
            try
            {
                InputSimulation.SetControl(path, stick ? (object)new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture)) : 1f);
            }
            catch (ArgumentException)
            {
                throw new HostInputException("the gamepad has no control " + parts[0]);
            }
            if (stick)
            {
                Settle(parts.Length == 4 ? float.Parse(parts[3], CultureInfo.InvariantCulture) : 1f);
            }
            else
            {
                EngineLoop.Step(FrameTime);
            }
            InputSimulation.SetControl(path, stick ? (object)Vector2.zero : 0f);
            Settle(stick ? FrameTime : 1f);
        }

        private void Point(string text, bool click)
        {
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !int.TryParse(parts[0], out int x) || !int.TryParse(parts[1], out int z))
            {
                if (click || parts.Length == 0)
                {
                    throw new HostInputException(click ? "cell X Z" : "point X Z or point NAME|LABEL");
                }
                Hover(FindControl(text));
                return;
            }
            Vector2 screen = CellScreenPoint(x, z);
            Hover(null);
            InputSimulation.SetPointer(screen);
            Input.mousePosition = screen;
            EngineLoop.Step(FrameTime);
            if (click)
            {
                InputSimulation.PressButton(0);
                EngineLoop.Step(FrameTime);
                InputSimulation.ReleaseButton(0);
            }
        }

        /// <summary>
        /// The pointer moved onto the control, or off the controls onto the map (null), as the EventSystem sends it: a pointer-exit to
        /// each object that it left, a pointer-enter to the control and each parent of it that it entered; the control is under the pointer.
        /// </summary>
        private void Hover(GameObject control)
        {
            List<GameObject> entered = new List<GameObject>();
            for (Transform t = control != null ? control.transform : null; t != null; t = t.parent)
            {
                entered.Add(t.gameObject);
            }
            Vector2 position = control != null ? (Vector2)control.transform.position : Vector2.zero;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = position, pointerEnter = control };
            foreach (GameObject left in hovered.Where(g => g != null && !entered.Contains(g)))
            {
                ExecuteEvents.Execute(left, data, ExecuteEvents.pointerExitHandler);
            }
            foreach (GameObject enters in entered.Where(g => !hovered.Contains(g)))
            {
                ExecuteEvents.Execute(enters, data, ExecuteEvents.pointerEnterHandler);
            }
            hovered = entered;
            if (EventSystem.current != null)
            {
                EventSystem.current.pointerOverGameObject = control;
            }
            if (control != null)
            {
                InputSimulation.SetPointer(position);
                Input.mousePosition = position;
            }
        }

        /// <summary>The left button pressed over the first cell, the pointer moved to the next with the button held, and released there.</summary>
        private void Drag(string text)
        {
            string[] cards = text.Split(new[] { " onto " }, StringSplitOptions.RemoveEmptyEntries);
            if (cards.Length == 2)
            {
                DragOnto(FindControl(cards[0].Trim()), FindControl(cards[1].Trim()));
                return;
            }
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 4)
            {
                throw new HostInputException("drag X1 Z1 X2 Z2 or drag NAME onto NAME");
            }
            Point(parts[0] + " " + parts[1], false);
            InputSimulation.PressButton(0);
            EngineLoop.Step(FrameTime);
            Point(parts[2] + " " + parts[3], false);
            InputSimulation.ReleaseButton(0);
        }

        /// <summary>
        /// The left button pressed over a control, the pointer moved with it held onto another control and released there, as the
        /// EventSystem sends a drag: pointer-down, the drag's begin and the drag by the pointer's move (once it moved past the drag
        /// threshold), pointer-up, the drop on the control under the pointer and the drag's end; or, if the drag never began, the click.
        /// </summary>
        private void DragOnto(GameObject dragged, GameObject target)
        {
            Hover(dragged);
            EngineLoop.Step(FrameTime);
            Vector2 start = dragged.transform.position;
            PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = start, pressPosition = start };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(dragged, data, ExecuteEvents.pointerDownHandler);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(dragged);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            if (((Vector2)target.transform.position - start).magnitude >= EventSystem.current.pixelDragThreshold)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            Hover(target);
            EngineLoop.Step(FrameTime);
            data.position = target.transform.position;
            data.delta = data.position - start;
            if (data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            else if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(dragged) == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerClickHandler>(target), data, ExecuteEvents.pointerClickHandler);
            }
        }

        /// <summary>Where the cell at offset coordinates X, Z appears on the screen.</summary>
        public static Vector2 CellScreenPoint(int x, int z)
        {
            HexGrid grid = TerraScape.Gameplay.Game.currentGame != null ? TerraScape.Gameplay.Game.currentGame.hexGrid : UnityEngine.Object.FindObjectOfType<HexGrid>();
            if (grid == null || grid.cells == null)
            {
                throw new HostInputException("no map is shown");
            }
            HexCell cell = grid.GetCell(HexCoordinates.FromOffsetCoordinates(x, z));
            if (cell == null)
            {
                throw new HostInputException("no cell at " + x + " " + z);
            }
            Camera camera = Camera.main;
            if (camera == null)
            {
                throw new HostInputException("no camera");
            }
            Vector3 screen = camera.WorldToScreenPoint(cell.Position);
            return new Vector2(screen.x, screen.y);
        }

        /// <summary>An active object by name, or the control whose label reads so.</summary>
        private static GameObject FindControl(string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                throw new HostInputException("click NAME|LABEL");
            }
            List<GameObject> candidates = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Select(t => t.gameObject)
                .Where(g => g.activeInHierarchy)
                .ToList();
            GameObject byName = candidates.FirstOrDefault(g => string.Equals(g.name, target, StringComparison.OrdinalIgnoreCase) && g.GetComponent<IEventSystemHandler>() != null);
            if (byName != null)
            {
                return byName;
            }
            foreach (TMP_Text label in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            {
                if (label.gameObject.activeInHierarchy && string.Equals(label.text?.Trim(), target, StringComparison.OrdinalIgnoreCase))
                {
                    IEventSystemHandler handler = label.GetComponentInParent<IEventSystemHandler>();
                    if (handler is Component component && !(component is TMP_Text))
                    {
                        return component.gameObject;
                    }
                }
            }
            return candidates.FirstOrDefault(g => string.Equals(g.name, target, StringComparison.OrdinalIgnoreCase))
                ?? throw new HostInputException("nothing on screen is named or labelled \"" + target + "\"");
        }

        public void Show()
        {
            output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            foreach (string panel in ActivePanels())
            {
                output.WriteLine("panel: " + panel);
            }
            foreach (KeyValuePair<int, string> text in VisibleTexts())
            {
                output.WriteLine("text: " + text.Value);
            }
            // the hand's cards in the order they stand, left to right
            foreach (BuildingsPanel hand in UnityEngine.Object.FindObjectsOfType<BuildingsPanel>().Where(p => p.isActive))
            {
                Transform cards = Scenes.Get<RectTransform>(hand, "cardsContainer");
                output.WriteLine("hand: " + string.Join(", ", Enumerable.Range(0, cards.childCount).Select(cards.GetChild).Where(c => c.gameObject.activeInHierarchy).Select(c => c.name)));
            }
            // the control that the gamepad or the arrow keys have selected while it is on the screen, the input prompts on the screen
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            if (selected != null && selected.activeInHierarchy)
            {
                output.WriteLine("selected: " + selected.name);
            }
            foreach (InputOverlayElement prompt in UnityEngine.Object.FindObjectsOfType<InputOverlayElement>())
            {
                GameObject content = Scenes.Get<GameObject>(prompt, "content");
                UnityEngine.UI.Image image = Scenes.Get<UnityEngine.UI.Image>(prompt, "image");
                if (content != null && content.activeInHierarchy && image != null && image.sprite != null)
                {
                    output.WriteLine("prompt: " + prompt.name + " = " + image.sprite.name);
                }
            }
            // the game's font with the fallback fonts that the Localizer set for the language (the map editor's scene has none)
            if (SceneGlue.Font != null)
            {
                output.WriteLine("font: " + SceneGlue.Font.name + string.Concat(SceneGlue.Font.fallbackFontAssetTable.Select(f => " + " + f.name)));
            }
            foreach (string overlay in GameScene.DescribeOverlays())
            {
                output.WriteLine(overlay);
            }
        }

        public void Find(string name)
        {
            foreach (GameObject found in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.activeInHierarchy && g.name.StartsWith(name, StringComparison.OrdinalIgnoreCase)))
            {
                AudioSource source = found.GetComponent<AudioSource>();
                output.WriteLine("found: " + found.name + " at " + found.transform.position + " facing " + found.transform.eulerAngles + (source != null && source.isPlaying && source.clip != null ? " playing " + source.clip.name : string.Empty));
            }
        }

        /// <summary>Prints the scene, the panels that opened or closed and the texts that changed since the last call.</summary>
        public void PrintChanges()
        {
            string scene = SceneManager.GetActiveScene().name;
            if (scene != shownScene)
            {
                output.WriteLine("scene: " + scene);
                shownScene = scene;
            }
            HashSet<string> panels = new HashSet<string>(ActivePanels());
            foreach (string closed in shownPanels.Where(p => !panels.Contains(p)))
            {
                output.WriteLine("closed: " + closed);
            }
            foreach (string opened in panels.Where(p => !shownPanels.Contains(p)))
            {
                output.WriteLine("opened: " + opened);
            }
            shownPanels = panels;
            Dictionary<int, string> texts = VisibleTexts();
            foreach (KeyValuePair<int, string> text in texts)
            {
                if (!shownTexts.TryGetValue(text.Key, out string before) || before != text.Value)
                {
                    output.WriteLine("text: " + text.Value);
                }
            }
            shownTexts = texts;
        }

        private static IEnumerable<string> ActivePanels()
        {
            return UnityEngine.Object.FindObjectsOfType<Panel>()
                .Where(p => p.gameObject.activeInHierarchy && (p.isActive || IsOpenHistory(p)))
                .Select(p => p.gameObject.name)
                .Distinct()
                .OrderBy(n => n);
        }

        /// <summary>The notification history opens by sliding onto the screen: it is open while the game counts it open, its entries are seen only then.</summary>
        private static bool IsOpenHistory(Panel panel)
        {
            return panel is NotificationHistoryPanel history && (history.IsOpen || history.IsFullyOpen);
        }

        private static bool InClosedHistory(Component text)
        {
            NotificationHistoryPanel history = text.GetComponentInParent<NotificationHistoryPanel>();
            return history != null && !IsOpenHistory(history);
        }

        /// <summary>The texts on the screen in the order the scene's hierarchy holds them.</summary>
        private static Dictionary<int, string> VisibleTexts()
        {
            Dictionary<int, string> texts = new Dictionary<int, string>();
            IEnumerable<KeyValuePair<Component, string>> shown = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(text => !InClosedHistory(text)).Select(text => new KeyValuePair<Component, string>(text, text.text))
                .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(text => new KeyValuePair<Component, string>(text, text.text)))
                .Where(text => text.Key.gameObject.activeInHierarchy && !string.IsNullOrWhiteSpace(text.Value));
            foreach (KeyValuePair<Component, string> text in shown.OrderBy(text => HierarchyOrder(text.Key.transform), StringComparer.Ordinal))
            {
                texts[text.Key.GetInstanceID()] = text.Key.gameObject.name + " = " + text.Value.Trim();
            }
            return texts;
        }

        /// <summary>Where an object stands in the hierarchy: the sibling indices from its root down.</summary>
        private static string HierarchyOrder(Transform transform)
        {
            string order = transform.GetSiblingIndex().ToString("D6");
            return transform.parent == null ? order : HierarchyOrder(transform.parent) + "." + order;
        }
    }

    public class HostInputException : Exception
    {
        public HostInputException(string message) : base(message)
        {
        }
    }
}
