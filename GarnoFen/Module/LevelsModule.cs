/*
 * Static facade over LevelDbAdapter and LevelDetailDbAdapter for levels and their level details.
 * Each call builds a new adapter on Constants.MySqlConnection and awaits it with
 * ConfigureAwait(false), except the LevelsDetailModule call in GetAllLevelsAndDetails. Read
 * methods that return a Level fill its LevelDetails with a second query by level id, so one level
 * costs two round trips, and the list methods cost one detail query per level. GetUserLevels
 * chains GetAllLevels, GetAllLevelDetailsByLevelId and GetUserLevelDetails to narrow both the
 * levels and their details to one user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoFen.Utility;
using IxnoNo;
using System.Threading.Tasks;
using GarnoFen.Data.DbAdapter;

namespace GarnoFen.Module
{    public static class LevelsModule
    {
        #region Model Manipulation Methods

        /// <summary>
        /// Inserts a new Level in the database as well as the set LevelDetails
        /// </summary>
        /// <param name="toInsert"></param>
        /// <returns>The id of the inserted Level Entry, 0 if save wasn't successful</returns>
        public static async Task<long> InsertLevel(Level toInsert)
        {
            // No check happens here; whatever long the adapter yields, including 0, is passed on
            // unchanged.
            var insertedId = await new LevelDbAdapter(Constants.MySqlConnection).InsertLevel(toInsert).ConfigureAwait(false);
            return insertedId;
        }

        /// <summary>
        /// Update and delete hand the Level straight to LevelDbAdapter and return its long result
        /// without interpreting it.
        /// </summary>
        public static async Task<long> UpdateLevel(Level toUpdate)
        {
            var affectedRows = await new LevelDbAdapter(Constants.MySqlConnection).UpdateLevel(toUpdate).ConfigureAwait(false);
            return affectedRows;
        }

        public static async Task<long> DeleteLevel(Level toDelete)
        {
            var affectedRows = await new LevelDbAdapter(Constants.MySqlConnection).DeleteLevel(toDelete).ConfigureAwait(false);
            return affectedRows;
        }

        #endregion

        /// <summary>
        /// Gets all levels a user is associated with
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static async Task<List<Level>> GetUserLevels(int userId)
        {
            // A null list from the adapter is passed on as null, while an empty one yields an
            // empty result list.
            var allLevels = await GetAllLevels().ConfigureAwait(false);
            if (allLevels == null)
                return null;

            var userLevelList = new List<Level>();

            foreach (var level in allLevels)
            {
                if (level == null)
                    continue;

                // One detail query per level, so the cost grows with the number of rows in the
                // levels table.
                var allDetails = await GetAllLevelDetailsByLevelId(level.Id).ConfigureAwait(false);
                // GetUserLevelDetails never returns null, drops null entries and keeps only
                // details for which IsUserLevelDetail(userId) holds; a level left with none is
                // skipped before its user list is checked.
                allDetails = GetUserLevelDetails(allDetails, userId);
                if (allDetails == null || allDetails.Count == 0)
                    continue;
                // Array.IndexOf gives -1 when userId is not in level.Users.
                var hasLevel = Array.IndexOf(level.Users, userId);
                // LevelDetails is assigned before the membership test, so a level rejected below
                // still carries the filtered details on the object.
                level.LevelDetails = allDetails;
                // The level is kept only when the index differs from Constants.NoFindIndex.
                if (hasLevel != Constants.NoFindIndex)
                    userLevelList.Add(level);
            }

            return userLevelList;
        }

        public static async Task<List<Level>> GetAllLevels()
        {
            var allLevels = await new LevelDbAdapter(Constants.MySqlConnection).GetAllLevels().ConfigureAwait(false);
            
            return allLevels;
        }

        public static async Task<List<Level>> GetAllLevelsAndDetails()
        {
            var allLevels = await new LevelDbAdapter(Constants.MySqlConnection).GetAllLevels().ConfigureAwait(false);

            // Details come from LevelsDetailModule rather than the detail adapter, and this await
            // is not configured with ConfigureAwait(false).
            foreach (var level in allLevels)
            {
                var details = await LevelsDetailModule.GetLevelDetailsByLevelId(level.Id);
                level.LevelDetails = details;
            }
            //wichtig! aussortieren von nicht verwendeten levels, um aufwand zu minimieren sonst wird die gesamte db geparsed
            allLevels.RemoveAll(x => x.LevelDetails.Count == 0);
            return allLevels;
        }

        /// <summary>
        /// Returns an array exactly as long as the list, index for index; a null list gives an
        /// empty array and a null entry leaves null in its slot, so [A, null, B] maps to ["A",
        /// null, "B"].
        /// </summary>
        public static string[] GetLevelNamesArrayFromLevels(List<Level> levelList)
        {
            var levelCount = 0;
            if (levelList != null)
                levelCount = levelList.Count;
            var levelArray = new string[levelCount];
            for (var i = 0; i < levelCount; i++)
            {
                var level = levelList?[i];
                if (level == null)
                    continue;

                levelArray[i] = level.Name;
            }
            return levelArray;
        }

        /// <summary>
        /// Same positional mapping as GetLevelNamesArrayFromLevels, applied to LevelDetail names.
        /// </summary>
        public static string[] GetLevelDetailNamesArrayFromLevelDetails(List<LevelDetail> levelDetailsList)
        {
            var levelDetailCount = 0;
            if (levelDetailsList != null)
                levelDetailCount = levelDetailsList.Count;
            var levelDetailArray = new string[levelDetailCount];
            for (var i = 0; i < levelDetailCount; i++)
            {
                var levelDetail = levelDetailsList?[i];
                if (levelDetail == null)
                    continue;

                levelDetailArray[i] = levelDetail.Name;
            }
            return levelDetailArray;
        }

        /// <summary>
        /// Returns null when no level matches; otherwise the level comes back with LevelDetails
        /// loaded for the requested id.
        /// </summary>
        public static async Task<Level> GetLevelById(int levelId)
        {
            var level = await new LevelDbAdapter(Constants.MySqlConnection).GetLevelById(levelId).ConfigureAwait(false);
            if (level != null)
            {
                //get and set level details
                level.LevelDetails = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(levelId).ConfigureAwait(false);
            }

            return level;
        }

        public static async Task<Level>  GetLevelByName(string levelName)
        {
            var level = await new LevelDbAdapter(Constants.MySqlConnection).GetLevelByName(levelName).ConfigureAwait(false);
            if (level == null)
                return null;
            // Details are fetched with the id of the found level, since only the name was known up
            // front.
            level.LevelDetails = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(level.Id).ConfigureAwait(false);
            return level;
        }

        public static async Task<Level> GetLevelById(string levelId)
        {
            // The text is turned into an int by ParserUtility.GetIntFromString, so the result for
            // malformed input depends on what that parser yields.
            return await GetLevelById(ParserUtility.GetIntFromString(levelId));
        }

        public static async Task<List<LevelDetail>> GetAllLevelDetails()
        {
            var allLevelDetails = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetAllLevelDetails().ConfigureAwait(false);

            return allLevelDetails;
        }

        public static async Task<List<LevelDetail>> GetAllLevelDetailsByLevelId(int levelId)
        {
            var levelDetailsList = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(levelId).ConfigureAwait(false);

            return levelDetailsList;
        }

        public static async Task<LevelDetail> GetLevelDetailById(int levelDetailId)
        {
            var levelDetail = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailById(levelDetailId).ConfigureAwait(false);
            return levelDetail;
        }

        public static async Task<LevelDetail> GetLevelDetailByName(string levelDetailName)
        {
            var levelDetails = await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailByName(levelDetailName).ConfigureAwait(false);
            return levelDetails;
        }

        public static async Task<LevelDetail> GetLevelDetailById(string levelDetailId)
        {
            return await GetLevelDetailById(ParserUtility.GetIntFromString(levelDetailId));
        }

        /// <summary>
        /// Always returns a new list, empty for a null input, so callers can read Count without a
        /// null check; the input list itself is not changed.
        /// </summary>
        public static List<LevelDetail> GetUserLevelDetails(List<LevelDetail> levelDetailsList, int userId)
        {
            var userDetailsList = new List<LevelDetail>();
            if(levelDetailsList == null)
                return userDetailsList;
            userDetailsList.AddRange(levelDetailsList.Where(item => item != null).Where(item => item.IsUserLevelDetail(userId)));
            return userDetailsList;
        }

        #region Sessions

        public static async Task<int> GetLevelDetailsCount()
        {
            // Row count of the level detail table as reported by the adapter.
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetRowCount().ConfigureAwait(false);
        }

        public static async Task<bool> CheckLevelDetailsTableStructure()
        {
            // The schema check of the level detail table is done by the adapter; this only returns
            // its verdict.
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).CheckTableStructurFromLevelDetails().ConfigureAwait(false);
        }

        #endregion

        #region
        /// <summary>
        /// Same pair of row count and structure check as above, for the levels table.
        /// </summary>
        public static async Task<int> GetLevelsCount()
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).GetRowCount().ConfigureAwait(false);
        }

        public static async Task<bool> CheckLevelsTableStructure()
        {
            return await new LevelDbAdapter(Constants.MySqlConnection).CheckTableStructurFromLevels().ConfigureAwait(false);
        }

        #endregion
    }
}
