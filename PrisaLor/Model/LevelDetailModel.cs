/*
 * Loads every level detail from LevelsDetailModule at construction and copies each into a
 * WrappedLevelDetail with flat lowercase fields. WrappedLevelDetail.UnwrapLevelDetail maps such a
 * wrapper back to a LevelDetail. The Selected fields are public slots that the constructor leaves
 * at their defaults, with SelectedLevel left null.
 */
using LorsaLio.Module;
using IxnoNo;
using IxnoNo.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaLor.Model
{
    public class LevelDetailModel
    {
        public WrappedLevelDetail[] AvailableLevelDetails;
        public WrappedLevel SelectedLevel;

        public int SelectedLevelId = 0;
        public int SelectedLevelDetailId = 0;
        public string SelectedLevelDetailName;
        public string SelectedlevelDetailText;
        public string SelectedlevelDetailColor;
        public int SelectedlevelDetailSortIndex;
        public int[] SelectedlevelDetailPersonal;

        public LevelDetailModel()
        {
            var tmpList = new List<WrappedLevelDetail>();

            // Reading Result blocks the constructing thread until all level details are fetched,
            // and a failed fetch surfaces as an exception thrown from the constructor.
            foreach (var item in LevelsDetailModule.GetAllLevelDetails().Result)
            {
                var tmp = new WrappedLevelDetail()
                {
                    levelId = item.LevelId,
                    levelDetailId = item.Id,
                    levelDetailName = item.Name,
                    levelDetailText = item.Description,
                    levelDetailColor = item.ColorString,
                    levelDetailSortIndex = item.SortId,
                };
                try
                {
                    // Each user entry is converted to int. An empty Users list yields the
                    // single-element array {0}. A null list, or any entry Convert.ToInt32 rejects,
                    // also falls back to {0}. For example, users "3" and "x" become {0}, not {3}.
                    tmp.levelDetailPersonal = item.Users.Any() ? Array.ConvertAll(item.Users, Convert.ToInt32) : new[] { 0 };
                }
                catch (Exception)
                {
                    tmp.levelDetailPersonal = new[] { 0 };
                }

                tmpList.Add(tmp);
            }

            AvailableLevelDetails = tmpList.ToArray();
        }
    }

    public class WrappedLevelDetail
    {
        public int levelId;
        public int levelDetailId;
        public string levelDetailName;
        public string levelDetailText;
        public string levelDetailColor;
        public int levelDetailSortIndex;
        public int[] levelDetailPersonal;

        /// <summary>
        /// Reverses the constructor's mapping field for field, including sort index, level id and
        /// color string.
        /// </summary>
        public static LevelDetail UnwrapLevelDetail(WrappedLevelDetail toUnwrap)
        {
            var tmp = new LevelDetail()
            {
                SortId = toUnwrap.levelDetailSortIndex,
                Id = toUnwrap.levelDetailId,
                LevelId = toUnwrap.levelId,
                Name = toUnwrap.levelDetailName,
                Description = toUnwrap.levelDetailText,
            };
            try
            {
                tmp.Users = toUnwrap.levelDetailPersonal;
            }
            catch (Exception)
            {
                tmp.Users = new[] { 0 };
            }
            tmp.ColorString = toUnwrap.levelDetailColor;

            return tmp;
        }
    }
}
