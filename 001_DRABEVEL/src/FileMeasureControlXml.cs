/*
 * Saves an object holding two strings to an XML file and reads it back with XmlSerializer, where
 * Serialize writes an instance to a path and Deserialize rebuilds one from that path.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace DRABEVEL
{
	[Serializable()]
	public class FileMeasureControlXml
	{
		//在接的時候,必需提供一個沒有Arg的Constructor來進行new的動作
	    private string measureControl;

	    /// <summary>
		/// 進行序列化的動作
		/// </summary>
		public static void Serialize(string file,FileMeasureControlXml c)
		{
			XmlSerializer serializer = new XmlSerializer(c.GetType());
			// File.CreateText replaces any existing file at this path.
			StreamWriter writer = File.CreateText(file);
			serializer.Serialize(writer,c);
			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// 進行反序列化
		/// </summary>
		public static FileMeasureControlXml Deserialize(string file)
		{
			XmlSerializer serializer = new XmlSerializer(typeof (FileMeasureControlXml));
			using (StreamReader reader = File.OpenText(file))
			{
				FileMeasureControlXml c = (FileMeasureControlXml) serializer.Deserialize(reader);
				return c;
			}
		}

		//要序列化的Property
		public string MeasureControl
		{
			get { return measureControl; }
			set { measureControl = value; }
		}
	    public string Special_name
	    {
	        get { return special_name; }
	        set { special_name = value; }
	    }
	    /// <summary>
	    /// Starts as empty, so a file without this element comes back as "" while a missing
	    /// MeasureControl stays null.
	    /// </summary>
	    private string special_name = "";

		public FileMeasureControlXml()
		{
		}
	}
}
