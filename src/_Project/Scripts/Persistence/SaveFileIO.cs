/*
 * Reads and writes the JSON save files under the persistent data path: one shared Global.dat plus
 * one Save<n>.dat per slot, chosen by SaveId. It also keeps timestamped copies of them in a
 * Backups folder. Save writes each location's object as indented JSON, optionally base64 encoded,
 * and Load returns an object for both locations whichever encoding the files use. Backup, run by
 * SaveManager before each write, copies each existing file at most once per six hours and then
 * prunes old copies per slot. DeleteSave removes a slot file together with its backups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using _Project.Scripts.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Persistence
{
    public static class SaveFileIO
    {
        private const string SaveDirectory = "/SaveData/";
        /// <summary>
        /// Backup copies a file only when its newest copy is at least this many hours old.
        /// </summary>
        private const int BackupIntervalHours = 6;
        /// <summary>
        /// DeleteOldBackups deletes only copies older than this many days, and even then keeps the
        /// newest KeepMinXBackupCopies of those.
        /// </summary>
        private const int KeepSavesForDays = 4;
        private const int KeepMinXBackupCopies = 10;

        private static string Extension => ".dat";

        private static string SaveFileName => "Save";
        /// <summary>
        /// Slot file name without extension, which is also the name prefix that identifies that
        /// slot's backups.
        /// </summary>
        private static string SaveFileNameWithId => $"{SaveFileName}{SaveId}";
        private static string SaveFileNameWithIdAndExtension => $"{SaveFileName}{SaveId}{Extension}";
        private static string GlobalFileName => "Global";
        private static string GlobalFileNameWithExtension => GlobalFileName + Extension;

        /// <summary>
        /// Selects which slot file Save, Load and Backup use for the local location, so it must be
        /// set before those calls to switch slots.
        /// </summary>
        public static int SaveId { get; set; } = 1;

        public static void Save(Dictionary<SaveLocation, JObject> gameData, bool base64Encode)
        {
            Log.Debug($"Saving game data with id {SaveId}!");

            var path = Application.persistentDataPath + SaveDirectory;

            if (!Directory.Exists(path))
            {
                Log.Debug($"Creating directory: {path}");
                Directory.CreateDirectory(path);
            }

            foreach (var (saveLocation, save) in gameData)
            {
                var json = JsonConvert.SerializeObject(save, Formatting.Indented);

                if (base64Encode)
                {
                    // Base64 of the UTF-8 bytes; Load detects this and reverses it.
                    json = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
                }
                
                // Global data goes to the shared file, and any other location goes to the current
                // slot's file, replacing its previous content.
                var saveFilePath = path + (saveLocation == SaveLocation.Global ? GlobalFileNameWithExtension : SaveFileNameWithIdAndExtension);

                File.WriteAllText(saveFilePath, json);
            }

            Log.Debug($"Saved game data to: {path}");
        }

        public static Dictionary<SaveLocation, JObject> Load()
        {
            Log.Debug($"Loading game data with id {SaveId}!");

            // Both locations start as empty objects, so callers can index either key even when no
            // file exists.
            var emptyData = new Dictionary<SaveLocation, JObject>()
            {
                { SaveLocation.Global, new JObject() },
                { SaveLocation.Local, new JObject() }
            };

            var path = Application.persistentDataPath + SaveDirectory;

            if (!Directory.Exists(path))
            {
                Log.Debug("Save directory does not exist!");

                return emptyData;
            }

            var saveLocations = Enum.GetValues(typeof(SaveLocation)).Cast<SaveLocation>();

            foreach (var saveLocation in saveLocations)
            {
                var saveFilePath = path + (saveLocation == SaveLocation.Global ? GlobalFileNameWithExtension : SaveFileNameWithIdAndExtension);

                if (!File.Exists(saveFilePath))
                {
                    Log.Debug($"{saveLocation} save file does not exist!");

                    continue;
                }

                var json = File.ReadAllText(saveFilePath);

                if (string.IsNullOrEmpty(json))
                {
                    Log.Debug($"{saveLocation} save file is empty!");

                    continue;
                }

                // Indented JSON contains characters outside the base64 alphabet, so decoding it
                // throws and the text is used unchanged.
                try
                {
                    json = Encoding.UTF8.GetString(Convert.FromBase64String(json));
                }
                catch (Exception)
                {
                    // ignored => no base64 encoding
                }

                var save = JsonConvert.DeserializeObject<JObject>(json);

                // A file whose JSON deserializes to null still yields an empty object for that
                // location.
                emptyData[saveLocation] = save ?? new JObject();
            }

            Log.Debug("Loaded game data!");

            return emptyData;
        }

        /**
         * Returns a list of all existing game saves.
         */
        public static List<FileInfo> GetStoredGameSaves()
        {
            var path = Application.persistentDataPath + SaveDirectory;

            if (!Directory.Exists(path))
            {
                Log.Debug("Save directory does not exist!");

                return new List<FileInfo>();
            }

            // Matches names containing Save followed by a slot digit from 1 to 4 and the
            // extension, such as Save3.dat; the glob alone would also return names like
            // Save12.dat.
            var saveRegex = new Regex($@"{SaveFileName}[1-4]\{Extension}");

            return Directory.GetFiles(path, $"{SaveFileName}*{Extension}")
                .Distinct()
                .Select(s => new FileInfo(s))
                .Where(info => saveRegex.IsMatch(info.Name))
                .ToList();
        }

        /*
         * Creates a backup of the save file.
         */
        public static void Backup()
        {
            var path = Application.persistentDataPath + SaveDirectory;

            if (!Directory.Exists(path))
            {
                Log.Debug("Save directory does not exist!");

                return;
            }
            
            var saveLocations = Enum.GetValues(typeof(SaveLocation)).Cast<SaveLocation>();

            foreach (var saveLocation in saveLocations)
            {
                var saveFilePath = path + (saveLocation == SaveLocation.Global ? GlobalFileNameWithExtension : SaveFileNameWithIdAndExtension);

                if (!File.Exists(saveFilePath))
                {
                    Log.Debug($"{saveLocation} save file does not exist!");

                    continue;
                }

                var json = File.ReadAllText(saveFilePath);

                if (string.IsNullOrEmpty(json))
                {
                    Log.Debug($"{saveLocation} save file is empty!");

                    continue;
                }

                var backupDir = path + "Backups/";

                if (!Directory.Exists(backupDir))
                {
                    Log.Debug($"Creating backup directory: {backupDir}");
                    Directory.CreateDirectory(backupDir);
                }

                // Newest existing backup for this location, found by name prefix and creation
                // time, so Global and the current slot are tracked separately.
                var lastBackupFile = new DirectoryInfo(backupDir).GetFiles()
                    .Where(info => info.Name.StartsWith(saveLocation == SaveLocation.Global ? GlobalFileName : SaveFileNameWithId)).OrderByDescending(fileInfo => fileInfo.CreationTime)
                    .FirstOrDefault();

                // With no earlier backup the elapsed time counts as unlimited, so the first call
                // for a location with a non-empty file creates a copy.
                var timeSinceLastSave = lastBackupFile == null
                    ? float.MaxValue
                    : (DateTime.UtcNow - lastBackupFile.CreationTimeUtc).TotalHours;
                
                // A copy made five hours ago blocks a new one, while one made six or more hours
                // ago lets another be made.
                if (timeSinceLastSave >= BackupIntervalHours)
                {
                    CreateBackupFile(backupDir, json, saveLocation);
                }
            }

            DeleteOldBackups();
        }

        private static void CreateBackupFile(string backupDir, string json, SaveLocation saveLocation)
        {
            // Names combine the prefix, an underscore and the UTC time formatted from year down to
            // second, so names of one location also sort by time.
            var backupFilePath = (saveLocation == SaveLocation.Global ? GlobalFileName : SaveFileNameWithId) + "_" + DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss") + Extension;

            File.WriteAllText($@"{backupDir}{backupFilePath}", json);
            Log.Debug($"Created backup: {backupFilePath}");
        }

        /// <summary>
        /// Deletes the slot file for saveNumber, then every backup whose name starts with that
        /// slot's prefix. If the directory or the slot file is missing it returns early and leaves
        /// the backups untouched.
        /// </summary>
        public static void DeleteSave(int saveNumber)
        {
            var path = Application.persistentDataPath + SaveDirectory;
            
            if (!Directory.Exists(path))
            {
                Log.Debug("Save directory does not exist!");

                return;
            }
            
            var savePath = $"{path}{SaveFileName}{saveNumber}{Extension}";

            if (!File.Exists(savePath))
            {
                Log.Debug("Save file does not exist!");

                return;
            }

            File.Delete(savePath);
            Log.Debug($"Deleted save file: {savePath}");

            var backupDir = path + "Backups/";

            if (!Directory.Exists(backupDir))
            {
                Log.Debug("Backup directory does not exist!");

                return;
            }

            var backupFiles = new DirectoryInfo(backupDir).GetFiles().Where(info => info.Name.StartsWith($"{SaveFileName}{saveNumber}")).ToList();

            foreach (var file in backupFiles)
            {
                File.Delete(file.FullName);
                Log.Debug($"Deleted backup: {file.Name}");
            }
        }

        /// <summary>
        /// Prunes each slot's copies and the Global copies separately. Files are ordered newest
        /// first, only those older than KeepSavesForDays are kept in the list, and the first
        /// KeepMinXBackupCopies of those are skipped. With 15 copies older than four days the 5
        /// oldest are deleted, and copies younger than four days are never deleted here.
        /// </summary>
        private static void DeleteOldBackups()
        {
            var backupDir = Application.persistentDataPath + "/SaveData/Backups/";

            if (!Directory.Exists(backupDir))
            {
                Log.Debug("Backup directory does not exist!");

                return;
            }
            
            // Lists slots 1 to 4 regardless of SaveId, so each Backup call prunes the backups of
            // every slot.
            var fileStartList = new List<string>()
            {
                $"{SaveFileName}1",
                $"{SaveFileName}2",
                $"{SaveFileName}3",
                $"{SaveFileName}4",
                GlobalFileName
            };
            
            foreach (var fileStart in fileStartList)
            {
                var backupFiles = new DirectoryInfo(backupDir).GetFiles()
                    .Where(info => info.Name.StartsWith(fileStart))
                    .OrderByDescending(fileInfo => fileInfo.CreationTime)
                    .Where(fileInfo => (DateTime.UtcNow - fileInfo.CreationTimeUtc).TotalDays > KeepSavesForDays)
                    .Skip(KeepMinXBackupCopies)
                    .ToList();

                foreach (var file in backupFiles)
                {
                    File.Delete(file.FullName);
                    Log.Debug($"Deleted backup: {file.Name}");
                }
            }
        }
    }
}
