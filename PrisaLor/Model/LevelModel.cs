/*
 * Loads every level from LevelsModule at construction and wraps each one as a WrappedLevel.
 * WrappedLevel.UnwrapLevel maps a wrapper back to an IxnoNo.Level. SelectedArea starts as a fresh
 * Area, and the other Selected fields keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxnoNo;
using LorsaLio.Module;

namespace PrisaLor.Model
{
    public class LevelModel
    {

        public WrappedLevel[] AvailableLevels;
        /// <summary>
        /// Assigned a new Area in the constructor, so it is non-null right after construction.
        /// </summary>
        public Area SelectedArea;

        public int SelectedLevelId = 0;
        public string SelectedLevelName;
        public string SelectedlevelText;
        public string SelectedlevelColor;
        public string SelectedlevelImageName;
        public int SelectedlevelSortIndex;
        public int SelectedlevelMode;
        public int SelectedlevelTaxMode;
        public int[] SelectedlevelPersonal;
        public int SelectedlevelImageMode;
        public int SelectedlevelPriceDeviation;
        public bool SelectedlevelTakeoutOrder;

        public LevelModel()
        {
            var tmpList = new List<WrappedLevel>();


            SelectedArea = new Area();

            // Result blocks until all levels are fetched, and a failed fetch is thrown out of the
            // constructor.
            foreach (var item in LevelsModule.GetAllLevels().Result)
            {
                // Users is converted with no fallback here. A null Users array, or an entry
                // Convert.ToInt32 rejects, makes the whole constructor throw and leaves no levels
                // loaded.
                tmpList.Add(
                    new WrappedLevel()
                    {
                        levelColor = item.Color,
                        levelId = item.Id,
                        levelImageMode = item.ImageMode,
                        levelImageName = item.ImageName,
                        levelMode = item.ModeId,
                        levelName = item.Name,
                        levelPersonal = Array.ConvertAll(item.Users, Convert.ToInt32),
                        levelPriceDeviation = item.PriceDeviation,
                        levelSortIndex = item.SortId,
                        levelTaxMode = item.TaxMode,
                        levelText = item.Description
                    });
            }


            AvailableLevels = tmpList.ToArray();

        }
    }


    public class WrappedLevel
    {
        public int levelId;
        public string levelName;
        public string levelText;
        public string levelColor;
        public string levelImageName;
        public int levelSortIndex;
        public int levelMode;
        public int levelTaxMode;
        public int[] levelPersonal;
        public int levelImageMode;
        public int levelPriceDeviation;
        public bool takeoutOrder;

        /// <summary>
        /// Builds a new Level from the wrapper's id, name, description, color, image, mode, sort,
        /// price deviation and users.
        /// </summary>
        public static IxnoNo.Level UnwrapLevel(WrappedLevel ToUnwrap)
        {
            return new IxnoNo.Level()
            {
                PriceDeviation = ToUnwrap.levelPriceDeviation,
                Name = ToUnwrap.levelName,
                Id = ToUnwrap.levelId,
                ImageName = ToUnwrap.levelImageName,
                ModeId = ToUnwrap.levelMode,
                Users = ToUnwrap.levelPersonal,
                SortId = ToUnwrap.levelSortIndex,
                Description = ToUnwrap.levelText,
                Color = ToUnwrap.levelColor,
                ImageMode = ToUnwrap.levelImageMode
            };
        }
    }
}
