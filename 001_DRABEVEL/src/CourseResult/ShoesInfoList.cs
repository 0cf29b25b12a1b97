/*
 * Plain XML data holders for a list of shoe entries, each with type, brand and model strings, plus
 * static helpers that write an object to an XML file and read one back with XmlSerializer. Field
 * initializers run before any XML is applied, so elements missing from a file leave empty strings
 * and an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DRABEVEL.CourseResult
{
    [Serializable]
    public class ShoesInfoListXml_MainContain
    {
        public static void Serialize(string file, EvaluationXml c)
        {
            // The serializer is built from the argument's runtime type, so the root element
            // written matches that object.
            XmlSerializer xs = new XmlSerializer(c.GetType());

            // File.CreateText creates the file, or overwrites an existing one, as UTF-8 text.
            StreamWriter writer = File.CreateText(file);
            xs.Serialize(writer, c);
            writer.Flush();
            writer.Close();
        }

        public static ShoesInfoListXml_MainContain Deserialize(string file)
        {
            // The file's root element must match this class, or Deserialize throws
            // InvalidOperationException.
            XmlSerializer xs = new XmlSerializer(typeof(ShoesInfoListXml_MainContain));

            StreamReader reader = File.OpenText(file);
            ShoesInfoListXml_MainContain result = (ShoesInfoListXml_MainContain)xs.Deserialize(reader);
            reader.Close();

            return result;
        }


        /// <summary>
        /// Starts as an empty list, so a new instance never exposes null here.
        /// </summary>
        private List<ShoesDetailXml> listOfShoes = new List<ShoesDetailXml>();
        public List<ShoesDetailXml> ListOfShoes
        {
            get { return listOfShoes; }
            set { listOfShoes = value; }
        }

    }

    [Serializable]
    public class ShoesDetailXml
    {
        public static void Serialize(string file, EvaluationXml c)
        {
            XmlSerializer xs = new XmlSerializer(c.GetType());

            StreamWriter writer = File.CreateText(file);
            xs.Serialize(writer, c);
            writer.Flush();
            writer.Close();
        }

        public static ShoesDetailXml Deserialize(string file)
        {
            // Reads a single shoe entry as the root element, separate from any list file.
            XmlSerializer xs = new XmlSerializer(typeof(ShoesDetailXml));

            StreamReader reader = File.OpenText(file);
            ShoesDetailXml result = (ShoesDetailXml)xs.Deserialize(reader);
            reader.Close();

            return result;
        }

        /// <summary>
        /// Empty-string defaults keep these properties non-null when the XML omits them.
        /// </summary>
        private string shoesType = "";
        public string ShoesType
        {
            get { return shoesType; }
            set { shoesType = value; }
        }
        private string brand = "";
        public string Brand
        {
            get { return brand; }
            set { brand = value; }
        }
        private string model = "";
        public string Model
        {
            get { return model; }
            set { model = value; }
        }
    }

}
