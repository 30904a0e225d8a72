/*
 * Builds and serves the in-game developer console's command table. The constructor registers every
 * default command, each with help text, a showOutput flag, a handler delegate and an optional list
 * of sub-options that carry their own handlers. Every handler takes the argument words and returns
 * the text to print. Save and quit instead write their progress through the game menu from
 * callbacks and return an empty string. The handlers read and change shared game state through
 * Game.currentGame, GameData.loadedData and the configuration tables in Configurations._configs.
 * Command and CommandOption are plain data holders that pair a name and help text with a handler.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape
{
    /// <summary>
    /// Owns the command registry and the default handlers; all handlers are instance methods, so
    /// the delegates built in the constructor stay bound to this controller.
    /// </summary>
    public class CommandController
    {
        /// <summary>
        /// Registration order is kept as list order, and Help prints in that order; nothing checks
        /// for duplicate names, so registering a name twice yields two entries that are both
        /// listed.
        /// </summary>
        public List<Command> commands { get; private set; }

        /// <summary>
        /// Commands without sub-options pass null for options, which GetHelp treats the same as an
        /// empty list. The showOutput flag is only stored on each Command and CommandOption;
        /// nothing in this class reads it.
        /// </summary>
        public CommandController()
        {
            commands = new List<Command>();

            //Register Default Commands
            RegisterCommand("help", 
                            "Prints help to the console", 
                            true, 
                            new CommandHandler(Help), 
                            null);
            RegisterCommand("exit", 
                            "Exits the console", 
                            false, 
                            new CommandHandler(Exit), 
                            null);
            RegisterCommand("clear", 
                            "Clears the console", 
                            false, 
                            new CommandHandler(Clear), 
                            null);
            RegisterCommand("save", 
                            "Saves the current game", 
                            false, 
                            new CommandHandler(Save), 
                            null);

            // The save option points at QuitSave, the same method the quit prompt's yes branch
            // calls, so both routes share one save-then-quit flow.
            List<CommandOption> quitOptions = new List<CommandOption>();
            quitOptions.Add(new CommandOption("save", "Saves the game before quitting", false, new CommandHandler(QuitSave)));
            RegisterCommand("quit", 
                            "Quits the game", 
                            false, 
                            new CommandHandler(Quit), 
                            quitOptions);

            // In the info texts, braces mark a required argument and square brackets an optional
            // one, matching the argument checks in the handlers below.
            List<CommandOption> pointsOptions = new List<CommandOption>();
            pointsOptions.Add(new CommandOption("show", "Shows the current points", true, new CommandHandler(PointsShow)));
            pointsOptions.Add(new CommandOption("set", "{POINTS} Sets current points to given points", false, new CommandHandler(PointsSet)));
            pointsOptions.Add(new CommandOption("add", "{POINTS} Adds points to current points", false, new CommandHandler(PointsAdd)));
            RegisterCommand("points",
                            "Show or manipulate the current points",
                            true,
                            new CommandHandler(Points),
                            pointsOptions);

            // Unlike extras, buildings also have a show option; add and built resolve names
            // through TryGetBuilding or the name lookup.
            List<CommandOption> buildingsOptions = new List<CommandOption>();
            buildingsOptions.Add(new CommandOption("list", "List all buildings", true, new CommandHandler(BuildingsList)));
            buildingsOptions.Add(new CommandOption("show", "{BUILDING NAME / TYPE} Show the specific building", true, new CommandHandler(BuildingsShow)));
            buildingsOptions.Add(new CommandOption("add", "{BUILDING NAME / TYPE [COUNT]} Add the specific building", true, new CommandHandler(BuildingsAdd)));
            buildingsOptions.Add(new CommandOption("built", "[BUILDING NAME / TYPE] Show infos about built buildings", true, new CommandHandler(BuildingsBuilt)));
            RegisterCommand("buildings",
                            "Show information about the buildings",
                            true,
                            new CommandHandler(Buildings),
                            buildingsOptions);

            // Extras have no show option; the root extras handler falls back to listing, like
            // buildings.
            List<CommandOption> extrasOptions = new List<CommandOption>();
            extrasOptions.Add(new CommandOption("list", "List all extras", true, new CommandHandler(ExtrasList)));
            extrasOptions.Add(new CommandOption("add", "{EXTRA NAME / TYPE [COUNT]} Add the specific extra", true, new CommandHandler(ExtrasAdd)));
            extrasOptions.Add(new CommandOption("built", "[EXTRA NAME / TYPE] Show infos about built extras", true, new CommandHandler(ExtrasBuilt)));
            RegisterCommand("extras",
                            "Show information about the extras",
                            true,
                            new CommandHandler(Extras),
                            extrasOptions);

            // The root map handler forwards to MapInfo, and each option prints a different count
            // summary over the current hex grid.
            List<CommandOption> mapOptions = new List<CommandOption>();
            mapOptions.Add(new CommandOption("info", "map infos", true, new CommandHandler(MapInfo)));
            mapOptions.Add(new CommandOption("blocker", "List map blocker infos", true, new CommandHandler(MapBlocker)));
            mapOptions.Add(new CommandOption("features", "List map feature infos", true, new CommandHandler(MapFeature)));
            mapOptions.Add(new CommandOption("biomes", "List map biome infos", true, new CommandHandler(MapBiomes)));
            mapOptions.Add(new CommandOption("buildings", "List map built buildings", true, new CommandHandler(MapBuildings)));
            RegisterCommand("map",
                            "Give information about the map",
                            true,
                            new CommandHandler(Map),
                            mapOptions);
        }

        #region REGISTER COMMAND
        /// <summary>
        /// Convenience overload that builds the Command, appends it and returns it, so a caller can
        /// keep a reference to change its fields later.
        /// </summary>
        public Command RegisterCommand(string command, string help, bool showOutput, CommandHandler handler, List<CommandOption> options)
        {
            var newCommand = new Command(command, help, showOutput, handler, options);
            RegisterCommand(newCommand);
            return newCommand;
        }
        /// <summary>
        /// Appends without any duplicate check; a command added after construction also appears in
        /// Help output.
        /// </summary>
        public void RegisterCommand(Command command)
        {
            commands.Add(command);
        }
        #endregion

        #region GET HELP
        /// <summary>
        /// Formats one help entry: the command name widened with ExtendWidth to 32, then its help
        /// text. Each option follows on its own line with one indentation level, a dash, the option
        /// name widened to 30, a space and its info text. A null or empty options list gives a
        /// single line.
        /// </summary>
        public string GetHelp(Command command)
        {
            string returnString = command.command.ToString().ExtendWidth(32, ' ') + command.help;
            if (command.options != null && command.options.Count > 0)
            {
                foreach (CommandOption c in command.options)
                {
                    returnString += "\n" + 
                                    Helper.GetIndentationStr(1) + 
                                    "-" + 
                                    c.option.ExtendWidth(30, ' ') + 
                                    " " + 
                                    c.info;
                }
            }
            return returnString;
        }
        #endregion

        /// <summary>
        /// Holds the same name the constructor registers for the Help handler.
        /// </summary>
        public static string helpCommand = "help";
        #region DEFAULT COMMAND HANDLERS
        #region Help
        /// <summary>
        /// Ignores its arguments and concatenates GetHelp for every registered command, so its
        /// output grows with any command registered later.
        /// </summary>
        public string Help(string[] args)
        {
            string returnString = "Available commands:\n";
            foreach (Command c in commands)
            {
                returnString += "\n" + GetHelp(c);
            }
            return returnString;
        }
        #endregion
        #region Exit
        /// <summary>
        /// The visible effect is the console view switching to inactive; the empty return adds no
        /// text.
        /// </summary>
        public string Exit(string[] args)
        {
            Game.currentGame.gameMenu.ToggleConsoleView(ConsoleView.inactive);
            return "";
        }
        #endregion
        #region Clear
        /// <summary>
        /// Clearing happens through the game menu; the empty return adds no text to the freshly
        /// cleared console.
        /// </summary>
        public string Clear(string[] args)
        {
            Game.currentGame.gameMenu.ClearConsole();
            return "";
        }
        #endregion
        #region Save
        /// <summary>
        /// The save result arrives through the callback, possibly after this method has returned,
        /// so the outcome is appended through the menu rather than returned. The leading newline in
        /// each outcome message puts it on its own line after "Saving current game...". The false
        /// argument is passed to Save unchanged.
        /// </summary>
        public string Save(string[] args)
        {
            Game.currentGame.gameMenu.AppendToConsoleOutput("Saving current game...");
            GameData.loadedData.Save((success) =>
            {
                if (success)
                {
                    Game.currentGame.gameMenu.AppendToConsoleOutput("\nGame saved.");
                }
                else
                {
                    Game.currentGame.gameMenu.AppendToConsoleOutput("\nGame could not be saved!");
                }
            }, false);

            return "";
        }
        #endregion
        #region Quit
        /// <summary>
        /// Returns at once with an empty string; the real work happens in whichever callback
        /// WaitForYNInput runs after the player answers. Yes echoes the answer and hands over to
        /// QuitSave with null, which passes its argument check. No echoes and quits without saving.
        /// </summary>
        public string Quit(string[] args)
        {
            Game.currentGame.gameMenu.WaitForYNInput("Do you want to save the game before quitting? (y/n)", () =>
            {
                Game.currentGame.gameMenu.AppendToConsoleOutput("\nyes\n");
                QuitSave(null);
            }, () =>
            {
                Game.currentGame.gameMenu.AppendToConsoleOutput("\nno\nQuitting game...");
                Application.Quit();
            });
            return "";
        }
        /// <summary>
        /// Accepts no arguments, so any extra words after the save option are rejected before
        /// anything is saved. On success the game quits; on failure the player is asked again, and
        /// answering no leaves the game running. Application.Quit is ignored inside the Unity
        /// editor, so there the messages print but play continues.
        /// </summary>
        public string QuitSave(string[] args)
        {
            if (args != null && args.Length > 0) { return "Too many arguments"; }

            Game.currentGame.gameMenu.AppendToConsoleOutput("Saving current game before quitting...");
            GameData.loadedData.Save((success) =>
            {
                if (success)
                {
                    Game.currentGame.gameMenu.AppendToConsoleOutput("\nGame saved.\nQuitting game...");
                    Application.Quit();
                }
                else
                {
                    Game.currentGame.gameMenu.WaitForYNInput("\nGame could not be saved!\nQuit anyway? (y/n)", () =>
                    {
                        Game.currentGame.gameMenu.AppendToConsoleOutput("\nyes\nQuitting game...");
                        Application.Quit();
                    }, () =>
                    {
                        Game.currentGame.gameMenu.AppendToConsoleOutput("\nno");
                    });
                }
            }, false);
            return "";
        }
        #endregion
        #region Points
        /// <summary>
        /// Passes null rather than args, so words typed after a bare points command are dropped
        /// instead of producing "Too many arguments".
        /// </summary>
        public string Points(string[] args)
        {
            return PointsShow(null);
        }
        /// <summary>
        /// Rejects any argument and reads the value straight from the local player.
        /// </summary>
        public string PointsShow(string[] args)
        {
            if (args != null && args.Length > 0) { return "Too many arguments"; }

            return "Current points: " + Game.currentGame.localPlayer.GetCurrentPoints();
        }
        /// <summary>
        /// Needs exactly one argument. int.TryParse accepts a sign, so "-5" is passed on as -5,
        /// while "abc" or a number outside the int range gives "Invalid argument". The confirmation
        /// reads the points back from the local player after SetPoints, so it shows what the game
        /// actually holds.
        /// </summary>
        public string PointsSet(string[] args)
        {
            if (args == null || args.Length == 0) { return "Too few arguments"; }
            if (args.Length > 1) { return "Too many arguments"; }
            if (int.TryParse(args[0], out int result))
            {
                Game.currentGame.SetPoints(result);
                return "Set current points to: " + Game.currentGame.localPlayer.GetCurrentPoints();
            }
            else
            {
                return "Invalid argument";
            }
        }
        /// <summary>
        /// Same argument rules as PointsSet. The message shows the parsed amount as typed and then
        /// the value read back from the local player after AddPoints.
        /// </summary>
        public string PointsAdd(string[] args)
        {
            if (args == null || args.Length == 0) { return "Too few arguments"; }
            if (args.Length > 1) { return "Too many arguments"; }
            if (int.TryParse(args[0], out int result))
            {
                Game.currentGame.AddPoints(result);
                return "Add " + result + " point(s) -> Current points:" + Game.currentGame.localPlayer.GetCurrentPoints();
            }
            else
            {
                return "Invalid argument";
            }
        }
        #endregion
        #region Buildings
        /// <summary>
        /// Passes null, so any words after a bare buildings command are ignored and the full list
        /// is printed.
        /// </summary>
        public string Buildings(string[] args)
        {
            return BuildingsList(null);
        }
        /// <summary>
        /// Lists every building from the configuration, one ToConsoleString per line after a header
        /// and a blank line.
        /// </summary>
        public string BuildingsList(string[] args)
        {
            if (args != null && args.Length > 0) { return "Too many arguments"; }

            string returnString = "Available Buildings:\n";
            var buildings = Configurations._configs.buildings.GetAllBuildings();
            foreach (Building b in buildings)
            {
                returnString += "\n" + b.ToConsoleString();
            }

            return returnString;
        }
        /// <summary>
        /// Accepts any number of words; TryGetBuilding decides whether they are a type or a
        /// multi-word name.
        /// </summary>
        public string BuildingsShow(string[] args)
        {
            if (args == null || args.Length == 0) { return "Too few arguments"; }

            Building building = TryGetBuilding(args);
            if (building != null)
            {
                return building.ToConsoleString();
            }
            else
            {
                return "There is no building with the given type or name";
            }
        }
        /// <summary>
        /// One argument: "all" (any case) adds one of every configured building, otherwise the word
        /// is resolved as a type or name with count 1. Several arguments: if the last one parses as
        /// an int it becomes the count and the rest form the name, otherwise every word is part of
        /// the name and the count is 1. For example "Stone Quarry 3" gives name "Stone Quarry" and
        /// count 3, while "Stone Quarry" gives count 1. The count is passed on unchanged, including
        /// zero or negative values.
        /// </summary>
        public string BuildingsAdd(string[] args)
        {
            if (args == null || args.Length == 0) { return "Too few arguments"; }

            if (args.Length == 1)
            {
                if (args[0].ToLower().Equals("all"))
                {
                    var buildings = Configurations._configs.buildings.GetAllBuildings();
                    foreach (Building b in buildings)
                    {
                        Game.currentGame.AddBuilding(b.BuildingType, LegendaryBuildingType.None, 1, true);
                    }

                    return "Added all buildings";
                }

                Building building = TryGetBuilding(args);
                if (building != null)
                {
                    Game.currentGame.AddBuilding(building.BuildingType, LegendaryBuildingType.None, 1, true);
                    return "Added building " + building.BuildingName;
                }
                else
                {
                    return "There is no building with the given type or name";
                }
            }
            else
            {
                // The multi-word path looks buildings up by name only, so a type name works here
                // only if it also matches a building name.
                string buildingName = "";
                int buildingCount;
                // Nothing in this method changes this value, so every add from the console passes
                // None.
                LegendaryBuildingType legendaryType = LegendaryBuildingType.None;

                if(int.TryParse(args[args.Length - 1], out int result))
                {
                    //Last argument is number
                    for(int i = 0; i < args.Length - 1; i++)
                    {
                        buildingName += args[i];
                        if (i < args.Length - 2) { buildingName += " "; }
                    }
                    buildingCount = result;
                }
                else
                {
                    //Last argument is no number => Name of building is full command
                    buildingCount = 1;
                    // The same join over all words; the last word gets no trailing space because i
                    // < Length - 1 is false for it.
                    for (int i = 0; i < args.Length; i++)
                    {
                        buildingName += args[i];
                        if (i < args.Length - 1) { buildingName += " "; }
                    }
                }

                // The "all" check runs after joining, so "all 5" adds five of every building,
                // while "all x" becomes the name "all x" and fails the name lookup.
                if (buildingName.ToLower().Equals("all"))
                {
                    var buildings = Configurations._configs.buildings.GetAllBuildings();
                    foreach (Building b in buildings)
                    {
                        Game.currentGame.AddBuilding(b.BuildingType, legendaryType, buildingCount, true);
                    }

                    return "Added all buildings x " + buildingCount;
                }

                Building buildingByName = Configurations._configs.buildings.GetBuildingByName(buildingName);
                if (buildingByName != null)
                {
                    Game.currentGame.AddBuilding(buildingByName.BuildingType, legendaryType, buildingCount, true);
                    return "Added " + buildingCount + "x building " + buildingByName.BuildingName;
                }
                else
                {
                    return "There is no building with the given type or name";
                }
            }
        }
        /// <summary>
        /// With no arguments it prints every built building from the loaded game data, joined by
        /// newlines with none at the end; if nothing is built the result is an empty string. With
        /// arguments it resolves a configured building first and then prints only the built entries
        /// that share its name. A valid building with none built also returns an empty string.
        /// </summary>
        public string BuildingsBuilt(string[] args)
        {
            string returnString = "";
            if (args == null || args.Length == 0)
            {
                //return all built buildings
                var buildings = GameData.loadedData.GetBuiltBuildings();
                for (int i = 0; i < buildings.Count; i++)
                {
                    returnString += buildings[i].ToConsoleString();
                    if (i < buildings.Count - 1) { returnString += "\n"; }
                }
            }
            else
            {
                //return the building with matching name or type
                string buildingName = args[0];

                Building checkBuilding = TryGetBuilding(args);
                if (checkBuilding != null)
                {
                    var allByName = GameData.loadedData.GetBuiltBuildings().GetAllByName(checkBuilding.BuildingName);
                    for (int i = 0; i < allByName.Count; i++)
                    {
                        returnString += allByName[i].ToConsoleString();
                        if (i < allByName.Count - 1) { returnString += "\n"; }
                    }
                }
                else
                {
                    returnString = "There is no building with the given type or name";
                }
            }
            return returnString;
        }
        /// <summary>
        /// A single word is first tried as a BuildingType. Enum.Parse is case-sensitive here and
        /// throws on an unknown name; the empty catch turns that into a fallback to the name
        /// lookup. Enum.Parse also accepts a numeric string such as "2" and casts it to the enum,
        /// even when no member has that value. It also falls through to the name lookup when the
        /// type parses but the configuration has no building for it. Several words are joined with
        /// spaces and looked up by name only. An empty array returns null.
        /// </summary>
        private Building TryGetBuilding(string[] args)
        {
            if (args.Length == 1)
            {
                string arg = args[0];
                Building buildingType = null;
                try
                {
                    BuildingType type = (BuildingType)System.Enum.Parse(typeof(BuildingType), arg);
                    buildingType = Configurations._configs.buildings.GetBuildingByType(type);

                    if (buildingType != null)
                    {
                        return buildingType;
                    }
                }
                catch (System.Exception) { }
                Building buildingName = Configurations._configs.buildings.GetBuildingByName(arg);
                if (buildingName != null)
                {
                    return buildingName;
                }

            }
            else if (args.Length > 1)
            {
                //Name can be more than 1 word, so concatenate all arguments to one name
                string name = "";
                for (int i = 0; i < args.Length; i++)
                {
                    name += args[i];
                    if (i < args.Length - 1) { name += " "; }
                }
                Building buildingName = Configurations._configs.buildings.GetBuildingByName(name);
                if (buildingName != null)
                {
                    return buildingName;
                }
            }
            return null;
        }
        #endregion
        #region Extras
        /// <summary>
        /// Passes null, so extra words after a bare extras command are ignored.
        /// </summary>
        public string Extras(string[] args)
        {
            return ExtrasList(null);
        }
        /// <summary>
        /// Lists only what GetAllSelectableExtras returns, in the same header-plus-lines format as
        /// the buildings list.
        /// </summary>
        public string ExtrasList(string[] args)
        {
            if (args != null && args.Length > 0) { return "Too many arguments"; }

            string returnString = "Available Extras:\n";
            var extras = Configurations._configs.extraCards.GetAllSelectableExtras();
            foreach (ExtraCard e in extras)
            {
                returnString += "\n" + e.ToConsoleString();
            }

            return returnString;
        }
        /// <summary>
        /// Mirrors BuildingsAdd: "all" adds every selectable extra, a trailing int becomes the
        /// count, and otherwise the count is 1. Every lookup here goes through the Selectable
        /// methods of the extra card configuration. There is no legendary variant, so AddExtra
        /// takes only the card type, count and flag.
        /// </summary>
        public string ExtrasAdd(string[] args)
        {
            if (args == null || args.Length == 0) { return "Too few arguments"; }

            if (args.Length == 1)
            {
                if (args[0].ToLower().Equals("all"))
                {
                    var extras = Configurations._configs.extraCards.GetAllSelectableExtras();
                    foreach (ExtraCard e in extras)
                    {
                        Game.currentGame.AddExtra(e.CardType, 1, true);
                    }

                    return "Added all extras";
                }

                ExtraCard extra = TryGetExtra(args);
                if (extra != null)
                {
                    Game.currentGame.AddExtra(extra.CardType, 1, true);
                    return "Added extra " + extra.CardName;
                }
                else
                {
                    return "There is no extra with the given type or name";
                }
            }
            else
            {
                string extraName = "";
                int extraCount;

                // Same parsing as BuildingsAdd: for ["Big","Card","2"] the name becomes "Big Card"
                // and the count 2; without a trailing number all words form the name.
                if (int.TryParse(args[args.Length - 1], out int result))
                {
                    //Last argument is number
                    for (int i = 0; i < args.Length - 1; i++)
                    {
                        extraName += args[i];
                        if (i < args.Length - 2) { extraName += " "; }
                    }
                    extraCount = result;
                }
                else
                {
                    //Last argument is no number => Name of extra is full command
                    extraCount = 1;
                    for (int i = 0; i < args.Length; i++)
                    {
                        extraName += args[i];
                        if (i < args.Length - 1) { extraName += " "; }
                    }
                }

                // "all" is compared after joining, so "all 3" adds three of each selectable extra.
                if (extraName.ToLower().Equals("all"))
                {
                    var extras = Configurations._configs.extraCards.GetAllSelectableExtras();
                    foreach (ExtraCard extra in extras)
                    {
                        Game.currentGame.AddExtra(extra.CardType, extraCount, true);
                    }

                    return "Added all extras x " + extraCount;
                }

                ExtraCard buildingByName = Configurations._configs.extraCards.GetSelectableExtraByName(extraName);
                if (buildingByName != null)
                {
                    Game.currentGame.AddExtra(buildingByName.CardType, extraCount, true);
                    return "Added " + extraCount + "x extra " + buildingByName.CardName;
                }
                else
                {
                    return "There is no extra with the given type or name";
                }
            }
        }
        /// <summary>
        /// Mirrors BuildingsBuilt: with no arguments it prints all built extras joined by newlines,
        /// otherwise it resolves a selectable extra and prints the built ones that share its card
        /// name. The result is empty when nothing matches in the built list.
        /// </summary>
        public string ExtrasBuilt(string[] args)
        {
            string returnString = "";
            if (args == null || args.Length == 0)
            {
                //return all built extras
                var extras = GameData.loadedData.GetBuiltExtras();
                for (int i = 0; i < extras.Count; i++)
                {
                    returnString += extras[i].ToConsoleString();
                    if (i < extras.Count - 1) { returnString += "\n"; }
                }
            }
            else
            {
                //return the extra with matching name or type
                string extraName = args[0];

                ExtraCard checkExtraCard = TryGetExtra(args);
                if (checkExtraCard != null)
                {
                    var allByName = GameData.loadedData.GetBuiltExtras().GetAllByName(checkExtraCard.CardName);
                    for (int i = 0; i < allByName.Count; i++)
                    {
                        returnString += allByName[i].ToConsoleString();
                        if (i < allByName.Count - 1) { returnString += "\n"; }
                    }
                }
                else
                {
                    returnString = "There is no building with the given type or name";
                }
            }
            return returnString;
        }
        /// <summary>
        /// Same resolution order as TryGetBuilding: a single word is tried as an ExtraCardType,
        /// with numeric strings also parsed, and then as a name. Several words are joined with
        /// spaces for a name-only lookup, and null means no match.
        /// </summary>
        private ExtraCard TryGetExtra(string[] args)
        {
            if (args.Length == 1)
            {
                string arg = args[0];
                ExtraCard extraType = null;
                try
                {
                    ExtraCardType type = (ExtraCardType)System.Enum.Parse(typeof(ExtraCardType), arg);
                    extraType = Configurations._configs.extraCards.GetSelectableExtraByType(type);

                    if (extraType != null)
                    {
                        return extraType;
                    }
                }
                catch (System.Exception) { }
                ExtraCard extraName = Configurations._configs.extraCards.GetSelectableExtraByName(arg);
                if (extraName != null)
                {
                    return extraName;
                }

            }
            else if (args.Length > 1)
            {
                //Name can be more than 1 word, so concatenate all arguments to one name
                string name = "";
                for (int i = 0; i < args.Length; i++)
                {
                    name += args[i];
                    if (i < args.Length - 1) { name += " "; }
                }
                ExtraCard extraName = Configurations._configs.extraCards.GetSelectableExtraByName(name);
                if (extraName != null)
                {
                    return extraName;
                }
            }
            return null;
        }
        #endregion
        #region Map
        /// <summary>
        /// Unlike points, buildings and extras, this forwards args, so any word after map yields
        /// MapInfo's "Too many arguments".
        /// </summary>
        public string Map(string[] args)
        {
            return MapInfo(args);
        }
        /// <summary>
        /// One GetCellCount call fills all the out counters and returns the total cell count. Each
        /// line pairs a current count with the matching figure labelled as the original count.
        /// </summary>
        public string MapInfo(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                string returnString = "Map Info:";
                int countBefore, countLandBefore, countWaterBefore;
                int countFree, countWaterFree, countLandFree;
                int countBlocker;
                int count = Game.currentGame.hexGrid.GetCellCount(out countBefore, out countLandBefore, out countWaterBefore, out countFree, out countWaterFree, out countLandFree, out countBlocker, out int countFeatureBefore, out int countWithFeature);
                returnString += "\nTotal number of cells: " + count;
                returnString += "\nFree cells: " + countFree + " / " + countBefore + " (original count)";
                returnString += "\nFree land cells: " + countLandFree + " / " + countLandBefore + " (original count)";
                returnString += "\nFree water cells: " + countWaterFree + " / " + countWaterBefore + " (original count)";
                returnString += "\nCells with features: " + countWithFeature + " / " + countFeatureBefore + " (original count)";
                returnString += "\nCells with blockers: " + countBlocker;
                return returnString;
            }
            else
            {
                return "Too many arguments";
            }
        }
        /// <summary>
        /// Groups cells by BlockerType, and Overall counts every cell whose blocker is not None.
        /// The per-type lines come from the configured map features flagged IsBlocker, with 0 for a
        /// type that no cell carries. A blocker type on cells without a matching blocker feature in
        /// the configuration is counted in Overall but gets no line of its own. Enum.GetName
        /// returns null for a value with no enum member, and such features are skipped.
        /// </summary>
        public string MapBlocker(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                string returnString = "Map Blockers:";
                int count = 0;
                Dictionary<HexCellFeature, List<HexCell>> blockerCount = new Dictionary<HexCellFeature, List<HexCell>>();
                foreach (HexCell cell in Game.currentGame.hexGrid.cells)
                {
                    if (cell.BlockerType != HexCellFeature.None)
                    {
                        count++;

                        // The list is a reference type, so Add already updates the stored list;
                        // the assignment stores the same reference again.
                        if (blockerCount.TryGetValue(cell.BlockerType, out List<HexCell> value))
                        {
                            value.Add(cell);
                            blockerCount[cell.BlockerType] = value;
                        }
                        else
                        {
                            value = new List<HexCell>();
                            value.Add(cell);
                            blockerCount.Add(cell.BlockerType, value);
                        }
                    }
                }
                returnString += "\n" + Helper.GetIndentationStr(1) + "Overall: " + count;
                var features = Configurations._configs.mapFeatures.GetAllMapFeatures();
                for (int i = 0; i < features.Count; i++)
                {
                    if (features[i].IsBlocker)
                    {
                        string name = System.Enum.GetName(typeof(HexCellFeature), features[i].FeatureType);
                        if (features[i].FeatureType != HexCellFeature.None && !string.IsNullOrEmpty(name))
                        {
                            if (blockerCount.TryGetValue(features[i].FeatureType, out List<HexCell> value))
                            {
                                returnString += "\n" + Helper.GetIndentationStr(1) + name.ToUpperFirstChar() + ": " + value.Count;
                            }
                            else
                            {
                                returnString += "\n" + Helper.GetIndentationStr(1) + name.ToUpperFirstChar() + ": 0";
                            }
                        }
                    }
                }
                return returnString;
            }
            else
            {
                return "Too many arguments";
            }
        }
        /// <summary>
        /// Counts cells by their FeatureType: count2 counts every cell that has one, and count
        /// counts those whose CurrentFeatureType is still not None. Current counts are keyed by
        /// FeatureType, not CurrentFeatureType, so a cell is always tallied under the feature it
        /// started with. A cell with a current feature but FeatureType None is not counted at all.
        /// </summary>
        public string MapFeature(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                string returnString = "Map Features:";
                int count = 0;
                int count2 = 0;
                Dictionary<HexCellFeature, List<HexCell>> featureCount = new Dictionary<HexCellFeature, List<HexCell>>();
                Dictionary<HexCellFeature, List<HexCell>> currentFeatureCount = new Dictionary<HexCellFeature, List<HexCell>>();
                foreach (HexCell cell in Game.currentGame.hexGrid.cells)
                {
                    if (cell.FeatureType != HexCellFeature.None)
                    {
                        if (featureCount.TryGetValue(cell.FeatureType, out List<HexCell> value))
                        {
                            value.Add(cell);
                            featureCount[cell.FeatureType] = value;
                        }
                        else
                        {
                            value = new List<HexCell>();
                            value.Add(cell);
                            featureCount.Add(cell.FeatureType, value);
                        }
                        count2++;

                        if (cell.CurrentFeatureType != HexCellFeature.None)
                        {
                            count++;
                            if (currentFeatureCount.TryGetValue(cell.FeatureType, out List<HexCell> value2))
                            {
                                value2.Add(cell);
                                currentFeatureCount[cell.FeatureType] = value2;
                            }
                            else
                            {
                                value2 = new List<HexCell>();
                                value2.Add(cell);
                                currentFeatureCount.Add(cell.FeatureType, value2);
                            }
                        }
                    }
                }
                returnString += "\n" + Helper.GetIndentationStr(1) + "Overall: " + count + " / " + count2 + " (original count)";
                // Walks every HexCellFeature value except None, using the order of Enum.GetValues,
                // and writes one line per feature with the current count, " / ", the original
                // count and the label. Both blocks use the same condition, so the suffix always
                // lands on the line just written. For example, 12 Forest cells with 9 still
                // forested print "Forest: 9 / 12 (original count)", and a feature absent from the
                // map prints "0 / 0".
                foreach (var v in System.Enum.GetValues(typeof(HexCellFeature)))
                {
                    string name = System.Enum.GetName(typeof(HexCellFeature), (HexCellFeature)v);
                    if ((HexCellFeature)v != HexCellFeature.None && !string.IsNullOrEmpty(name))
                    {
                        if (currentFeatureCount.TryGetValue((HexCellFeature)v, out List<HexCell> value))
                        {
                            returnString += "\n" + Helper.GetIndentationStr(1) + name.ToUpperFirstChar() + ": " + value.Count;
                        }
                        else
                        {
                            returnString += "\n" + Helper.GetIndentationStr(1) + name.ToUpperFirstChar() + ": 0";
                        }
                    }
                    if ((HexCellFeature)v != HexCellFeature.None && !string.IsNullOrEmpty(name))
                    {
                        if (featureCount.TryGetValue((HexCellFeature)v, out List<HexCell> value))
                        {
                            returnString += " / " + value.Count;
                        }
                        else
                        {
                            returnString += " / 0";
                        }
                        returnString += " (original count)";
                    }
                }
                return returnString;
            }
            else
            {
                return "Too many arguments";
            }
        }
        /// <summary>
        /// Groups cells by OriginalBiome, ignoring None, and prints a line for every non-None biome
        /// enum value, with 0 when no cell has it. Unlike the blocker and feature summaries it
        /// prints no overall line.
        /// </summary>
        public string MapBiomes(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                string returnString = "Map Biomes:";
                Dictionary<HexCellBiome, List<HexCell>> biomeCount = new Dictionary<HexCellBiome, List<HexCell>>();
                foreach (HexCell cell in Game.currentGame.hexGrid.cells)
                {
                    if (cell.OriginalBiome != HexCellBiome.None)
                    {
                        if (biomeCount.TryGetValue(cell.OriginalBiome, out List<HexCell> value))
                        {
                            value.Add(cell);
                            biomeCount[cell.OriginalBiome] = value;
                        }
                        else
                        {
                            value = new List<HexCell>();
                            value.Add(cell);
                            biomeCount.Add(cell.OriginalBiome, value);
                        }
                    }
                }
                foreach (var v in System.Enum.GetValues(typeof(HexCellBiome)))
                {
                    string name = System.Enum.GetName(typeof(HexCellBiome), (HexCellBiome)v);
                    if ((HexCellBiome)v != HexCellBiome.None && !string.IsNullOrEmpty(name))
                    {
                        if (biomeCount.TryGetValue((HexCellBiome)v, out List<HexCell> value))
                        {
                            returnString += "\n" + Helper.GetIndentationStr(1) + name.ToUpperFirstChar() + ": " + value.Count;
                        }
                        else
                        {
                            returnString += "\n" + Helper.GetIndentationStr(1) + name.ToUpperFirstChar() + ": 0";
                        }
                    }
                }
                return returnString;
            }
            else
            {
                return "Too many arguments";
            }
        }
        /// <summary>
        /// Reads built buildings from the local player rather than from GameData.loadedData as
        /// BuildingsBuilt does. The total is the full list's count, not the sum of the land and
        /// water counts.
        /// </summary>
        public string MapBuildings(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                string returnString = "Map Buildings:";
                List<BuiltBuilding> builtBuildings = Game.currentGame.localPlayer.GetBuiltBuildings();
                List<BuiltBuilding> builtLandBuildings = builtBuildings.GetBuiltBuildingsByGroundType(GroundType.Land);
                List<BuiltBuilding> builtWaterBuilding = builtBuildings.GetBuiltBuildingsByGroundType(GroundType.Water);
                returnString += "\nTotal number of buildings: " + builtBuildings.Count;
                returnString += "\nBuilt land buildings: " + builtLandBuildings.Count;
                returnString += "\nBuilt water buildings: " + builtWaterBuilding.Count;
                return returnString;
            }
            else
            {
                return "Too many arguments";
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Plain data holder with public mutable fields. options may be null, as the constructor passes
    /// null for every command without sub-options.
    /// </summary>
    public class Command
    {
        public string command;
        public string help;
        public bool showOutput;

        public CommandHandler handler;
        public List<CommandOption> options;

        public Command(string command, string help, bool showOutput, CommandHandler handler, List<CommandOption> options)
        {
            this.command = command;
            this.help = help;
            this.showOutput = showOutput;

            this.handler = handler;
            this.options = options;
        }
    }
    /// <summary>
    /// Same shape as Command without nested options; GetHelp prints option and info under the
    /// parent command, and handler is the method the option runs.
    /// </summary>
    public class CommandOption
    {
        public string option;
        public string info;
        public bool showOutput;
        public CommandHandler handler;
        public CommandOption(string option, string info, bool showOutput, CommandHandler handler)
        {
            this.option = option;
            this.info = info;
            this.showOutput = showOutput;
            this.handler = handler;
        }
    }
}
