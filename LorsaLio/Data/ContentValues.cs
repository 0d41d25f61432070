using System.Collections;
using LorsaLio.Utility;

namespace LorsaLio.Data
{
    /// <summary>
    /// Holds Column values for inserting/updating a new row.
    /// </summary>
    public class ContentValues
    {
        private readonly Hashtable _contentValues;

        public ContentValues()
        {
            _contentValues = new Hashtable();
        }

        /// <summary>
        /// Sets a string value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, string value)
        {
            // die Spalten sind NOT NULL und werden mit GetString gelesen: ein fehlender Text wird leer geschrieben
            _contentValues.Add(key, value ?? string.Empty);
        }

        /// <summary>
        /// Sets a byte value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, byte value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets a short value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, short value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets an integer value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, int value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets a long value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, long value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets a float value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, float value)
        {
            value = value.RoundFloat(2);
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets a double value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, double value)
        {
            value = value.RoundDouble(2);
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets a boolean value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, bool value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Sets a byte[] value.
        /// </summary>
        /// <param name="key">Column Name</param>
        /// <param name="value">The Value</param>
        public void Put(string key, byte[] value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Adds a null value to the set.
        /// </summary>
        /// <param name="key">Column Name</param>
        public void PutNull(string key)
        {
            _contentValues.Add(key, null);
        }

        /// <summary>
        /// Returns a set of all of the keys
        /// </summary>
        /// <returns>ICollection</returns>
        public ICollection KeySet()
        {
            return (_contentValues.Keys);
        }

        /// <summary>
        /// Returns a list of all the values of the set
        /// </summary>
        /// <returns>ICollection</returns>
        public ICollection KeyValues()
        {
            return (_contentValues.Values);
        }

        /// <summary>
        /// Returns the underlying table of column names and values
        /// </summary>
        /// <returns>The column values</returns>
        public Hashtable GetContentValues()
        {
            return _contentValues;
        }

    }
}
