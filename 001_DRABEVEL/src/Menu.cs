/*
 * Holds a menu tree in which each node has a name, child menus and MeasureItem entries, and saves
 * or loads the whole tree as an XML file with XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;


namespace DRABEVEL 
{
[Serializable]
    public class Menu
    {
        private string menuItemName;
        /// <summary>
        /// Both lists start empty, so a new node never has null lists unless a setter assigns null.
        /// </summary>
        private List<Menu> subMenuItemList = new List<Menu>();
        private List<MeasureItem> measureItemList = new List<MeasureItem>();

        public Menu()
        {
            // A new node's name starts as an empty string, not null.
            menuItemName = "";
        }

        public List<Menu> SubMenuItemList
        {
            get { return subMenuItemList; }
            set { subMenuItemList=value; }
        }

        public List<MeasureItem> MeasureItemList
        {
            get { return measureItemList; }
            set { measureItemList = value; }
        }

        public string MenuItemName
        {
            get { return menuItemName; }
            set { menuItemName = value; }
        }



        static public void Serialize(string file, Menu c)
        {
            XmlSerializer serializer = new XmlSerializer(c.GetType());
            // CreateText replaces any existing file at this path.
            StreamWriter fs = File.CreateText(file);
            serializer.Serialize(fs, c);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// 指定XMLファイルからデシリアイズする
        /// </summary>
        static public Menu Deserialize(string file)
        {
            // The reader is built for the Menu type, so the file's root element must be a
            // serialized Menu.
            XmlSerializer serializer = new XmlSerializer(typeof(Menu));
            StreamReader sr = File.OpenText(file);
            Menu c = (Menu)serializer.Deserialize(sr);
            sr.Close();
            return c;
        }

    }


}
