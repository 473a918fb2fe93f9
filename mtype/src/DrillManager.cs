/*
 * Keeps the list of drill files: one fixed main drill from the program folder, followed by each
 * .dat file at the top level of the app-data folder. UpdateDrills rebuilds that list from disk.
 * AddDrill copies an outside file into the app-data folder under a name no existing file uses.
 * RemoveDrill drops an entry and deletes its file. MakeUniquePath is static and is also used by
 * the input-target manager with its own extension.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace mtype
{
    public class DrillManager
    {
        private const string MAIN_NAME = "main_drill";
        private const string DRILL_EXT = ".dat";
        private readonly string MainPath = Path.Combine(Utility.MyFolder, MAIN_NAME + DRILL_EXT);
        public const int MAX_FILENAME_BODY = 64;

        private List<Drill> Drills = new List<Drill>();


        public DrillManager()
        {
            UpdateDrills();
        }

        public IEnumerable<Drill> GetDrills()
        {
            return Drills.AsReadOnly();
        }
        /// <summary>
        /// Clears before refilling, so calling it again after files change on disk does not
        /// duplicate entries, and the main drill is always first.
        /// </summary>
        public void UpdateDrills()
        {
            if (Drills == null)
                Drills = new List<Drill>();
            if (Drills.Count > 0)
                Drills.Clear();
            Drills.Add(new Drill(MainPath));
            EnumerateDrills();
        }
        public bool AddDrill(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (!File.Exists(path))
                return false;
            // Only the body of the source name is kept and the copy always gets the .dat
            // extension, so notes.txt is stored as notes.dat.
            var bodyName = System.IO.Path.GetFileNameWithoutExtension(path);
            var destPath = MakeUniquePath(Utility.AppDataFolder, bodyName, 2, DRILL_EXT);
            // Null means the app-data folder is missing, and an empty string means all suffixed
            // names are taken; either way nothing is copied.
            if (string.IsNullOrEmpty(destPath))
                return false;
            try
            {
                File.Copy(path, destPath);
            }
            catch (Exception e)
            {
                Log.Error("DrillManager.AddDrill exception : " + e.ToString());
                return false;
            }
            Drills.Add(new Drill(destPath));
            return true;
        }
        public void RemoveDrill(Drill target)
        {
            if (target == null)
                return;
            Drills.Remove(target);
            if (File.Exists(target.Path))
            {
                try
                {
                    File.Delete(target.Path);
                }
                catch (Exception e)
                {
                    Log.Error("DrillManager.RemoveDrill exception : " + e.ToString());
                }
            }
        }

        private void EnumerateDrills()
        {
            try
            {
                string[] filenames = System.IO.Directory.GetFiles(Utility.AppDataFolder, "*" + DRILL_EXT,
                    System.IO.SearchOption.TopDirectoryOnly);
                foreach (var f in filenames)
                {
                    Drills.Add(new Drill(f));
                }
            }
            catch (Exception e)
            {
                Log.Error("DrillManager.EnumerateDrills exception : " + e.ToString());
            }
        }

        public static string MakeUniquePath(string folder, string bodyBase, int digit, string extension)
        {
            if (!System.IO.Directory.Exists(folder))
                return null;
            string resultPath = System.IO.Path.Combine(folder, bodyBase + extension);
            if (!System.IO.File.Exists(resultPath))
                return resultPath;

            // With zero or negative digits no suffixed names may be tried, so any clash is a
            // failure.
            if (digit <= 0)
                return null;

            // 重複時の対応. まぁ, 英単語なので実用上は無いと見ているが
            string format = "D" + digit.ToString();

            resultPath = "";
            // With digit 2 the loop tries 10^2 = 100 names, from words_00 to words_99, and returns
            // the first free one; if every one exists, resultPath stays an empty string.
            for (int i = 0; i < Math.Pow(10.0, digit); ++i)
            {
                string bodyName = bodyBase + "_" + i.ToString(format) + extension;
                string currentPath = System.IO.Path.Combine(folder, bodyName);
                if (!System.IO.File.Exists(currentPath))
                {
                    resultPath = currentPath;
                    break;
                }
            }
            return resultPath;
        }
    }
}
