/*
 * Wraps XmlSerializer to write objects as XML to files, streams or strings and to read them back.
 * Every method catches its own exceptions and logs them through ErrorLog.Log under a method tag.
 * Failure is reported as false or default(T) rather than thrown. File methods open a FileStream,
 * hand it to the matching stream method and dispose it afterwards.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using IO = System.IO;

namespace MineRia
{
	public static class XmlHelper
	{
		/// <summary>
		/// Serializes by the object's runtime type, so a derived instance is written with its own
		/// members. A null object fails at GetType and returns false.
		/// </summary>
		public static bool Serialize(object toSerialize, string filename)
		{
			try
			{
				// FileMode.Create replaces any existing file, which is already truncated if
				// serialization then fails.
				using (FileStream fileStream = new FileStream(filename, IO.FileMode.Create, IO.FileAccess.Write))
				{
					return (SerializeToStream(toSerialize, fileStream));
				}
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.Serialize", exc);
			}

			return false;
		}

		public static bool SerializeToString(object toSerialize, out string str)
		{
            str = string.Empty;
			try
			{
                XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
                StringBuilder sb = new StringBuilder();

                // StringWriter reports UTF-16 by default; this writer reports UTF-8, so the XML
                // declaration says utf-8.
                ExtentedStringWriter stringWriter = new ExtentedStringWriter(sb, Encoding.UTF8);

                xmlSerializer.Serialize(stringWriter, toSerialize);
                str = stringWriter.ToString();
                return true;
        	}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.Serialize", exc);
			}

			return false;
		}

		public static bool SerializeToStream(object toSerialize, IO.Stream stream)
		{
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
				xmlSerializer.Serialize(stream, toSerialize);
				return true;
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.SerializeToStream", exc);
			}

			return false;
		}

		public static bool Serialize<T>(T toSerialize, string filename)
		{
			try
			{
				using (FileStream fileStream = new FileStream(filename, IO.FileMode.Create, IO.FileAccess.Write))
				{
					return (SerializeToStream<T>(toSerialize, fileStream));
				}
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.Serialize<T>", exc);
			}

			return false;
		}

		public static bool SerializeToStream<T>(T toSerialize, IO.Stream stream)
		{
			try
			{
				// Uses the declared type T rather than the runtime type, unlike the non-generic
				// overload.
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
				xmlSerializer.Serialize(stream, toSerialize);
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.SerializeToStream<T>", exc);
                return false;
			}

			return true;
		}

		public static T Deserialize<T>(string filename)
		{
			try
			{
				// A missing file returns default(T) without logging anything.
				if (File.Exists(filename))
				{
					using (FileStream fileStream = new FileStream(filename, IO.FileMode.Open, IO.FileAccess.Read))
					{
						return (DeserializeFromStream<T>(fileStream));
					}
				}
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.Deserialize<T>", exc);
                
			}

			return default(T);
		}

		public static T DeserializeFromStream<T>(IO.Stream stream)
		{
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
				// A stream whose XML does not match T throws, and that is logged and turned into
				// default(T).
				return (T)xmlSerializer.Deserialize(stream);
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.DeserializeFromStream<T>", exc);
			}

			return default(T);
		}

		public static T DeserializeFromString<T>(string str)
		{
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
				using (StringReader stringReader = new StringReader(str))
				{
					return (T)xmlSerializer.Deserialize(stringReader);
				}
			}
			catch (Exception exc)
			{
				ErrorLog.Log("XmlHelper.DeserializeFromStream<T>", exc);
			}

			return default(T);
        }

        /// <summary>
        /// A StringWriter subclass whose only change is to report the encoding given to its
        /// constructor.
        /// </summary>
        public sealed class ExtentedStringWriter : StringWriter
        {
            readonly Encoding stringWriterEncoding;

            public ExtentedStringWriter(StringBuilder builder, Encoding desiredEncoding)
                : base(builder)
            {
                stringWriterEncoding = desiredEncoding;
            }

            public override Encoding Encoding
            {
                get { return stringWriterEncoding; }
            }
        }
	}
}
