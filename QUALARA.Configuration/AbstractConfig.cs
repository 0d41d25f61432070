/*
 * Persists a settings object as indented UTF-8 XML on a stream the caller supplies, and reloads it
 * in place. Load deserializes a fresh instance of the runtime type and passes it to the subclass's
 * Set, so the object callers already hold is updated, not replaced. SetConfigStream must come
 * first, because the subclasses return that field as their stream.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QUALARA.Configuration
{
    public abstract class AbstractConfig
    {
        protected Stream configStream = null;

        public abstract Stream GetConfigStream();

        public abstract void SetDefault();

        protected abstract void Set(AbstractConfig config);

        public bool Save()
        {
            try
            {
                Stream stream = GetConfigStream();
                // Using the runtime type rather than AbstractConfig writes the subclass's own
                // public members.
                XmlSerializer serializer = new XmlSerializer(GetType());
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                settings.Encoding = System.Text.Encoding.UTF8;

                // Truncating first keeps a shorter document from leaving old bytes after the new
                // XML.
                stream.SetLength(0);

                using (XmlWriter w = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(w, this);
                }
                // Any exception, a null stream included, ends in the false result below.
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public bool Load(bool fallbackToDefaultIffailed = true)
        {
            Stream stream = null;
            try
            {
                stream = GetConfigStream();

                XmlSerializer reader = new XmlSerializer(GetType());
                AbstractConfig config = (AbstractConfig)reader.Deserialize(stream);
                Set(config);

                return true;
            }
            catch (Exception)
            {
                if (fallbackToDefaultIffailed)
                {
                    SetDefault();
                    // Load still returns false after this fallback, so callers can tell that
                    // defaults are in use.
                    Save();
                }
            }

            return false;
        }

        public void SetConfigStream(Stream configStream)
        {
            this.configStream = configStream;
        }
    }
}
