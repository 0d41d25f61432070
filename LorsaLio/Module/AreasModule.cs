/*
 * Area records are read, saved, deleted, counted and checked through static methods. Each method
 * builds a fresh AreaDbAdapter on Constants.MySqlConnection and awaits one or two of its calls, so
 * no state carries over between calls. Write methods turn the adapter's returned count into a
 * bool. The string id overload parses and then delegates to the int one, and the names helpers
 * project a list of areas into a string array that lines up with it.
 */
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Utility;

namespace LorsaLio.Module
{
    public class AreasModule
    {
        /// <summary>
        /// Upserts by id. A lookup that yields null picks InsertArea, otherwise UpdateArea. The
        /// chosen task is then awaited, and success means the adapter returned more than zero.
        /// </summary>
        public static async Task<bool> SaveArea(Area area)
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await (await dba.GetAreaById(area.AreaId) == null ? dba.InsertArea(area) : dba.UpdateArea(area)) > 0;
        }

        public static async Task<bool> DeleteArea(Area area)
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.DeleteArea(area) > 0;
        }

        public static async Task<bool> DeleteAllAreas()
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.DeleteAllAreas() > 0;
        }

        public static async Task<List<Area>> GetAllAreas()
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.GetAllAreas();
        }

        public static async Task<string[]> GetAllAreaNamesArray()
        {
            return GetAreaNamesArrayFromAreas(await GetAllAreas());
        }

        /// <summary>
        /// Null or empty input gives an empty array. Otherwise the array has one slot per list
        /// element in the same order, and a null element leaves a null at its index; for [A, null,
        /// B] the result is [A.AreaName, null, B.AreaName].
        /// </summary>
        public static string[] GetAreaNamesArrayFromAreas(List<Area> areaList)
        {
            if (areaList == null || areaList.Count == 0)
            {
                return new string[0];
            }

            string[] returnArray = new string[areaList.Count];

            for (int i = 0; i < areaList.Count; i++)
            {
                if (areaList[i] != null)
                {
                    returnArray[i] = areaList[i].AreaName;
                } 
            }

            return returnArray;
        }

        public static async Task<Area> GetAreaById(int areaId)
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.GetAreaById(areaId);
        }

        public static async Task<Area> GetAreaByMode(int areaMode)
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.GetAreaByMode(areaMode);
        }

        public static async Task<Area> GetAreaByName(string areaName)
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.GetAreaByName(areaName);
        }

        /// <summary>
        /// The string is turned into an int by ParserUtility.GetIntFromString, and the int overload
        /// does the lookup.
        /// </summary>
        public static async Task<Area> GetAreaById(string areaId)
        {
            return await GetAreaById(ParserUtility.GetIntFromString(areaId));
        }

        public static async Task<int> GetAreasCount()
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.GetRowCount();
        }

        /// <summary>
        /// Returns the adapter's CheckTableStructurFromAreas result unchanged.
        /// </summary>
        public static async Task<bool> CheckAreasTableStructure()
        {
            AreaDbAdapter dba = new AreaDbAdapter(Constants.MySqlConnection);
            return await dba.CheckTableStructurFromAreas();
        }
    }
}
