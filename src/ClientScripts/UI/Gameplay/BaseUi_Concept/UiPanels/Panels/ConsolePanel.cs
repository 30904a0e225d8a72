/*
 * Connects a Console component to the game. The panel switches the console between views and
 * passes it input, history navigation, yes/no prompts and clear requests. It also copies Unity log
 * messages into the console output. Start subscribes AppendLogToConsoleOutput to
 * Application.logMessageReceived and OnDestroy removes it, so logs arrive only while the panel
 * exists. currentConsoleView is the shared state: ToggleView sets it, isActive and
 * ProcessConsoleInput read it, and ToggleNextView advances from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TerraScape.Gameplay;
using LogType = UnityEngine.LogType;



namespace TerraScape.UI
{
    public class ConsolePanel : Panel
    {
        /// <summary>
        /// Filter modes for AppendLogToConsoleOutput; each mode decides which Unity log types are
        /// copied and whether their stack trace is appended.
        /// </summary>
        public enum ConsoleLogType 
        {
            none,
            errors,
            errorsWithStack,
            warnings,
            logsAndErrorsWithStack,
            logs,
            logsWithStack
        };

        [SerializeField] private Console console;

        [SerializeField] private bool commandHistoryEnabled = true;
        /// <summary>
        /// When true, switching to the inactive view through ToggleView also resets the console's
        /// text.
        /// </summary>
        [SerializeField] private bool resetTextOnClose = true;
        /// <summary>
        /// These two flags decide whether ProcessConsoleInput closes the console after each
        /// submitted line, separately for the single-line and the full view.
        /// </summary>
        [SerializeField] private bool closeSingleLineConsoleOnReturn = true;
        [SerializeField] private bool closeFullConsoleOnReturn = false;
        
        [Tooltip("This setting is used to print console logs/warnings/errors/ to this console")]
        [SerializeField] private ConsoleLogType consoleLogType = ConsoleLogType.none;

        /// <summary>
        /// Starts inactive, so isActive is false until a view is toggled on.
        /// </summary>
        private ConsoleView currentConsoleView = ConsoleView.inactive;
        public override bool isActive => currentConsoleView != ConsoleView.inactive;

        public override void Start()
        {
            base.Start();

            // Load the Commands at the start of the game, so the first use of the Commands is not too long
            try
            {
                // Any exception from the preload is swallowed, so a failed load still lets Start
                // subscribe to the log event below.
                PlayerCommandData.loadedCommands.Load(null, null);
            }
            catch (System.Exception) { }

            Application.logMessageReceived += AppendLogToConsoleOutput; 
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Application.logMessageReceived is static, so without this unsubscribe it would keep
            // calling into this destroyed panel.
            Application.logMessageReceived -= AppendLogToConsoleOutput;
        }

        public void ToggleNextView()
        {
            int viewsCount = System.Enum.GetValues(typeof(ConsoleView)).Length;
            // Steps by the enum's integer value and wraps with the value count, which relies on
            // ConsoleView values running from 0 upward without gaps; with three values, from 2 the
            // next is (2+1)%3 = 0.
            ConsoleView nextView = (ConsoleView)(((int)(currentConsoleView + 1)) % viewsCount);
            ToggleView(nextView);
        }

        public void ToggleView(ConsoleView view)
        {
            // The Console is told the new view first; the panel then records it and sets
            // activation, focus and the keyboard-actions flag.
            console.ToggleView(view);

            currentConsoleView = view;
            switch (view)
            {
                case ConsoleView.singleLine:
                    console.gameObject.SetActive(true);

                    console.setFocus();
                    // keyboardActionsDisabled is set in both visible views and cleared only when
                    // the console goes inactive.
                    Settings.CurrentSettings.keyboardActionsDisabled = true;
                    break;
                case ConsoleView.full:
                    console.gameObject.SetActive(true);
                    
                    console.setFocus();
                    Settings.CurrentSettings.keyboardActionsDisabled = true;
                    break;
                case ConsoleView.inactive:
                    console.gameObject.SetActive(false);

                    Settings.CurrentSettings.keyboardActionsDisabled = false;
                    if (resetTextOnClose)
                    {
                        console.resetText();
                    }
                    break;
            }
        }

        public void ProcessConsoleInput()
        {
            console.ProcessInput(commandHistoryEnabled);

            // Closing is routed through the game menu's ToggleConsoleView rather than this panel's
            // ToggleView. Each view has its own close flag, and the check uses the view that is
            // current after the input was processed.
            if (closeSingleLineConsoleOnReturn && currentConsoleView == ConsoleView.singleLine)
            {
                Game.currentGame.gameMenu.ToggleConsoleView(ConsoleView.inactive);
            }
            if(closeFullConsoleOnReturn && currentConsoleView == ConsoleView.full)
            {
                Game.currentGame.gameMenu.ToggleConsoleView(ConsoleView.inactive);
            }
        }


        public void AppendToConsoleOutput(string text)
        {
            console.AppendToConsoleOutput(text);
        }

        public void AppendLogToConsoleOutput(string logString, string stackTrace, LogType type)
        {
            string loggingText = "";
            // Example: in warnings mode an Error or a Warning yields its message, while a plain
            // Log yields empty text and nothing is appended.
            switch(consoleLogType)
            {
                case ConsoleLogType.errors:
                case ConsoleLogType.errorsWithStack:
                    if (type == LogType.Error || type == LogType.Exception)
                    {
                        loggingText = logString;
                        if (consoleLogType == ConsoleLogType.errorsWithStack)
                        {
                            loggingText += "\n" + stackTrace;
                        }
                        
                    }
                    break;
                case ConsoleLogType.warnings:
                    if (type == LogType.Error || type == LogType.Exception || type == LogType.Warning)
                    {
                        loggingText = logString;
                    }
                    break;
                // Errors and exceptions get their message plus stack trace; every other log type
                // gets the message alone.
                case ConsoleLogType.logsAndErrorsWithStack:
                    if (type == LogType.Error || type == LogType.Exception)
                    {
                        loggingText = logString;
                        if (consoleLogType == ConsoleLogType.logsAndErrorsWithStack)
                        {
                            loggingText += "\n" + stackTrace;
                        }
                    }
                    else
                        loggingText = logString;
                    break;
                case ConsoleLogType.logs:
                    loggingText = logString;
                    break;
                case ConsoleLogType.logsWithStack:
                    loggingText = logString + "\n" + stackTrace;
                    break;
                case ConsoleLogType.none:
                default:
                    break;
            }
            // Empty text means the filter rejected the log or the message itself was empty, so
            // nothing is written.
            if (!string.IsNullOrEmpty(loggingText))
            {
                // Only texts over 5000 characters are cut, and then to their first 4000: a
                // 6000-character text keeps 4000, and a 4500-character one stays whole.
                if (loggingText.Length > 5000)
                {
                    loggingText = loggingText.Substring(0, 4000);
                }
                // Each log entry is written with a "## " prefix and ends with a newline.
                console.AppendToConsoleOutput("## " + loggingText + "\n");
            }
        }

        public void WaitForYNInput(string text, System.Action callbackYes = null, System.Action callbackNo = null)
        {
            console.WaitForYNInput(text, callbackYes, callbackNo);
        }


        public void ClearConsole()
        {
            console.ClearConsole();
        }

        public void NavigateTroughHistory(ConsoleHistoryNavigation direction)
        {
            console.NavigateTroughHistory(direction);
        }

    }
}
