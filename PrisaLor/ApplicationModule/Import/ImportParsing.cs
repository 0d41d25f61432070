/*
 * Turns delimited text lines into ImportRow tables and maps those rows onto objects of any type
 * with a parameterless constructor. CreateRowCollection splits each line into columns but leaves
 * their names empty, so names must be set before conversion. Both ToObject overloads match column
 * names to property names by reflection and parse floats, integers and booleans from text. The
 * overload with faultLine rejects a whole row on any error and collects it. The other overload
 * tolerates per-property errors and keeps every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrisaLor.Containers;

namespace PrisaLor.ApplicationModule.Import
{
    public static class ParseImport
    {
        /// <summary>
        /// Converts an List of type ImportRow to a specific list of an extern type
        /// </summary>
        /// <param name="rowCollection"></param>
        /// <param name="faultLine"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> ToObject<T>(this IEnumerable<ImportRow> rowCollection, ref List<ImportRow> faultLine) where T : new()
        {
            var importedTypeCollection = new List<T>();
            foreach (var rowObject in rowCollection)
            {
                try
                {
                    var singleObject = new T();
                    foreach (var dataObject in rowObject.Data)
                    {
                        // Columns named NONE are skipped, so they need no matching property on T.
                        if (dataObject.Name.Equals("NONE"))
                        {
                            continue;
                        }

                        // First throws when no property has the column's name, which sends the
                        // whole row to faultLine.
                        PropertyInfo propertyInfo = (typeof(T).GetProperties()
                            .First(propertyInfo => propertyInfo.Name.Equals(dataObject.Name)));
                        if (propertyInfo.PropertyType == typeof(float) || propertyInfo.PropertyType == typeof(double))
                        {
                            // Apostrophes and commas are read as decimal points before the
                            // invariant-culture parse, so "3,75" becomes 3.75; double properties
                            // also receive this float value.
                            propertyInfo.SetValue(singleObject,float.Parse(dataObject.Data.Replace("'", ".").Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture),null);
                        }
                        else if (propertyInfo.PropertyType == typeof(int) || propertyInfo.PropertyType == typeof(long))
                        {
                            propertyInfo.SetValue(singleObject,int.Parse(dataObject.Data),null);
                        }
                        else if (propertyInfo.PropertyType == typeof(bool))
                        {
                            // 0 and 1 are rewritten to False and True before parsing, and
                            // bool.Parse then accepts them case-insensitively.
                            propertyInfo.SetValue(singleObject,bool.Parse(dataObject.Data.Replace("0", "False").Replace("1", "True")),null);
                        }
                        else
                        {
                            // Any other property type receives the raw string, and SetValue throws
                            // when the property is not a string, which rejects the row.
                            propertyInfo.SetValue(singleObject,dataObject.Data,null);
                        }
                    }

                    importedTypeCollection.Add(singleObject);
                }
                catch (Exception e)
                {
                    // The partly filled object is discarded; rows converted before and after this
                    // one are still returned.
                    faultLine.Add(rowObject);
                }
            }

            return importedTypeCollection;
        }        
        
        
        /// <summary>
        /// Converts an List of type ImportRow to a specific list of an extern type
        /// </summary>
        /// <param name="rowCollection"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> ToObject<T>(this IEnumerable<ImportRow> rowCollection) where T : new()
        {
            var importedTypeCollection = new List<T>();
            foreach (var rowObject in rowCollection)
            {
                var singleObject = new T();
                // This overload is driven by the properties of T rather than by the columns, so
                // extra columns are ignored.
                foreach (var property in typeof(T).GetProperties())
                {
                    // Each property fails on its own: a missing column or bad value leaves that
                    // property at its default, and the object is still added.
                    try
                    {
                        if (property.PropertyType == typeof(float) || property.PropertyType == typeof(double))
                        {
                            property.SetValue(singleObject, 
                                float.Parse(rowObject.Data.First(dataObject => 
                                    dataObject.Name.Equals(property.Name)).Data.Replace("'", ".").Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture), null);
                        }
                        else if (property.PropertyType == typeof(int) || property.PropertyType == typeof(long))
                        {
                            property.SetValue(singleObject, 
                                int.Parse(rowObject.Data.First(dataObject => 
                                    dataObject.Name.Equals(property.Name)).Data), null);
                        }
                        else if (property.PropertyType == typeof(bool))
                        {
                            // Unlike the faultLine overload, 0 and 1 are not mapped here, so a
                            // value of "1" fails and leaves the property false.
                            property.SetValue(singleObject, 
                                bool.Parse(rowObject.Data.First(dataObject => 
                                    dataObject.Name.Equals(property.Name)).Data), null);
                        }
                        else
                        {
                            property.SetValue(singleObject, 
                                rowObject.Data.First(dataObject => 
                                    dataObject.Name.Equals(property.Name)).Data, null);
                        }
                    }
                    catch (Exception e)
                    {
                        
                    }
                }

                importedTypeCollection.Add(singleObject);
            }

            return importedTypeCollection;
        }
        
        /// <summary>
        /// Converts the file input to an ImportRow collection, representing a table through rows and columns
        /// </summary>
        /// <param name="fileContents">contents of a possible filestream</param>
        /// <param name="delimiter">character, that separates the column values</param>
        /// <returns></returns>
        public static List<ImportRow> CreateRowCollection(IEnumerable<string> fileContents, char delimiter)
        {
            var fileRows = new List<ImportRow>();
            // Only a whitespace delimiter triggers detection. Commas and semicolons are counted
            // across all lines, so the sequence is enumerated up to three times and must yield the
            // same lines each pass.
            if (string.IsNullOrWhiteSpace(delimiter.ToString()))
            {
                var commaCount = fileContents.Sum(row => row.Count(line => line == ','));
                var semicolonCount = fileContents.Sum(row => row.Count(line => line == ';'));
                // Semicolon wins only when strictly more frequent. Four semicolons against two
                // commas choose ';', and a tie chooses ','.
                delimiter = semicolonCount > commaCount ? ';' : ',';
            }
            
            foreach (var source in fileContents)
            {
                var row = new ImportRow();
                // Splitting happens before quotes are stripped, so a delimiter inside a quoted
                // field still splits it.
                var rowData = source.Split(delimiter);
                foreach (var column in rowData)
                {
                    // Every double quote is removed from the value, and Name is left empty for the
                    // caller to assign before ToObject can match columns.
                    row.Data.Add(new ImportColumn() { Data = column.Replace("\"",""), Name = string.Empty});
                }

                fileRows.Add(row);
            }

            return fileRows;
        }
    }
}
