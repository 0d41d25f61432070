/*
 * Reads and writes objects as XML files with XmlSerializer, and callers must cast the returned
 * object. FromXml is fixed to UserSettings and returns null when the file is missing or cannot be
 * parsed. GenericFromXml lets exceptions reach the caller. GenericListFromXml takes a custom root
 * element name and returns null on failure. ToXml swallows every error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using IxnoNo;

namespace CyriLix.Utility
{
	public class Serializer
	{
		#region Member

		public static object FromXml(string path)
		{
			if(!File.Exists(path))
			{
				return null;
			}
			UserSettings toDeSerialize;
			using(var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				try
				{
					var serializer = new XmlSerializer(typeof(UserSettings));
					// The as cast gives null if the stream holds a different type.
					toDeSerialize = serializer.Deserialize(stream) as UserSettings;
				}
				catch(Exception ex)
				{
					toDeSerialize = null;
					Console.WriteLine(ex.ToString());
				}
				finally
				{
					stream.Close();
				}
			}

			return toDeSerialize;
		}

		public static object GenericFromXml(string path, Type toType)
		{
			// FileMode.Open throws when the file is absent, and that exception is not caught here.
			using(var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				try
				{
					var serializer = new XmlSerializer(toType);
					return serializer.Deserialize(stream);
				}
				finally
				{
					stream.Close();
				}
			}
		}

		public static object GenericListFromXml(string path, Type toType, string rootElementName)
		{
			object toDeSerialize = null;
			using(var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				try
				{
					// The override lets a collection stored under a chosen root element name, not
					// the type's default root, deserialize.
					var serializer = new XmlSerializer(toType, new XmlRootAttribute()
					{
						ElementName = rootElementName
					});

					toDeSerialize = serializer.Deserialize(stream);
				}
				catch(Exception)
				{
					// ignored
				}
				finally
				{
					stream.Close();
				}
			}

			return toDeSerialize;
		}

		public static void ToXml(object toSerialize, string path)
		{
			try
			{
				using(var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					try
					{
						// A null object throws here after FileMode.Create has already created or
						// emptied the file, so the file is left empty.
						var serializer = new XmlSerializer(toSerialize.GetType());
						serializer.Serialize(stream, toSerialize);
					}
					finally
					{
						stream.Close();
					}
				}

				// The object is serialized a second time through XmlWriter, and that output
				// overwrites the file written above.
				var toWrite = new XmlSerializer(toSerialize.GetType());
				using(var stream = XmlWriter.Create(path))
				{
					toWrite.Serialize(stream, toSerialize);
				}
			}
			catch(Exception)
			{
				// ignored
			}
		}

		#endregion
	}
}
