/*
 * Static helpers give the rest of the program access to levels and their level details stored in
 * MySQL. Each call creates a fresh LevelDbAdapter or LevelDetailDbAdapter on
 * Constants.MySqlConnection and awaits it, so no connection or cached list is kept between calls.
 * Lookups of one level by id or name attach that level's details to the returned object, while
 * GetUserLevels and GetUserLevelDetails narrow the data to one user. The name-array helpers turn
 * lists that are already loaded into string arrays, and the count and table-structure checks pass
 * adapter results straight through.
 */
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public static class LevelsModule
    {
        public static async Task<long> InsertLevel(Level toInsert)
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).InsertLevel(toInsert).ConfigureAwait(true);
        }

        public static async Task<long> UpdateLevel(Level toUpdate)
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).UpdateLevel(toUpdate).ConfigureAwait(true);
        }

        public static async Task<long> DeleteLevel(Level toDelete)
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).DeleteLevel(toDelete).ConfigureAwait(true);
        }

        /// <summary>
        /// Returns the levels that contain userId in Users and also have at least one detail for
        /// that user, each with LevelDetails replaced by only those user details. It returns null
        /// when the level list itself is null. Details are queried once per level, one database
        /// round trip each, in list order.
        /// </summary>
        public static async Task<List<Level>> GetUserLevels(int userId)
        {
            List<Level> allLevels = await GetAllLevels().ConfigureAwait(true);
            if (allLevels == null)
            {
                return null;
            }
            List<Level> userLevelList = new List<Level>();
            foreach(Level level in allLevels)
            {
                if(level == null)
                {
                    continue;
                }
                List<LevelDetail> levelDetails = await GetAllLevelDetailsByLevelId(level.Id).ConfigureAwait(true);
                // GetUserLevelDetails never returns null, so in practice an empty list is what
                // skips the level here.
                levelDetails = GetUserLevelDetails(levelDetails, userId);
                if(levelDetails == null ||levelDetails.Count == 0)
                {
                    continue;
                }
                int idx = Array.IndexOf(level.Users, userId);
                // LevelDetails is overwritten before the membership check, so a level that is then
                // left out still carries the filtered details.
                level.LevelDetails = levelDetails;
                // A level is kept only when IndexOf finds the user: with Users = {3, 8}, userId 8
                // gives index 1 and the level is added, while userId 5 drops it.
                if (idx != Constants.NoFindIndex)
                {
                    userLevelList.Add(level);
                }
            }

            return userLevelList;
        }

        public static async Task<List<Level>> GetAllLevels()
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).GetAllLevels().ConfigureAwait(true);
        }

        /// <summary>
        /// Loads every level, fills each one's details through LevelsDetailModule, then removes
        /// levels whose detail list is empty, so the result only holds levels that have details.
        /// </summary>
        public static async Task<List<Level>> GetAllLevelsAndDetails()
        {
            List<Level> levelList = await new LevelDbAdapter(Constants.MySqlConnection).GetAllLevels().ConfigureAwait(true);
            foreach (Level level in levelList)
            {
                level.LevelDetails = await LevelsDetailModule
                    .GetLevelDetailsByLevelId(level.Id)
                    .ConfigureAwait(true);
            }

            levelList.RemoveAll(x => x.LevelDetails.Count == 0);

            return levelList;
        }

        /// <summary>
        /// Builds a name array the same length as the list so indexes line up with the input; a
        /// null list gives an empty array and a null entry leaves a null slot, e.g. [A, null, B]
        /// gives {"A", null, "B"}.
        /// </summary>
        public static string[] GetLevelNamesArrayFromLevels(List<Level> levelList)
        {
            int size = 0;
            if (levelList != null)
            {
                size = levelList.Count;
            }

            string[] levelNames = new string[size];
            for (int i = 0; i < size; i++)
            {
                Level x = levelList?[i];
                if(x == null)
                {
                    continue;
                }

                levelNames[i] = x.Name;
            }

            return levelNames;
        }

        /// <summary>
        /// Same rules as GetLevelNamesArrayFromLevels, applied to level details.
        /// </summary>
        public static string[] GetLevelDetailNamesArrayFromLevelDetails(List<LevelDetail> levelDetailsList)
        {
            int size = 0;
            if (levelDetailsList != null)
            {
                size = levelDetailsList.Count;
            }

            string[] levelDetailNames = new string[size];
            for (int i = 0; i < size; i++)
            {
                LevelDetail x = levelDetailsList?[i];
                if(x == null)
                {
                    continue;
                }
                levelDetailNames[i] = x.Name;
            }

            return levelDetailNames;
        }

        /// <summary>
        /// Details are only loaded when the level exists, so an unknown id returns null without a
        /// second query.
        /// </summary>
        public static async Task<Level> GetLevelById(int levelId)
        {
            Level level = await new LevelDbAdapter(Constants.MySqlConnection).GetLevelById(levelId).ConfigureAwait(true);
            if (level != null)
            {
                level.LevelDetails = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(levelId).ConfigureAwait(true);
            }

            return level;
        }
        /// <summary>
        /// Details are fetched by the found level's Id, not by the name.
        /// </summary>
        public static async Task<Level> GetLevelByName(string levelName)
        {
            Level level = await new LevelDbAdapter(Constants.MySqlConnection).GetLevelByName(levelName).ConfigureAwait(true);
            if (level == null)
            {
                return null;
            }
            level.LevelDetails = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(level.Id).ConfigureAwait(true);
            return level;
        }

        /// <summary>
        /// Converts the text with ParserUtility.GetIntFromString and delegates to the int overload,
        /// so the level still comes back with its details attached.
        /// </summary>
        public static async Task<Level> GetLevelById(string levelId)
        {
            return await GetLevelById(ParserUtility.GetIntFromString(levelId)).ConfigureAwait(true);
        }

        public static async Task<List<LevelDetail>> GetAllLevelDetails()
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetAllLevelDetails().ConfigureAwait(true);
        }

        public static async Task<List<LevelDetail>> GetAllLevelDetailsByLevelId(int levelId)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(levelId).ConfigureAwait(true);
        }

        public static async Task<LevelDetail> GetLevelDetailById(int levelDetailId)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailById(levelDetailId).ConfigureAwait(true);
        }

        public static async Task<LevelDetail> GetLevelDetailByName(string levelDetailName)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailByName(levelDetailName).ConfigureAwait(true);
        }

        /// <summary>
        /// Converts the text with ParserUtility.GetIntFromString and delegates to the int overload.
        /// </summary>
        public static async Task<LevelDetail> GetLevelDetailById(string levelDetailId)
        {
            return await GetLevelDetailById(ParserUtility.GetIntFromString(levelDetailId)).ConfigureAwait(true);
        }

        /// <summary>
        /// Keeps the entries for which IsUserLevelDetail(userId) is true and skips null entries.
        /// The result is always a new list, and it is empty rather than null when the input is null
        /// or nothing matches.
        /// </summary>
        public static List<LevelDetail> GetUserLevelDetails(List<LevelDetail> levelDetailsList, int userId)
        {
            List<LevelDetail> userLevelList = new List<LevelDetail>();
            if (levelDetailsList == null)
            {
                return userLevelList;
            }
            userLevelList.AddRange(levelDetailsList
                .Where(item => item != null)
                .Where(item => item.IsUserLevelDetail(userId)));
            return userLevelList;
        }

        /// <summary>
        /// This count and the structure checks below each open their own adapter and return its
        /// result unchanged.
        /// </summary>
        public static async Task<int> GetLevelDetailsCount()
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetRowCount().ConfigureAwait(true);
        }

        public static async Task<bool> CheckLevelDetailsTableStructure()
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).CheckTableStructurFromLevelDetails().ConfigureAwait(true);
        }

        public static async Task<int> GetLevelsCount()
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).GetRowCount().ConfigureAwait(true);
        }

        public static async Task<bool> CheckLevelsTableStructure()
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).CheckTableStructurFromLevels().ConfigureAwait(true);
        }
    }
}
