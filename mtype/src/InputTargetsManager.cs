/*
 * Keeps the list of input-target files the same way the drill manager keeps drills: the main file
 * from the program folder first, then each .itx file at the top level of the app-data folder.
 * Entries are added by copying a file in under a unique name from DrillManager.MakeUniquePath, and
 * removed by deleting their file. Each InputTargets built here reads its file's first line as a
 * title when constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace mtype
{
    public class InputTargetsManager
    {
        private const string MAIN_NAME = "main_input";
        private const string DRILL_EXT = ".itx";
        private readonly string MainPath = Path.Combine(Utility.MyFolder, MAIN_NAME + DRILL_EXT);
        public const int MAX_FILENAME_BODY = 64;

        private List<InputTargets> Drills = new List<InputTargets>();


        public InputTargetsManager()
        {
            UpdateDrills();
        }

        public IEnumerable<InputTargets> GetDrills()
        {
            return Drills.AsReadOnly();
        }
        public void UpdateDrills()
        {
            if (Drills == null)
                Drills = new List<InputTargets>();
            if (Drills.Count > 0)
                Drills.Clear();
            // If the main file is missing, the entry is still added, but its Path and Title stay
            // null.
            Drills.Add(new InputTargets(MainPath));
            EnumerateDrills();
        }
        public bool AddDrill(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (!File.Exists(path))
                return false;
            var bodyName = System.IO.Path.GetFileNameWithoutExtension(path);
            // The copy always gets the .itx extension; on a clash, suffixed names from _00 to _99
            // are tried.
            var destPath = DrillManager.MakeUniquePath(Utility.AppDataFolder, bodyName, 2, DRILL_EXT);
            if (string.IsNullOrEmpty(destPath))
                return false;
            try
            {
                File.Copy(path, destPath);
            }
            catch (Exception e)
            {
                Log.Error("InputTargetsManager.AddDrill exception : " + e.ToString());
                return false;
            }
            Drills.Add(new InputTargets(destPath));
            return true;
        }
        public void RemoveDrill(InputTargets target)
        {
            if (target == null)
                return;
            Drills.Remove(target);
            // File.Exists returns false for a null path, so an entry that never got a path is only
            // removed from the list.
            if (File.Exists(target.Path))
            {
                try
                {
                    File.Delete(target.Path);
                }
                catch (Exception e)
                {
                    Log.Error("InputTargetsManager.RemoveDrill exception : " + e.ToString());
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
                    Drills.Add(new InputTargets(f));
                }
            }
            catch (Exception e)
            {
                Log.Error("InputTargetsManager.EnumerateDrills exception : " + e.ToString());
            }
        }
    }
}
