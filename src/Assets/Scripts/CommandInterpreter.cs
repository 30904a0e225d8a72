/*
 * Turns a line of typed text into a call on one of the CommandController's registered commands and
 * wraps the handler's reply in a CommandOutput that says whether to show it. InterpretCommand
 * normalises whitespace and matches the first token against each command name. It then treats the
 * second token as either the help request or one of that command's options, and passes any
 * remaining tokens to the option handler. InterpretYeyNoInput is a separate, stricter parser for
 * one-word yes/no answers that can run a callback for each answer.
 */
using System.Text.RegularExpressions;
namespace TerraScape {
    public class CommandInterpreter {
        CommandController commandController;
        /// <summary>
        /// Visibility flag used for every error reply; while it is false, those messages are
        /// returned but marked hidden.
        /// </summary>
        bool showOutputOnError = false;
        public CommandInterpreter() {
            commandController = new();
        }

        public CommandOutput InterpretCommand(string commandStr) {
            if (!string.IsNullOrEmpty(commandStr)) {
                commandStr = Regex.Replace(commandStr, "\\s+", " ");

                char[] trimChars = { ';', ' ' };
                // Trims, then strips trailing ';' and ' ', so "  Build -help ; " becomes "Build
                // -help". Input made only of spaces and semicolons ends up empty and falls through
                // to the null output at the end.
                commandStr = commandStr.Trim().TrimEnd(trimChars);

                string[] inputs = commandStr.Split(' ');
                // Only the command and option tokens are lower-cased; arguments from index 2 on
                // keep their case.
                string commandField = inputs[0].ToLower();
                
                if (!string.IsNullOrEmpty(commandField)) {
                    foreach (Command c in commandController.commands) {
                        if (commandField.Equals(c.command)) {

                            if (inputs.Length > 1) {
                                char[] commandOptionTrimChars = { '-', ' ' };
                                string commandOptionField = inputs[1].ToLower();
                                // Leading dashes are stripped, so "-opt", "--opt" and "opt" all
                                // match the same option. A token of only dashes becomes empty, and
                                // the command then runs as if no option were given.
                                commandOptionField = commandOptionField.TrimStart(commandOptionTrimChars);

                                if (!string.IsNullOrEmpty(commandOptionField)) {

                                    // Help is checked before the option list, so it works even on
                                    // commands whose options are null.
                                    if (commandOptionField.Equals(CommandController.helpCommand)) {
                                        return new CommandOutput(commandController.GetHelp(c), true);
                                    } else {
                                        if (c.options != null) {
                                            foreach (CommandOption co in c.options) {
                                                if (commandOptionField.Equals(co.option)) {
                                                    string[] commandOptionArgs = null;

                                                    if (inputs.Length > 2) {
                                                        // Arguments are the tokens after the option, e.g.
                                                        // "spawn -tree 5 3" passes {"5","3"}; with no extra
                                                        // tokens the handler gets null, not an empty array.
                                                        commandOptionArgs = new string[inputs.Length - 2];
                                                        System.Array.Copy(inputs, 2, commandOptionArgs, 0, inputs.Length - 2);
                                                    }

                                                    string res = co.handler.Invoke(commandOptionArgs);
                                                    bool showOutput = co.showOutput;

                                                    return new CommandOutput(res, showOutput);
                                                }
                                            }
                                        } else {
                                            return new CommandOutput("Too many arguments", showOutputOnError);
                                        }

                                        return new CommandOutput("Command option not valid", showOutputOnError);
                                    }
                                }

                            }

                            // Runs the command's own handler with null arguments when there is no
                            // second token, or when it trimmed to empty.
                            string resl = c.handler.Invoke(null);
                            bool showOutputl = c.showOutput;
                            return new CommandOutput(resl, showOutputl);
                        }
                    }
                    return new CommandOutput("Command not found", showOutputOnError);
                }
            }

            return new CommandOutput(null, false);
        }

        public YesNoOutput InterpretYeyNoInput(string commandStr, System.Action callbackYes = null, System.Action callbackNo = null) {
            if (!string.IsNullOrEmpty(commandStr)) {
                char[] trimChars = { ';', ' ' };
                // Unlike InterpretCommand, case is kept and whitespace is not collapsed, so "Y" or
                // "YES" is invalid, and so is any input with more than one token.
                commandStr = commandStr.Trim().TrimEnd(trimChars);
                string[] inputs = commandStr.Split(' ');

                if (inputs.Length == 1) {
                    string commandField = inputs[0];

                    if (commandField.Equals("y") || commandField.Equals("yes")) {
                        callbackYes?.Invoke();
                        return new YesNoOutput(YesNoInput.yes, "");
                    } else if (commandField.Equals("n") || commandField.Equals("no")) {
                        callbackNo?.Invoke();
                        return new YesNoOutput(YesNoInput.no, "");
                    } else {
                        return new YesNoOutput(YesNoInput.invalid, "Invalid input");
                    }
                } else {
                    return new YesNoOutput(YesNoInput.invalid, "Invalid input");
                }
            } else {
                // Empty input is invalid but carries an empty message, unlike the "Invalid input"
                // replies for text that was given.
                return new YesNoOutput(YesNoInput.invalid, "");
            }
        }
    }

    public struct CommandOutput {
        public string output;
        public bool showOutput;

        public CommandOutput(string output, bool showOutput) {
            this.output = output;
            this.showOutput = showOutput;
        }
    }

    public struct YesNoOutput {
        public YesNoInput input;
        public string output;

        public YesNoOutput(YesNoInput input, string output) {
            this.input = input;
            this.output = output;
        }
    }
}
