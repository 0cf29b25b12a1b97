/*
 * Holds one subject's measurement number, sex, age and exercise value, and saves or loads it as an
 * XML file with XmlSerializer, which writes and reads the four public properties.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace DRABEVEL.CourseResult
{
	[Serializable()]
	public class InfoSubjectXml
	{
		/// <summary>
		/// Starts empty rather than null, so the number is still written out when it is never set.
		/// </summary>
		private string measuramentNo = "";
		private byte sex;
		private byte age;
		private byte exerciseDo;

		public static void Serialize(string file,InfoSubjectXml c)
		{
			XmlSerializer serializer = new XmlSerializer(c.GetType());
			// CreateText replaces any existing file at this path.
			StreamWriter writer = File.CreateText(file);
			serializer.Serialize(writer,c);
			writer.Flush();
			writer.Close();
		}
		public static InfoSubjectXml Deserialize(string file)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(InfoSubjectXml));
			StreamReader reader = File.OpenText(file);
			InfoSubjectXml c =(InfoSubjectXml)serializer.Deserialize(reader);
			reader.Close();

			return c;
		}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to build the object during
		/// Deserialize.
		/// </summary>
		public InfoSubjectXml()
		{
		}

		public string MeasuramentNo
		{
			get{ return measuramentNo; }
			set{ measuramentNo = value; }
		}
		public byte Sex
		{
			get{ return sex; }
			set{ sex = value; }
		}
		public byte Age
		{
			get{ return age; }
			set{ age = value; }
		}
		public byte ExerciseDo
		{
			get{ return exerciseDo; }
			set{ exerciseDo = value; }
		}
	}
}
