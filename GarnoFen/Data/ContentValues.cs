/*
 * Gathers values under string keys in a Hashtable, with one Put overload per supported value type
 * and PutNull for an explicit null entry; callers read the result back as keys, values or the
 * whole table.
 */
using System.Collections.Generic;
using System.Collections;
using GarnoFen.Utility;

namespace GarnoFen.Data
{
    public class ContentValues
    {
        /// <summary>
        /// Each Put uses Hashtable.Add, which throws ArgumentException for a key already present
        /// and ArgumentNullException for a null key, so a stored value cannot be replaced through
        /// Put.
        /// </summary>
        private readonly Hashtable _contentValues;

        public ContentValues()
        {
            _contentValues = new Hashtable();
        }

        public void Put(string key, string value)
        {
            _contentValues.Add(key, value);
        }

        public void Put(string key, byte value)
        {
            _contentValues.Add(key, value);
        }

        public void Put(string key, short value)
        {
            _contentValues.Add(key, value);
        }

        public void Put(string key, int value)
        {
            _contentValues.Add(key, value);
        }

        public void Put(string key, long value)
        {
            _contentValues.Add(key, value);
        }

        /// <summary>
        /// Only the float and double overloads change the value, passing it through the Utility
        /// rounding extensions before storing it.
        /// </summary>
        public void Put(string key, float value)
        {
            value = value.RoundFloat(2);
            _contentValues.Add(key, value);
        }

        public void Put(string key, double value)
        {
            value = value.RoundDouble(2);
            _contentValues.Add(key, value);
        }


        public void Put(string key, bool value)
        {
            _contentValues.Add(key, value);
        }


        public void Put(string key, byte[] value)
        {
            _contentValues.Add(key, value);
        }



        public void PutNull(string key)
        {
            _contentValues.Add(key, null);
        }


        public ICollection KeySet()
        {
            return _contentValues.Keys;
        }

        public ICollection KeyValues()
        {
            return _contentValues.Values;
        }
        /// <summary>
        /// Returns the table itself, so changes a caller makes to it also change this instance.
        /// </summary>
        public Hashtable GetContentValues()
        {
            return _contentValues;
        }


    }
}
