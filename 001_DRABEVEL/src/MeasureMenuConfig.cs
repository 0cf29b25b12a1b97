/*
 * Builds one measure menu tree from MeasureMenuConfig.xml in a folder. It then appends the
 * top-level submenus and items of the same-named file found under each sibling folder, and indexes
 * the measure items for find. Items are keyed by MeasureItemIdentify, or by MeasureItemName when
 * the identifier is empty, and on a repeated key the item indexed later wins. A failure while
 * loading falls back to the file named by the static DefaultFile, or to an empty Menu when
 * DefaultFile is null or also fails. DefaultFile must therefore be set before construction to take
 * effect.
 */
using System;

namespace DRABEVEL
{
    public class MeasureMenuConfig
    {
        Menu mainMeasureMenu;
        public Menu MainMeasureMenu
        {
            get
            {
                return mainMeasureMenu;
            }
        }

        //To search a measure item by name
        System.Collections.Hashtable tablaAccess = new System.Collections.Hashtable();

        /// <summary>
        /// Static fallback path shared by all instances; this class only reads it.
        /// </summary>
        public static string DefaultFile;

        public MeasureMenuConfig(string folderPath)
        {
            try
            {
                string defaultFilePath = System.IO.Path.Combine(folderPath, "MeasureMenuConfig.xml");
                // Errors in the main file are handled inside this call, so loading continues with
                // the fallback menu.
                GeneralMeasureMenuConfig(defaultFilePath);

                // folderPath must contain a backslash. For "C:\cfg\A\Menus", the subfolders of
                // "C:\cfg\A" are searched for "\Menus\MeasureMenuConfig.xml".
                string EmpresasPath = folderPath.Substring(0, folderPath.LastIndexOf("\\"));
                // suffix keeps its leading backslash, for example \Menus, so empresa + suffix
                // forms the matching subfolder path.
                string suffix = folderPath.Substring(folderPath.LastIndexOf("\\"));

                string[] empresas = System.IO.Directory.GetDirectories(EmpresasPath);
                foreach (string empresa in empresas)
                {
                    try
                    {
                        // A folder whose file fails to load is logged and skipped; the other
                        // folders are still merged.
                        if (System.IO.File.Exists(System.IO.Path.Combine(empresa + suffix, "MeasureMenuConfig.xml")) == true)
                        {
                            Menu empresaMenu = Menu.Deserialize(System.IO.Path.Combine(empresa + suffix, "MeasureMenuConfig.xml"));

                            //merge the second in the first, and insert in the main measure menu
                            foreach (Menu menu in empresaMenu.SubMenuItemList)
                            {
                                mainMeasureMenu.SubMenuItemList.Add(menu);
                            }
                            foreach (MeasureItem measureItem in empresaMenu.MeasureItemList)
                            {
                                mainMeasureMenu.MeasureItemList.Add(measureItem);
                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }
                }

                // Indexing runs after the merge so that items from every folder can be found.
                buildHashtable();
            }
            catch (Exception ex)
            {
                // Reached, for example, when folderPath has no backslash: LastIndexOf gives -1 and
                // Substring throws. The base menu already loaded is then replaced by the fallback.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                //measure parameters default Value
                try
                {
                    tablaAccess.Clear();
                    if (DefaultFile != null)
                        mainMeasureMenu = Menu.Deserialize(DefaultFile);
                    else
                        mainMeasureMenu = new Menu();
                    buildHashtable();
                }
                catch (Exception ex2)
                {
                    LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
                    tablaAccess.Clear();
                    mainMeasureMenu = new Menu();
                }
            }
        }

        public void GeneralMeasureMenuConfig(string measureConfigFilePath)
        {
            try
            {
                mainMeasureMenu = Menu.Deserialize(measureConfigFilePath);
            }
            catch (Exception ex)
            {

                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                //measure parameters default Value
                try
                {
                    if (DefaultFile != null)
                        mainMeasureMenu = Menu.Deserialize(DefaultFile);
                    else
                        mainMeasureMenu = new Menu();
                }
                catch (Exception ex2)
                {

                    LogOut.WriteLine(ex2.Message + Environment.NewLine + ex2.StackTrace, LogOut.LogLevel.Debug);
                    mainMeasureMenu = new Menu();
                }
            }
        }

        public MeasureItem find(string measureItemName)
        {
            try
            {
                // A Hashtable returns null for a missing key, so an unknown name gives null
                // without an exception. A null name throws, and is logged before null is returned.
                return (MeasureItem)tablaAccess[measureItemName];
            }
            catch (Exception ex)
            {
                //Generate Log File

                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);

                return null;//if none item find return null, not examined item
            }
        }

        //add every item to a hash table
        private void buildHashtable()
        {
            // Submenus are indexed before the top-level items, so a top-level item replaces a
            // nested one with the same key.
            for (int i = 0; i < MainMeasureMenu.SubMenuItemList.Count; i++) //all empresa menus group
            {
                refresh_SubMenuMeasure_Bucle(MainMeasureMenu.SubMenuItemList[i]);
            }

            for (int i = 0; i < MainMeasureMenu.MeasureItemList.Count; i++)//all measureItems
            {
                if (MainMeasureMenu.MeasureItemList[i].MeasureItemIdentify != "")
                {
                    tablaAccess[MainMeasureMenu.MeasureItemList[i].MeasureItemIdentify] = MainMeasureMenu.MeasureItemList[i];
                }
                else
                {
                    tablaAccess[MainMeasureMenu.MeasureItemList[i].MeasureItemName] = MainMeasureMenu.MeasureItemList[i];
                }
            }
        }

        private void refresh_SubMenuMeasure_Bucle(Menu subMenu)
        {
            for (int i = 0; i < subMenu.SubMenuItemList.Count; i++) //all empresa menus group
            {
                // Depth first: nested submenus are indexed before this menu's own items, which
                // overwrite them on a key clash.
                refresh_SubMenuMeasure_Bucle(subMenu.SubMenuItemList[i]);
            }

            for (int i = 0; i < subMenu.MeasureItemList.Count; i++)//all measureItems
            {
                if (subMenu.MeasureItemList[i].MeasureItemIdentify != "")
                {
                    tablaAccess[subMenu.MeasureItemList[i].MeasureItemIdentify] = subMenu.MeasureItemList[i];
                }
                else
                {
                    tablaAccess[subMenu.MeasureItemList[i].MeasureItemName] = subMenu.MeasureItemList[i];
                }
            }
        }

    }
}
