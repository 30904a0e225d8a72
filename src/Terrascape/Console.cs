/*
 * A developer console in two parts: an input line and an output panel. Submitted text goes either
 * to CommandInterpreter as a command or, while a yes/no prompt set by WaitForYNInput is pending,
 * to its yes/no interpretation along with the stored callbacks. Typed commands can be saved to the
 * player's command history and recalled with NavigateTroughHistory. All output goes through
 * SetToConsoleOutput, which keeps only the newest part of the text. The interpreter is created in
 * Start, so input must not be processed before then.
 */
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{
    public class Console : MonoBehaviour
    {
        [SerializeField] private GameObject inputPanel; //container for user input
        [SerializeField] private TMP_InputField input; //input field for user
        [SerializeField] private GameObject outputPanel; //container for console output
        [SerializeField] private TextMeshProUGUI output; //output text field
        /// <summary>
        /// SetToConsoleOutput keeps at most this many characters, dropping the oldest.
        /// </summary>
        private static int maxConsoleOutputChars = 100000;

        /// <summary>
        /// While true, every non-empty submission is treated as a yes/no answer instead of a
        /// command, until a valid answer arrives.
        /// </summary>
        private bool processYNInput = false;

        private Action currentCallbackYes;
        private Action currentCallbackNo;

        private CommandInterpreter commandInterpreter;

        //for commandhistory
        private string currentCommand = "";
        /// <summary>
        /// -1 means the user isn't browsing history; otherwise this is the index into the history
        /// list. currentCommand holds the text that was typed before browsing began, so it can be
        /// restored.
        /// </summary>
        private int currentHistoryIndex = -1;

        void Start()
        {
            commandInterpreter = new CommandInterpreter();
        }

        /// <summary>
        /// The inactive view also drops any pending yes/no prompt without calling either callback.
        /// </summary>
        public void ToggleView(ConsoleView view)
        {
            switch (view)
            {
                case ConsoleView.singleLine:
                    inputPanel.SetActive(true);
                    outputPanel.SetActive(false);
                    break;
                case ConsoleView.full:
                    inputPanel.SetActive(true);
                    outputPanel.SetActive(true);
                    break;
                case ConsoleView.inactive:
                    inputPanel.SetActive(false);
                    outputPanel.SetActive(false);
                    processYNInput = false;
                    currentCallbackYes = null;
                    currentCallbackNo = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary> 
        /// Sets focus on input field
        /// </summary>  
        public void setFocus()
        {
            //text input field focus
            input.ActivateInputField();
            // Both calls together give the field keyboard focus, so typing can continue after each
            // submission.
            input.Select();
        }

        /// <summary> 
        /// Clears content of input field
        /// </summary>  
        public void resetText()
        {
            input.text = "";
        }

        /// <summary> 
        /// Proccesses user input
        /// </summary>  
        public void ProcessInput(bool commandHistoryEnabled)
        {
            //get input text
            string text = input.text;

            // Empty input is ignored entirely: the history position, field text and focus stay as
            // they are.
            if (text != "")
            {
                if (!processYNInput)
                {
                    //save command to history
                    if (commandHistoryEnabled)
                    {
                        // Only regular commands go into the history; yes/no answers never do.
                        PlayerCommandData.loadedCommands.AddToCommandHistory(text);
                    }

                    //pass input to console output
                    string commandPreview = "> " + text + "\n";
                    // The command is echoed with a "> " prefix before its result, so the output
                    // reads as a transcript.
                    AppendToConsoleOutput(commandPreview);

                    //process command
                    CommandOutput commandOutput = commandInterpreter.InterpretCommand(text);
                    if (commandOutput.output != null && commandOutput.output != "")
                    {
                        //output
                        commandPreview = commandOutput.output + "\n";
                        AppendToConsoleOutput(commandPreview);
                    }

                    // A command can ask to expand the console to the full view so its output can
                    // be seen.
                    if (commandOutput.showOutput)
                    {
                        ToggleView(ConsoleView.full);
                    }
                }
                else //process YN Input if necessary and ignore regular commands
                {
                    YesNoOutput yesNoOutput = commandInterpreter.InterpretYeyNoInput(text, currentCallbackYes, currentCallbackNo);

                    if (yesNoOutput.output != null && yesNoOutput.output != "")
                    {
                        string commandPreview = "\n" + yesNoOutput.output + "\n";
                        AppendToConsoleOutput(commandPreview);
                    }

                    // An invalid answer keeps the prompt and callbacks, so the user can answer
                    // again.
                    if (yesNoOutput.input != YesNoInput.invalid)
                    {
                        processYNInput = false;
                        currentCallbackYes = null;
                        currentCallbackNo = null;
                    }
                }

                // Any submission ends history browsing, so the next prev starts again from index
                // 0.
                currentHistoryIndex = -1;
                resetText();
                setFocus();
            }
        }

        /// <summary> 
        /// Navigates troug user history
        /// </summary>  
        public void NavigateTroughHistory(ConsoleHistoryNavigation direction)
        {
            // prev moves up the list index and next moves back down; past index 0, next restores
            // the text typed before browsing. For example, with history [a, b, c] and "x" typed:
            // prev shows a, prev shows b, next shows a, next shows "x" again. prev at the last
            // entry and next when not browsing leave the text unchanged.
            List<string> commandHistory = PlayerCommandData.loadedCommands.GetCommandHistory();

            if (commandHistory.Count > 0)
            {
                string output = input.text;

                if (direction == ConsoleHistoryNavigation.next)
                {
                    if (currentHistoryIndex > -1)
                    {
                        if (currentHistoryIndex == 0)
                        {
                            currentHistoryIndex = -1;
                            output = currentCommand;
                        }
                        else if (currentHistoryIndex > 0)
                        {
                            currentHistoryIndex -= 1;
                            output = commandHistory[currentHistoryIndex];
                        }
                    }
                }
                else if (direction == ConsoleHistoryNavigation.prev)
                {
                    if (currentHistoryIndex == -1)
                    {
                        currentCommand = input.text;
                        currentHistoryIndex = 0;
                        output = commandHistory[currentHistoryIndex];
                    }
                    else if (currentHistoryIndex < commandHistory.Count - 1)
                    {
                        currentHistoryIndex += 1;
                        output = commandHistory[currentHistoryIndex];
                    }
                }

                input.text = output;
                // The caret moves to the end so the recalled text can be extended directly.
                input.caretPosition = output.Length;
            }
        }

        public void AppendToConsoleOutput(string text)
        {
            // The new text is joined to the current output, so the size cap covers the whole log.
            SetToConsoleOutput(output.text + text);
        }

        public void SetToConsoleOutput(string text)
        {
            // Substring keeps the tail. For example, 100050 characters become the last 100000 by
            // dropping the first 50.
            if (text.Length > maxConsoleOutputChars)
            {
                // Limit string to the last x chars
                text = text.Substring(text.Length - maxConsoleOutputChars);
            }
            output.text = text;
        }
        /// <summary>
        /// The prompt is appended exactly as given, with no newline added. Any callbacks already
        /// pending are replaced without being called, and the full view is shown so the prompt can
        /// be seen.
        /// </summary>
        public void WaitForYNInput(string text, Action callbackYes = null, Action callbackNo = null)
        {
            AppendToConsoleOutput(text);
            processYNInput = true;
            currentCallbackYes = callbackYes;
            currentCallbackNo = callbackNo;
            ToggleView(ConsoleView.full);
        }

        /// <summary>
        /// Clearing goes through the same setter, so the output field is simply set to empty.
        /// </summary>
        public void ClearConsole()
        {
            SetToConsoleOutput("");
        }
    }
}
