/*
 * Wraps one ContentValues created in the constructor and forwards every Put, PutNull and KeySet
 * call to it unchanged, with one Put overload per supported value type. GetContentValues returns
 * that same inner instance, not a copy, so changes made through the wrapper or through the
 * returned object are seen by both.
 */
using System.Collections;

namespace LorsaLio.Data.DbAdapter
{
    public class UmlautsDecryptedEncryptedContentValues
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so all puts build up in the same set of
        /// values.
        /// </summary>
        private readonly ContentValues _contentValues;
        public UmlautsDecryptedEncryptedContentValues()
        {
            _contentValues = new ContentValues();
        }

        public void Put(string key, string value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, byte value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, short value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, int value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, long value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, float value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, double value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, bool value)
        {
            _contentValues.Put(key, value);
        }

        public void Put(string key, byte[] value)
        {
            _contentValues.Put(key, value);
        }

        public void PutNull(string key)
        {
            _contentValues.PutNull(key);
        }

        public ICollection KeySet()
        {
            return _contentValues.KeySet();
        }
        public ContentValues GetContentValues()
        {
            return _contentValues;
        }

    }
}
