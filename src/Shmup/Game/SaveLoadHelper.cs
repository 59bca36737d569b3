/*
 * Keeps the player's progress in two XML files inside one storage container. The first is a
 * per-mode file, named after the current mode plus ".sav", holding worlds, levels, scores and
 * medals. The second is "generic.sav", holding coins, souls, masks, settings and totals shared
 * across modes. Init must run first, because every load and save opens the container through the
 * device it selects. The load methods write a default file when theirs is missing and then
 * deserialize it into a static field. The accessors below change only those in-memory fields until
 * SaveGameData or SaveGenericData writes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace Shmup.Game
{
    internal static class SaveLoadHelper
    {
        /// <summary>
        /// Saving Loading information related methods
        /// </summary>

        #region Attributes
        // Save file data for core info
        private static StorageDevice m_device;

        /// <summary>
        /// Progress for the mode named by m_current_mode, replaced wholesale by each LoadGame.
        /// </summary>
        private static SaveGameData m_data;
        /// <summary>
        /// Mode-independent data, read from and written to generic.sav.
        /// </summary>
        private static GenericSaveData m_generic_data;
        /// <summary>
        /// This alone decides which ".sav" file SaveGameData writes, so changing it after a load
        /// makes the next save write the loaded data under the new mode's name.
        /// </summary>
        private static string m_current_mode;
        #endregion

        #region Methods
        /// <summary>
        /// Prepare the StorageDevice
        /// </summary>
        public static void Init()
        {
            // Beginning the selector and then waiting on its handle blocks the caller until a
            // device is chosen, so Init returns only once m_device holds EndShowSelector's result.
            IAsyncResult result = StorageDevice.BeginShowSelector(null, null);
            result.AsyncWaitHandle.WaitOne();
            m_device = StorageDevice.EndShowSelector(result);
        }

        // Save file data for game
        // General Save/Load Methods
        /// <summary>
        /// Loads the save file of the given mode from a XML file
        /// </summary>
        public static void LoadGame(string Mode)
        {
            // The mode is stored first because the SaveGameData call below, made when the file is
            // missing, builds its file name from m_current_mode rather than from this argument.
            m_current_mode = Mode;

            // All four load and save methods open the container synchronously in the same way:
            // begin, block on the wait handle, then end.
            IAsyncResult result = m_device.BeginOpenContainer("SoulGrinder", null, null);

            // Wait for the Result
            result.AsyncWaitHandle.WaitOne();
            using (StorageContainer container = m_device.EndOpenContainer(result))
            {
                result.AsyncWaitHandle.Close();

                string file_title = m_current_mode + ".sav";
                // Mode file
                // Create save if it doesn't exist!
                if (!container.FileExists(file_title))
                {
                    // A missing mode file gets default progress built and written first, so the
                    // OpenFile with FileMode.Open below finds a file; SaveGameData also rewrites
                    // generic.sav from the current m_generic_data.
                    CreateNewSave();
                    SaveGameData();
                }

                // Load save!
                using (Stream stream = container.OpenFile(file_title, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                    m_data = (SaveGameData)serializer.Deserialize(stream);
                    stream.Close();
                }

                // Dispose
                container.Dispose();
            }
        }

        public static void LoadGenericData()
        {
            IAsyncResult result = m_device.BeginOpenContainer("SoulGrinder", null, null);

            // Wait for the Result
            result.AsyncWaitHandle.WaitOne();
            using (StorageContainer container = m_device.EndOpenContainer(result))
            {
                result.AsyncWaitHandle.Close();

                // Generic file
                // Create save if none exists!
                string file_title = "generic.sav";

                if (!container.FileExists(file_title))
                {
                    CreateNewGenericSave();
                    SaveGenericData();
                }

                // Load save!
                using (Stream stream = container.OpenFile(file_title, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GenericSaveData));
                    m_generic_data = (GenericSaveData)serializer.Deserialize(stream);
                    stream.Close();
                }

                // Dispose
                container.Dispose();
            }
        }

        /// <summary>
        /// Builds default progress and calls UnlockNextWorld(-1), which adds a world only when -1
        /// equals worlds.Count - 1, that is, when the new data has no worlds; then world 0 is added
        /// holding level 0.
        /// </summary>
        private static void CreateNewSave()
        {
            // Create new SaveGameData!
            m_data = new SaveGameData(0);
            UnlockNextWorld(-1); // Unlock first world
        }

        private static void CreateNewGenericSave()
        {
            // Create new GenericSaveData!
            m_generic_data = new GenericSaveData(0);
        }

        /// <summary>
        /// One call writes both files: the mode file from m_data, then generic.sav via
        /// SaveGenericData, so with m_current_mode "A" it writes "A.sav" and "generic.sav".
        /// </summary>
        public static void SaveGameData()
        {
            IAsyncResult result = m_device.BeginOpenContainer("SoulGrinder", null, null);

            // Wait for the Result
            result.AsyncWaitHandle.WaitOne();
            using (StorageContainer container = m_device.EndOpenContainer(result))
            {
                result.AsyncWaitHandle.Close();

                string file_title = m_current_mode + ".sav";
                // Mode file
                if (container.FileExists(file_title))
                {
                    // The old file is deleted first, so CreateFile starts from a new file holding
                    // only this serialization.
                    container.DeleteFile(file_title);
                }

                using (Stream stream = container.CreateFile(file_title))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                    serializer.Serialize(stream, m_data);
                    stream.Close();
                }

                // Dispose
                container.Dispose();
            }

            // Save generic data
            SaveGenericData();
        }

        /// <summary>
        /// Uses the same delete-then-create steps but never reads m_current_mode, so generic data
        /// can be written on its own.
        /// </summary>
        public static void SaveGenericData()
        {
            IAsyncResult result = m_device.BeginOpenContainer("SoulGrinder", null, null);

            // Wait for the Result
            result.AsyncWaitHandle.WaitOne();
            using (StorageContainer container = m_device.EndOpenContainer(result))
            {
                result.AsyncWaitHandle.Close();

                // Generic file
                string file_title = "generic.sav";

                if (container.FileExists(file_title))
                {
                    container.DeleteFile(file_title);
                }

                using (Stream stream = container.CreateFile(file_title))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GenericSaveData));
                    serializer.Serialize(stream, m_generic_data);
                    stream.Close();
                }

                // Dispose
                container.Dispose();
            }
        }

        /// <summary>
        /// Setting this loads nothing; it only changes which file the next SaveGameData writes.
        /// </summary>
        public static string CurrentMode
        {
            get { return m_current_mode; }
            set { m_current_mode = value; }
        }

        public static int CurrentWorld
        {
            set { m_data.m_current_world = value; }
            get { return m_data.m_current_world; }
        }

        /// <summary>
        /// UnlockNextWorld appends worlds in index order, so a world is unlocked when its index is
        /// below the count. With two worlds stored, 0 and 1 are unlocked and 2 is not.
        /// </summary>
        public static bool IsWorldUnlocked(int World)
        {
            return World < m_data.worlds.Count;
        }

        public static bool IsLevelUnlocked(int World, int Level)
        {
            // The && skips indexing worlds[World] for a world at or past the count, so that case
            // returns false instead of throwing; for a world with three levels, level 2 is true
            // and level 3 false.
            return IsWorldUnlocked(World) && Level < m_data.worlds[World].levels.Count;
        }

        public static bool IsMaskBought(int MaskIndex)
        {
            return m_generic_data.masks[MaskIndex].bought;
        }

        public static bool DoesLevelHaveMedal(int World, int Level)
        {
            // Guarded by IsLevelUnlocked, so a level not yet stored reports false rather than
            // throwing.
            return IsLevelUnlocked(World, Level) && m_data.worlds[World].levels[Level].medal;
        }

        /// <summary>
        /// A new world is added only when the argument is the last stored world, so with three
        /// worlds passing 2 adds world 3 and its first level, while passing 0 or 1 does nothing.
        /// The parameter shadows the CurrentWorld property, so the argument is compared, not the
        /// stored value.
        /// </summary>
        public static void UnlockNextWorld(short CurrentWorld)
        {
            // Create world
            if (CurrentWorld == m_data.worlds.Count - 1)
            {
                // Taking the count before the Add keeps each world_index equal to its list
                // position.
                short new_world_index = (short)m_data.worlds.Count;
                SaveGameData.World new_world = new SaveGameData.World();
                new_world.levels = new List<SaveGameData.Level>();
                new_world.world_index = new_world_index;

                // Insert the new world
                m_data.worlds.Add(new_world);

                // Add 1st level
                UnlockNextLevel(new_world_index, -1);
            }
        }

        /// <summary>
        /// Same rule per world: with levels 0 to 4 stored, passing 4 appends level 5 while
        /// replaying level 2 adds nothing, and -1 adds level 0 only to an empty world.
        /// </summary>
        public static void UnlockNextLevel(short CurrentWorld, short CurrentLevel)
        {
            // Create level
            if (CurrentLevel == m_data.worlds[CurrentWorld].levels.Count - 1)
            {
                SaveGameData.Level new_level = new SaveGameData.Level();
                new_level.world_index = CurrentWorld;
                new_level.level_index = (short)m_data.worlds[CurrentWorld].levels.Count;
                new_level.score = 0;
                new_level.medal = false;

                // Insert the new level
                m_data.worlds[CurrentWorld].levels.Add(new_level);
            }
        }

        /// <summary>
        /// This and the score accessors below index worlds and levels with no unlock check and
        /// change m_data only in memory.
        /// </summary>
        public static void UnlockLevelMedal(short World, short Level)
        {
            m_data.worlds[World].levels[Level].medal = true;
        }

        public static int GetLevelScore(short World, int Level)
        {
            return m_data.worlds[World].levels[Level].score;
        }

        /// <summary>
        /// Replaces the stored score as given, with no comparison against the old one.
        /// </summary>
        public static void SetLevelScore(short World, int Level, int Score)
        {
            m_data.worlds[World].levels[Level].score = Score;
        }

        public static void BuyMask(int MaskIndex)
        {
            m_generic_data.masks[MaskIndex].bought = true;
        }

        public static int ActiveMaskID
        {
            get { return m_generic_data.m_active_mask_id; }
            set { m_generic_data.m_active_mask_id = value; }
        }

        public static int ActivePowerup
        {
            get { return m_generic_data.m_active_powerup; }
            set { m_generic_data.m_active_powerup = value; }
        }

        /// <summary>
        /// Coins, souls, total coins, total souls and total retries are clamped only from above:
        /// setting 1000250 stores 999999, while negative values pass unchanged. The streak, score,
        /// medal, mask and sensitivity values have no clamp.
        /// </summary>
        public static int CurrentCoins
        {
            get { return m_generic_data.m_current_coins; }
            set
            {
                if (value > 999999)
                    value = 999999;
                m_generic_data.m_current_coins = value;
            }
        }

        public static int CurrentSouls
        {
            get { return m_generic_data.m_current_souls; }
            set
            {
                if (value > 999999)
                    value = 999999;
                m_generic_data.m_current_souls = value;
            }
        }

        public static int CurrentStreak
        {
            get { return m_generic_data.m_current_streak; }
            set { m_generic_data.m_current_streak = value; }
        }

        public static int TotalCoins
        {
            get { return m_generic_data.m_total_coins; }
            set
            {
                if (value > 999999)
                    value = 999999;
                m_generic_data.m_total_coins = value;
            }
        }

        public static int TotalSouls
        {
            get { return m_generic_data.m_total_souls; }
            set
            {
                if (value > 999999)
                    value = 999999;
                m_generic_data.m_total_souls = value;
            }
        }

        public static int TotalRetries
        {
            get { return m_generic_data.m_total_retries; }
            set
            {
                if (value > 999999)
                    value = 999999;
                m_generic_data.m_total_retries = value;
            }
        }

        public static bool MusicOn
        {
            get { return m_generic_data.m_music_on; }
            set { m_generic_data.m_music_on = value; }
        }

        public static bool SoundEffectsOn
        {
            get { return m_generic_data.m_sfxs_on; }
            set { m_generic_data.m_sfxs_on = value; }
        }

        public static long TotalScore
        {
            get { return m_generic_data.m_total_score; }
            set { m_generic_data.m_total_score = value; }
        }

        public static int TotalMedals
        {
            get { return m_generic_data.m_total_medals; }
            set { m_generic_data.m_total_medals = value; }
        }

        public static int TotalMasks
        {
            get { return m_generic_data.m_total_masks; }
            set { m_generic_data.m_total_masks = value; }
        }

        public static int Sensitivity
        {
            get { return m_generic_data.m_sensitivity; }
            set { m_generic_data.m_sensitivity = value; }
        }

        public static GenericSaveData.Stats Stats
        {
            get { return m_generic_data.stats; }
        }

        /// <summary>
        /// Stored in m_data, the per-mode file, unlike CurrentMode, which is the string naming that
        /// file.
        /// </summary>
        public static int GameMode
        {
            get { return m_data.m_mode; }
            set { m_data.m_mode = value; }
        }
        #endregion
    }
}
