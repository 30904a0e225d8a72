/*
 * Lazily creates one PC-backed IFileAccess on the first read of Instance and calls its Initialize
 * before handing it out. Alongside it sit string helpers for save paths. Each helper first turns
 * backslashes into forward slashes and collapses double slashes. FilenameToPath then joins a
 * directory, filename and extension, while PathToFilename and PathToDirectory split a path at its
 * last slash.
 */
namespace TerraScape.Saving 
{
    public static class FileAccess
    {

        static IFileAccess _instance;

        public static IFileAccess Instance
        {
            get 
            {
                if (_instance == null) 
                {
                    _instance = new PCFileAccess();
                    // Initialize runs exactly once, before any caller can see the instance.
                    _instance.Initialize();
                }
                return _instance; 
            }
        }

        public static string FilenameToPath(string directory, string filename, string appendix)
        {
            directory = directory.Replace('\\', '/');
            directory = directory.Replace("//", "/");
            filename = filename.Replace('\\', '/');
            filename = filename.Replace("//", "/");

            if (!directory.EndsWith("/"))
            { //If "/" is missing, add it!
                directory = $"{directory}/";
            }

            // A filename that already carries the directory prefix is kept as is, e.g. directory
            // "Saves", filename "Saves/game", appendix ".sav" gives "Saves/game.sav".
            if (filename.StartsWith(directory))
            { //If filename is a path then
                if (filename.EndsWith(appendix))
                {
                    return filename;
                }

                return $"{filename}{appendix}";
            }

            if (filename.StartsWith("/"))
            { //If filename is a filename then remove the "/"
                filename = filename.Remove(0, 1);
            }

            // The appendix is not doubled: "game.sav" with ".sav" gives "Saves/game.sav".
            if (filename.EndsWith(appendix))
            {
                return $"{directory}{filename}";
            }

            return $"{directory}{filename}{appendix}";
        }

        public static string PathToFilename(string path, string appendix = "")
        {
            path = path.Replace('\\', '/');
            path = path.Replace("//", "/"); //Remove potential double slash

            // The appendix only cuts the name when it sits after the last slash, e.g.
            // "a/b/game.sav" with ".sav": slash at 3, appendix at 8, so Substring(4, 4) returns
            // "game".
            if (!string.IsNullOrEmpty(appendix) && path.LastIndexOf(appendix) > path.LastIndexOf("/"))
            { //Use the enclosed appendix to cut the string
                return path.Substring(
                    path.LastIndexOf("/") + 1,
                    path.LastIndexOf(appendix) - path.LastIndexOf("/") - 1
                );
            }

            // With no slash, LastIndexOf gives -1, so the whole path is returned.
            return path.Substring(path.LastIndexOf("/") + 1);
        }

        public static string PathToDirectory(string path)
        {
            path = path.Replace('\\', '/');
            path = path.Replace("//", "/"); //Remove potential double slash

            // Returns everything before the last slash, without that slash; a path with no slash
            // gives null.
            if (path.LastIndexOf("/") > -1)
            {
                return path = path.Substring(0, path.LastIndexOf("/"));
            }

            return null;
        }
    }
}
