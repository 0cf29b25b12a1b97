/*
 * Builds and runs the menu bar of one workspace side, where numFileSide is 1 or 2. It fills the
 * training, evaluation and course menus from per-language folders on disk, and it fills the
 * measure menu from a per-language MeasureMenuConfig. Menu clicks become events, new windows, or
 * writes to shared WorkSpace state. Only side 1 builds the content menus, and the folder-to-path
 * lookups it produces live in static Hashtables that the static Get... methods expose to other
 * code. View-mode actions first work out whether this side shows live data, player 1 or player 2,
 * then store the chosen screen type in the matching WorkSpace field, and only then raise the
 * event.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Kinect;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using DRABEVEL.CourseResult;
using System.Windows.Threading;
using System.Printing;
using System.Drawing.Printing;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Windows.Media.Animation;
using ZXing;

namespace DRABEVEL
{
    /// <summary>
    /// Lógica de interacción para WorkSpace_View_Menu.xaml
    /// </summary>
    /// 
    public partial class WorkSpace_View_Menu : System.Windows.Controls.Page
    {
        /// <summary>
        /// These events are raised directly, with no null check, so a handler must be attached
        /// before any menu action that fires them can run.
        /// </summary>
        public delegate void ChangeToColor();
        public event ChangeToColor sendChangeToColor;

        /// <summary>
        /// Every raise from this page passes angles 0, 0 with aplyAngle false.
        /// </summary>
        public delegate void ChangeTo3D(ushort angleX, ushort angleY, bool aplyAngle = true);
        public event ChangeTo3D sendChangeTo3D;

        public delegate void ChangeToDepth();
        public event ChangeToDepth sendChangeToDepth;

        /// <summary>
        /// Carries a file path and an optional course name; an empty course name marks a plain file
        /// play.
        /// </summary>
        public delegate void playFileSelected(string fileName, string courseName = "");
        public event playFileSelected sendPlayFileSlected;
        /// <summary>
        /// Raises the play event for an outside caller without touching the file chooser or the
        /// course result state.
        /// </summary>
        public void Force_SendPlayFileSlected(string path, string name = "")
        {
            this.sendPlayFileSlected(path, name);
        }
        /// <summary>
        /// Same routing as fileChooseWindow_sendFileChoosen, except that fileChooseWindow is left
        /// as it is. A null path does nothing.
        /// </summary>
        public void Force_FileChooseWindow_SendFileChoosen(String path, string subfolder_CourseName = "")
        {
            if (path != null)
            {
                // Only side 1 closes an open course result before a file is played.
                if (CourseResult.CourseResultHelper.MODO_COURSE_RESULT && numFileSide == 1)
                {
                    CourseResult.CourseResultHelper.Close_CourseResult();
                }

                // Both branches raise the same event; the course name is forwarded only when it is
                // non-empty.
                if (subfolder_CourseName != "")
                {
                    sendPlayFileSlected(path, subfolder_CourseName);
                    return;
                }
                sendPlayFileSlected(path, "");
            }
        }

        public delegate void ChangeToRealTime();
        public event ChangeToRealTime sendChangeToRealTime;
        /// <summary>
        /// With checkEnable true the switch is skipped while the File menu is disabled, for example
        /// after MenuForTraining_MP4(true) or MenuForTraining_AkiraData(true) has locked it.
        /// </summary>
        public void Force_SendChangeToRealTime(bool checkEnable = false)
        {
            if (checkEnable && this.menuFile.IsEnabled == false)
            {
                return;
            }

            if (CourseResult.CourseResultHelper.MODO_COURSE_RESULT && numFileSide == 1)
            {
                CourseResult.CourseResultHelper.Close_CourseResult();
            }

            this.sendChangeToRealTime();
        }

        /// <summary>
        /// Raised by the CSV action just before its window is shown.
        /// </summary>
        public delegate void MakeMeMainPlay();
        public event MakeMeMainPlay sendMakeMeMainPlay;

        /// <summary>
        /// Carries the MeasureItem that measureMenuClick found for the clicked measure entry.
        /// </summary>
        public delegate void MeasureItemTemplate(MeasureItem measureItem);
        public event MeasureItemTemplate sendMeasureItemTemplate;        

        public delegate void TrainingFilmPlay(string trainingFilmName, string trainingFilmPath);
        public event TrainingFilmPlay sendTrainingFilmPlay;
        /// <summary>
        /// Passes the name first and the path second, the same order newFilmItem_Click uses.
        /// </summary>
        public void Force_SendTrainingFilmPlay(string name, string path)
        {
            sendTrainingFilmPlay(name, path);
        }

        /// <summary>
        /// Non-null while a FileChoose window opened from this menu is pending, which blocks
        /// opening a second one. Only the two chooser callbacks reset it to null.
        /// </summary>
        private FileChoose fileChooseWindow = null;
        /// <summary>
        /// Holds the open print window so that only one exists at a time; PrintDialog_Closed resets
        /// it.
        /// </summary>
        private PrintDialog _printDialog;
        private byte numFileSide = 0; //Indica si estoy en el player1(mainWorkSpace) o en el player2(subWorkSpace)

        /// <summary>
        /// Path of the file currently opened on this side. The CSV, video encoding and PLY naming
        /// steps build their inputs from it.
        /// </summary>
        public string fileOpenName = null;

        /// <summary>
        /// Every Evaluation window opened from either side is added here so that Page_Unloaded can
        /// close them. Nothing in this page removes entries.
        /// </summary>
        public static List<Evaluation> openedEvaluationList = new List<Evaluation>();
        /// <summary>
        /// Maps a training menu key to its folder path. The key is the folder name, or the parent
        /// folder names and the folder name joined with '_'. chargeMenuContent fills it.
        /// </summary>
        private static Hashtable filmTrainingPath_HashTable = new Hashtable();
        /// <summary>
        /// Same key scheme as the training table, for evaluation folders.
        /// </summary>
        private static Hashtable menuEvaluationPath_HashTable = new Hashtable();
        /// <summary>
        /// Same key scheme as the training table, for course folders. ChargeCourseContent reads
        /// back from this table only.
        /// </summary>
        private static Hashtable menuCoursePath_HashTable = new Hashtable();
        /// <summary>
        /// Maps the CourseID read from a Course.xml to that course's folder. For a repeated ID the
        /// first folder found keeps the entry.
        /// </summary>
        private static Hashtable menuCoursePath_ID_HashTable = new Hashtable();
        
        /// <summary>
        /// An unknown ID makes the Hashtable indexer return null, and ToString then throws; the
        /// catch turns that into a null result.
        /// </summary>
        public static string GetCuorsePath_FromID(string courseID)
        {
            try
            {
                return menuCoursePath_ID_HashTable[courseID].ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same catch-based lookup as GetCuorsePath_FromID, but keyed by menu key, and
        /// also returns null when the key is missing.
        /// </summary>
        public static string GetCuorsePath(string courseName)
        {
            try
            {
                return menuCoursePath_HashTable[courseName].ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Hashtable.Keys is a live view, not a copy, so it reflects later clears and reloads.
        /// Enumerating it while the table is being rebuilt throws.
        /// </summary>
        public static ICollection GetKeyOF_menuCoursePath_HashTable()
        {
            return menuCoursePath_HashTable.Keys;
        }
        
        /// <summary>
        /// Checks with Contains instead of catching; an unknown name also gives null.
        /// </summary>
        public static string GetEvaluationPath(string evaluationName)
        {
            if (menuEvaluationPath_HashTable.Contains(evaluationName))
            {
                return menuEvaluationPath_HashTable[evaluationName].ToString();
            }
            return null;
        }

        /// <summary>
        /// Unlike the other lookups, a missing training name yields an empty string rather than
        /// null.
        /// </summary>
        public static string Get_TrainingPath(string trainingName)
        {
            string path = "";

            try
            {
                path = filmTrainingPath_HashTable[trainingName].ToString();
            }
            catch
            {
                return "";
            }

            return path;
        }

        /// <summary>
        /// The setter queues the change with BeginInvoke, so it returns before the visibility
        /// changes and can be called from any thread. There is no getter.
        /// </summary>
        public bool CVS_Create_visible
        {
            set
            {
                this.menuFile_CVSCreate.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    if (value)
                    {
                        this.menuFile_CVSCreate.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.menuFile_CVSCreate.Visibility = Visibility.Collapsed;
                    }
                }));
            }
        }

        /// <summary>
        /// Queued through the page's own dispatcher, so it is also asynchronous. False collapses
        /// the item rather than hiding it, which frees its space.
        /// </summary>
        public bool PrintFrameMark_visible
        {
            set
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    if (value)
                    {
                        this.menuFile_PrintMark.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.menuFile_PrintMark.Visibility = Visibility.Collapsed;
                    }
                }));
            }
        }

        /// <summary>
        /// Asynchronous like the other visibility setters; the caller cannot read the value back.
        /// </summary>
        public bool VideoEncoding_visible
        {
            set
            {
                this.menuFile_VideoEncoding.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    if (value)
                    {
                        this.menuFile_VideoEncoding.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.menuFile_VideoEncoding.Visibility = Visibility.Collapsed;
                    }
                }));
            }
        }

        /// <summary>
        /// numFileSide selects which player this menu serves, and therefore which WorkSpace fields
        /// and windows its actions touch.
        /// </summary>
        public WorkSpace_View_Menu(byte numFileSide)
        {
            this.numFileSide = numFileSide;
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            // The sub-screen button appears only with more than one display; bteSubScreen_Click
            // hides it again if that changes.
            if (SubScreen_Helper.IsMultiDisplay)
            {
                this.bteSubScreen.Visibility = Visibility.Visible;
            }
            else
            {
                this.bteSubScreen.Visibility = Visibility.Collapsed;
            }

            // Only side 1 rebuilds the shared static tables and the content menus, and side 2
            // hides them, so one copy exists. Each table is cleared first because Hashtable.Add
            // throws on a key that is already present.
            if (numFileSide == 1)
            {
                filmTrainingPath_HashTable.Clear();
                this.menuTraining.Items.Clear();

                menuEvaluationPath_HashTable.Clear();
                this.menuEvaluation.Items.Clear();

                menuCoursePath_HashTable.Clear();
                this.menuCourse.Items.Clear();
                menuCoursePath_ID_HashTable.Clear();

                // Content comes from a subfolder named after the two-letter culture code; with
                // Spanish, for example, the folder is HpgTrainingFolder + "\\es".
                string TrainingFolder = HpgSettings.HpgTrainingFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                this.chargeMenuContent(this.menuTraining, TrainingFolder, filmTrainingPath_HashTable, new RoutedEventHandler(this.newFilmItem_Click));

                string EvalutionFolder = HpgSettings.HpgEvaluationFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                this.chargeMenuContent(this.menuEvaluation, EvalutionFolder, menuEvaluationPath_HashTable, new RoutedEventHandler(this.newEvaluationItem_Click));

                string CourseFolder = HpgSettings.HpgCourseFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                // Course leaves get no click handler. Folders with a Course.xml instead get a
                // start entry and their items from ChargeCourseContent.
                this.chargeMenuContent(this.menuCourse, CourseFolder, menuCoursePath_HashTable, null);
                this.menuCourse.Visibility = Visibility.Visible;
            }
            else
            {
                this.menuTraining.Visibility = Visibility.Collapsed;
                this.menuEvaluation.Visibility = Visibility.Collapsed;
                this.menuCourse.Visibility = Visibility.Collapsed;
            }
            // The measure menu is built on both sides, unlike the content menus.
            refresh_MenuMeasure();
            // An empty menu is disabled. A non-empty one keeps the enabled state it has from XAML.
            if (this.menuEvaluation.Items.Count == 0)
                this.menuEvaluation.IsEnabled = false;

            if (this.menuTraining.Items.Count == 0)
                this.menuTraining.IsEnabled = false;

            //Si no hay medida que hacer no se activa el menú de medida
            if (this.menuMeasure.Items.Count == 0)
                this.menuMeasure.IsEnabled = false;

            // The course menu is also disabled when activating the main window returns false, even
            // if the menu has items.
            if (this.menuCourse.Items.Count == 0 || MainWindow.myMainWindows.Activate() == false)
                this.menuCourse.IsEnabled = false;

            // Only the Manual folder is checked here; menuManual_Click checks for the
            // language-specific PDF itself.
            if (!Directory.Exists(HpgSettings.HpgExecuteFolder + "\\Manual"))
                this.menuManual.IsEnabled = false;

            // When TAKCooperation is enabled, the distance adjustment item is removed from view on
            // both sides.
            if (TAKCooperation.IsEnabled)
            {
                this.menuAjusteDistancia.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Walks the subfolders of Folder depth first. A subfolder becomes a leaf when it has no
        /// subfolders, or when any of its subfolder paths contains "RoMC"; otherwise it becomes a
        /// submenu and the method recurses with the key chain extended. Each leaf is stored in
        /// menuPath_HashTable and used as the item Name. For example, Folder\\Knee\\Flexion as a
        /// leaf gets key and Name "Knee_Flexion". A missing Folder clears MenuParent.
        /// </summary>
        public void chargeMenuContent(MenuItem MenuParent, string Folder, Hashtable menuPath_HashTable, RoutedEventHandler myClickEvent, string menuNameChain = "")
        {
            //Item color
            BrushConverter bc = new BrushConverter();
            // One border brush is shared by every top-level item built in this call.
            System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc.ConvertFromString("#FFD3D2D2");

            if (Directory.Exists(Folder))
            {
                string[] FoldersInFolder = Directory.GetDirectories(Folder);
                foreach (string folder in FoldersInFolder)
                {

                    // Each subfolder is handled in its own try, so a failure is logged and the
                    // remaining folders still load. Possible failures include an unreadable
                    // Course.xml, a duplicate key, or a Name that WPF rejects as an identifier.
                    try
                    {
                        MenuCourseXml courseXml = null;
                        // Course.xml is looked for in every content folder, not only in course
                        // folders; its presence changes both the header and the leaf handling
                        // below.
                        if (System.IO.File.Exists(folder + "\\Course.xml"))
                        {
                            courseXml = new MenuCourseXml(folder + "\\Course.xml");
                        }

                        MenuItem newItem = new MenuItem();
                        char sep = '\\';
                        // Takes the text after the last backslash, so "C:\\T\\es\\Knee" gives
                        // "Knee".
                        string folderName = folder.Substring(folder.LastIndexOf(sep) + 1);

                        // Only folders with a Course.xml get a Name at this point. The header
                        // prefers CourseName and falls back to the folder name when CourseName is
                        // empty.
                        if (courseXml != null)
                        {
                            newItem.Name = folderName;
                            newItem.Header = courseXml == null || courseXml.courseInfo.CourseName == "" ? newItem.Name : courseXml.courseInfo.CourseName;
                        }
                        else
                        {
                            newItem.Header = folderName;
                        }

                        newItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        newItem.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

                        newItem.BorderBrush = BorderBrush;
                        newItem.BorderThickness = new Thickness(0.5);

                        // The item is added before the leaf or submenu decision, so a folder that
                        // fails later still appears in the menu, without a click handler.
                        MenuParent.Items.Add(newItem);

                        string[] insideFolders = Directory.GetDirectories(folder);
                        // Contains runs on each full subfolder path. If the path above already
                        // contains "RoMC", every subfolder that has children is also treated as a
                        // leaf.
                        if (insideFolders.Count() == 0 || insideFolders.Any(s => s.Contains("RoMC")))
                        {
                            if (menuNameChain == "")
                            {
                                newItem.Name = folderName;
                                // A second leaf with the same key makes Add throw. The first path
                                // stays in the table, and the second item remains in the menu with
                                // no handler.
                                menuPath_HashTable.Add(folderName, folder);
                            }
                            else
                            {
                                newItem.Name = menuNameChain + "_" + folderName;
                                menuPath_HashTable.Add(menuNameChain + "_" + folderName, folder);
                            }

                            try
                            {
                                // Folders with an empty CourseID are not indexed. The empty catch
                                // lets a repeated ID keep its first folder without stopping the
                                // load.
                                if (courseXml != null && courseXml.courseInfo.CourseID != "")
                                {
                                    menuCoursePath_ID_HashTable.Add(courseXml.courseInfo.CourseID, folder);
                                }
                            }
                            catch { }
                            //Añadir subMenú si el directorio tiene archivo de configuración de Course
                            string[] filesInFolder = Directory.GetFiles(folder);
                            // This is an exact match against the GetFiles output.
                            // ChargeCourseContent reads the path from menuCoursePath_HashTable
                            // under newItem.Name, so this branch resolves only while the course
                            // table is the one being filled.
                            if (filesInFolder.Contains(folder + "\\Course.xml"))
                            {
                                //Dentro de este directorio hay mediciones de tipo curso
                                ChargeCourseContent(newItem);
                            }
                            else
                            {
                                // A null myClickEvent, as used for the course menu, leaves the
                                // leaf without a handler.
                                if (myClickEvent != null)
                                    newItem.Click += myClickEvent;
                            }
                            
                        }
                        else
                        {
                            // Recurses with newItem as the parent; the key chain starts with this
                            // folder's name at the first level.
                            if (menuNameChain == "")
                            {
                                chargeMenuContent(newItem, folder, menuPath_HashTable, myClickEvent, folderName);
                            }
                            else
                            {
                                // Deeper levels append "_" + folderName, so Folder\\A\\B\\C yields
                                // the chain "A_B" for C's level.
                                chargeMenuContent(newItem, folder, menuPath_HashTable, myClickEvent, menuNameChain + "_" + folderName);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                    }
                    
                }
            }
            else
            {
                // A missing content folder leaves this menu empty.
                MenuParent.Items.Clear();
            }
        }

        /// <summary>
        /// Opens a single CourseSetting window. The static myCourseSetting blocks a second one, and
        /// Page_Unloaded closes it and resets it. The window spans twice menu 1's width and the
        /// view zone plus menu height, and its top-left corner sits on menu 1.
        /// </summary>
        private void newMenuItem_SettingCourse_Click(object sender, RoutedEventArgs e)
        {
            if (CourseSetting.myCourseSetting != null)
                return;

            CourseSetting.myCourseSetting = new CourseSetting();
            CourseSetting.myCourseSetting.Height = WorkSpace.ViewZone_HeightSize + WorkSpace.workSpace_View_Menu1.ActualHeight;
            CourseSetting.myCourseSetting.Width = WorkSpace.workSpace_View_Menu1.ActualWidth * 2;
            Point rec = WorkSpace.workSpace_View_Menu1.PointToScreen(new Point(0, 0));
            CourseSetting.myCourseSetting.Top = rec.Y;
            CourseSetting.myCourseSetting.Left = rec.X;
            CourseSetting.myCourseSetting.WindowStartupLocation = WindowStartupLocation.Manual;
            CourseSetting.myCourseSetting.Owner = MainWindow.myMainWindows;
            CourseSetting.myCourseSetting.Show();
        }

        /// <summary>
        /// The getter reads IsEnabled directly, so it must run on the UI thread. The setter does
        /// nothing when the menu is empty or a course is executing; otherwise it applies
        /// synchronously through Invoke.
        /// </summary>
        public bool trainingMenuActive
        {
            get
            {
                return this.menuTraining.IsEnabled;
            }

            set
            {
                if (this.menuTraining.Items.Count > 0 && CourseExecuteHelper.courseExecuteActive == false)
                {
                    this.menuTraining.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.menuTraining.IsEnabled = value;
                    }));
                }
            }
        }

        /// <summary>
        /// Enabling needs items, no course execution, and no training mode; disabling always
        /// applies. Nothing happens when the state already matches. The getter reads without the
        /// dispatcher.
        /// </summary>
        public bool CourseMenuActive
        {
            get
            {
                return this.menuCourse.IsEnabled;
            }

            set
            {
                this.menuCourse.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    if (this.menuCourse.IsEnabled != value)
                    {
                        if (value == true)
                        {
                            if (this.menuCourse.Items.Count > 0 && CourseExecuteHelper.courseExecuteActive == false && !WorkSpace.trainingMode)
                            {
                                this.menuCourse.IsEnabled = true;
                            }
                        }
                        else
                        {
                            this.menuCourse.IsEnabled = false;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Here "active" means the Print item is Visible, not that it is enabled. Both accessors
        /// use Invoke, which is synchronous, so returnValue is set before the getter returns.
        /// </summary>
        public bool printMenuActive
        {
            get
            {
                bool returnValue = false;
                this.menuFile_Print.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    if (this.menuFile_Print.Visibility == System.Windows.Visibility.Visible)
                    {
                        returnValue = true;
                    }
                    else
                    {
                        returnValue = false;
                    }
                }));
                return returnValue;
            }
            set
            {
                this.menuFile_Print.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    if (value)
                    {
                        this.menuFile_Print.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.menuFile_Print.Visibility = Visibility.Collapsed;
                    }
                }));
            }
        }

        /// <summary>
        /// Adds course content under parentItem from its Course.xml: first a start entry, only when
        /// the course has items, then one display-only entry per course item, grouped into submenus
        /// by their SubMenu value. The path comes from menuCoursePath_HashTable under
        /// parentItem.Name, so the course must already be registered there.
        /// </summary>
        private void ChargeCourseContent(MenuItem parentItem)
        {
            string courseConfigFile = menuCoursePath_HashTable[parentItem.Name].ToString() + "\\Course.xml";
            if (File.Exists(courseConfigFile))
            {
                MenuCourseXml courseXml = new MenuCourseXml(courseConfigFile);
                //Comprobar si tengo una medición de evaluation para añadir
                if (courseXml.courseInfo.CourseItems.Count > 0)
                {

                    MenuItem newMenuItem_SettingCourse = new MenuItem();
                    newMenuItem_SettingCourse.Header = Application.Current.TryFindResource("MenuCourse_Start").ToString();
                    // The start entry takes the course key as its Name; CourseExecute_Click passes
                    // that Name to CourseExecute.
                    newMenuItem_SettingCourse.Name = parentItem.Name;

                    newMenuItem_SettingCourse.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 48, 48, 48));

                    newMenuItem_SettingCourse.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

                    BrushConverter bc_Item = new BrushConverter();
                    System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc_Item.ConvertFromString("#FFD3D2D2");
                    newMenuItem_SettingCourse.BorderBrush = BorderBrush;
                    newMenuItem_SettingCourse.BorderThickness = new Thickness(0.5);

                    newMenuItem_SettingCourse.Click += new RoutedEventHandler(this.CourseExecute_Click);
                    parentItem.Items.Add(newMenuItem_SettingCourse);
                }
                // Items are appended in Course.xml order. Items sharing a SubMenu value end up
                // under one submenu, created the first time that value appears.
                for (int i = 0; i < courseXml.courseInfo.CourseItems.Count; i++)
                {
                    // Defaults to the course entry itself; it is replaced by a submenu's Items
                    // when SubMenu is set.
                    ItemCollection curr_Parent_Item = parentItem.Items;

                    MenuItem newItem = new MenuItem();
                    // An empty Header falls back to the item's Name as the visible text.
                    if(courseXml.courseInfo.CourseItems[i].Header != "")
                    {
                        newItem.Header = courseXml.courseInfo.CourseItems[i].Header;
                    }
                    else
                    {
                        newItem.Header = courseXml.courseInfo.CourseItems[i].Name;
                    }
                    
                    if (courseXml.courseInfo.CourseItems[i].SubMenu != "")
                    {
                        //Comprobar si existe ya el submenu
                        int _submenu_index = courseXml.courseInfo.CourseItems[i].Shearch_SubMenu_In_MenuList(parentItem.Items);
                        if (_submenu_index == -1)
                        {
                            //Si no hay un subMenu lo añado y le añado el actual this.
                            MenuItem newSubMenu = new MenuItem();
                            newSubMenu.Header = courseXml.courseInfo.CourseItems[i].SubMenu;
                            newSubMenu.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                            newSubMenu.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

                            //Item color
                            newSubMenu.FontSize = 7f;
                            BrushConverter bc_Item = new BrushConverter();
                            System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc_Item.ConvertFromString("#FFD3D2D2");
                            newSubMenu.BorderBrush = BorderBrush;
                            newSubMenu.BorderThickness = new Thickness(0.5);

                            // ItemCollection.Add returns the new index, so _submenu_index points
                            // at the created submenu without a second search.
                            _submenu_index = parentItem.Items.Add(newSubMenu);
                        }

                        curr_Parent_Item = ((MenuItem)parentItem.Items[_submenu_index]).Items;
                    }

                    // Setting Name to a value that is not a valid identifier throws. The exception
                    // propagates to chargeMenuContent's per-folder catch, which stops the rest of
                    // this course.
                    newItem.Name = courseXml.courseInfo.CourseItems[i].Name;
                    newItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    newItem.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

                    //Item color
                    newItem.FontSize = 7f;
                    BrushConverter bc = new BrushConverter();
                    System.Windows.Media.Brush ItemBorderBrush = (System.Windows.Media.Brush)bc.ConvertFromString("#FFD3D2D2");
                    newItem.BorderBrush = ItemBorderBrush;
                    newItem.BorderThickness = new Thickness(0.5);


                    // The five known types are made display-only with IsHitTestVisible false; an
                    // item of any other type keeps default hit-testing. With ShowTypeFile true, a
                    // "Training" item "Squat" reads as the FileKinectDataType resource text, a
                    // space, and "Squat".
                    if (courseXml.courseInfo.CourseItems[i].Type == "Evaluation")
                    {
                        if(courseXml.courseInfo.ShowTypeFile == true)
                        {
                            newItem.Header = Application.Current.TryFindResource("FileEvaluationType").ToString() + " " + newItem.Header;
                        }
                        else
                        {
                            newItem.Header = newItem.Header;
                        }

                        newItem.IsHitTestVisible = false;
                    }
                    else if (courseXml.courseInfo.CourseItems[i].Type == "Training")
                    {
                        if (courseXml.courseInfo.ShowTypeFile == true)
                        {
                            newItem.Header = Application.Current.TryFindResource("FileKinectDataType").ToString() + " " + newItem.Header;
                        }
                        else
                        {
                            newItem.Header = newItem.Header;
                        }

                        newItem.IsHitTestVisible = false;
                    }
                    else if (courseXml.courseInfo.CourseItems[i].Type == "Evaluation-Training")
                    {
                        if (courseXml.courseInfo.ShowTypeFile == true)
                        {
                            newItem.Header = Application.Current.TryFindResource("FileRangeOfMotionType").ToString() + " " + newItem.Header;
                        }
                        else
                        {
                            newItem.Header = newItem.Header;
                        }
                        newItem.IsHitTestVisible = false;
                    }
                    else if (courseXml.courseInfo.CourseItems[i].Type == "Evaluation-Vas-Training")
                    {
                        // VAS rows always get a DeepSkyBlue background and the fixed "VAS "
                        // prefix, regardless of ShowTypeFile.
                        newItem.Background = System.Windows.Media.Brushes.DeepSkyBlue;
                        newItem.Header = "VAS" + " " + newItem.Header;
                        newItem.IsHitTestVisible = false;
                    }
                    else if (courseXml.courseInfo.CourseItems[i].Type == "CheckBefore-Training")
                    {
                        // CheckBefore rows are only highlighted; their header stays unprefixed.
                        newItem.Background = System.Windows.Media.Brushes.DeepSkyBlue;
                        newItem.Header = newItem.Header;
                        newItem.IsHitTestVisible = false;
                    }

                    curr_Parent_Item.Add(newItem);
                }
            }
        }

        /// <summary>
        /// The clicked item's Name is the table key. A missing key shows an error box and plays
        /// nothing.
        /// </summary>
        private void newFilmItem_Click(object sender, RoutedEventArgs e)
        {
            string path;
            try
            {
                path = filmTrainingPath_HashTable[(e.Source as MenuItem).Name].ToString();
            }
            catch
            {
                MessageBox.Show(MainWindow.myMainWindows, "Training " + (e.Source as MenuItem).Name + " not exist", "ERROR!");
                return;
            }
     
            this.sendTrainingFilmPlay((e.Source as MenuItem).Name, path);
        }

        /// <summary>
        /// Both accessors go through Invoke, so they work from other threads. Unlike the training
        /// and course setters, this one has no item-count or course check.
        /// </summary>
        public bool EvaluationMenuActive
        {
            get
            {
                bool menuEvaluationState = false;
                this.menuEvaluation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    menuEvaluationState = this.menuEvaluation.IsEnabled;
                }));

                return menuEvaluationState;
            }

            set
            {
                this.menuEvaluation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.menuEvaluation.IsEnabled = value;
                }));
            }
        }

        /// <summary>
        /// Opens a new Evaluation window for the clicked key. It is placed under menu 2, the right
        /// side, at the view zone height, made movable to the right, and recorded in
        /// openedEvaluationList.
        /// </summary>
        private void newEvaluationItem_Click(object sender, RoutedEventArgs e)
        {
            //Ventana de evaluaciones

            string pathEvaluation;
            try
            {
                pathEvaluation = menuEvaluationPath_HashTable[(e.Source as MenuItem).Name].ToString();
            }
            catch
            {
                MessageBox.Show(MainWindow.myMainWindows, "Evaluation.xml " + (e.Source as MenuItem).Name + " not exist", "ERROR!");
                return;
            }

            Evaluation newEvaluation = new Evaluation(pathEvaluation, (e.Source as MenuItem).Name);

            if (newEvaluation == null)
            {
                MessageBox.Show(MainWindow.myMainWindows, "Evaluation.xml " + (e.Source as MenuItem).Name + " not exist", "ERROR!");
                return;
            }

            newEvaluation.Owner = MainWindow.myMainWindows;
            newEvaluation.Height = WorkSpace.ViewZone_HeightSize;
            newEvaluation.Width = WorkSpace.workSpace_View_Menu2.ActualWidth;
            Point rec = WorkSpace.workSpace_View_Menu2.PointToScreen(new Point(0, 0));
            // Uses menu 2's screen Y plus this page's height, so the window starts just below the
            // menu row.
            newEvaluation.Top = rec.Y + this.ActualHeight;
            newEvaluation.Left = rec.X;
            newEvaluation.SetIsMovable(true, Evaluation.SettingPosition.Right);
            newEvaluation.WindowStartupLocation = WindowStartupLocation.Manual;

            openedEvaluationList.Add(newEvaluation);
            newEvaluation.Show();
        }

        /// <summary>
        /// Rebuilds only the course menu and its two tables. The enabled state is left as it was.
        /// </summary>
        public void refresh_CourseMenu()
        {
            menuCoursePath_ID_HashTable.Clear();
            menuCoursePath_HashTable.Clear();
            this.menuCourse.Items.Clear();
            string CourseFolder = HpgSettings.HpgCourseFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            this.chargeMenuContent(this.menuCourse, CourseFolder, menuCoursePath_HashTable, null);
        }

        /// <summary>
        /// Rebuilds every menu for the current culture and then derives the enabled state from item
        /// counts. The one exception is training, which is enabled only if activating the main
        /// window succeeds and otherwise keeps its state. Unlike the constructor, this runs on
        /// whichever side calls it.
        /// </summary>
        public void refresh_MenuLanguage()
        {
            refresh_MenuMeasure();
            filmTrainingPath_HashTable.Clear();
            this.menuTraining.Items.Clear();

            menuEvaluationPath_HashTable.Clear();
            this.menuEvaluation.Items.Clear();

            menuCoursePath_HashTable.Clear();
            this.menuCourse.Items.Clear();
            menuCoursePath_ID_HashTable.Clear();
   
            string TrainingFolder = HpgSettings.HpgTrainingFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            this.chargeMenuContent(this.menuTraining, TrainingFolder, filmTrainingPath_HashTable, new RoutedEventHandler(this.newFilmItem_Click));

            string EvalutionFolder = HpgSettings.HpgEvaluationFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            this.chargeMenuContent(this.menuEvaluation, EvalutionFolder, menuEvaluationPath_HashTable, new RoutedEventHandler(this.newEvaluationItem_Click));

            string CourseFolder = HpgSettings.HpgCourseFolder + "\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            this.chargeMenuContent(this.menuCourse, CourseFolder, menuCoursePath_HashTable, null);

            if (this.menuEvaluation.Items.Count == 0)
                this.menuEvaluation.IsEnabled = false;
            else
                this.menuEvaluation.IsEnabled = true;

            if (this.menuTraining.Items.Count == 0)
                this.menuTraining.IsEnabled = false;
            else if (MainWindow.myMainWindows.Activate() == true)
                this.menuTraining.IsEnabled = true;

            //Si no hay medida que hacer no se activa el menú de medida
            if (this.menuMeasure.Items.Count == 0)
                this.menuMeasure.IsEnabled = false;
            else
                this.menuMeasure.IsEnabled = true;

            if (this.menuCourse.Items.Count == 0)
                this.menuCourse.IsEnabled = false;
            else
                this.menuCourse.IsEnabled = true;
        }

        /// <summary>
        /// Chooses the config by two-letter culture code. Any code other than ja, es, de or zh uses
        /// English, so "fr" uses MeasureMenuConfigEnglish. Folder entries are added before measure
        /// items, so folders appear first.
        /// </summary>
        public void refresh_MenuMeasure()
        {
            MeasureMenuConfig MeasureMenuConfig_curr_language = null;
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigJapanese;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigSpanish;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigGerman;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigChinese;
            else
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigEnglish;

            this.menuMeasure.Items.Clear();

            //Añadir menú de nivel 1
            for (int i = 0; i < MeasureMenuConfig_curr_language.MainMeasureMenu.SubMenuItemList.Count; i++)
            {
                MenuItem itemFolder = new MenuItem();
                itemFolder.Header = MeasureMenuConfig_curr_language.MainMeasureMenu.SubMenuItemList[i].MenuItemName;
                itemFolder.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                itemFolder.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

                //Item color
                BrushConverter bc = new BrushConverter();
                System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc.ConvertFromString("#FFD3D2D2");
                itemFolder.BorderBrush = BorderBrush;
                itemFolder.BorderThickness = new Thickness(0.5);

                // The folder is added to the menu before its children are built;
                // refresh_SubMenuMeasure_Bucle then fills it recursively.
                this.menuMeasure.Items.Add(itemFolder);

                refresh_SubMenuMeasure_Bucle(MeasureMenuConfig_curr_language.MainMeasureMenu.SubMenuItemList[i], itemFolder);
            }
            //Añadir menú de nivel 2
            for (int i = 0; i < MeasureMenuConfig_curr_language.MainMeasureMenu.MeasureItemList.Count; i++)
            {
                MenuItem itemMeasure = new MenuItem();
                itemMeasure.Header = MeasureMenuConfig_curr_language.MainMeasureMenu.MeasureItemList[i].MeasureItemName;
                //Se usa como tag el nombre de el fichero contenedor de la medición
                itemMeasure.Name = MeasureMenuConfig_curr_language.MainMeasureMenu.MeasureItemList[i].MeasureItemIdentify;
                // Hidden measures are collapsed rather than skipped. They still count in Items, so
                // a menu holding only hidden items stays enabled.
                if (MeasureMenuConfig_curr_language.MainMeasureMenu.MeasureItemList[i].Visible == false)
                {
                    itemMeasure.Visibility = System.Windows.Visibility.Collapsed;
                }

                itemMeasure.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                itemMeasure.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                //Item color
                BrushConverter bc_Item = new BrushConverter();
                System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc_Item.ConvertFromString("#FFD3D2D2");
                itemMeasure.BorderBrush = BorderBrush;
                itemMeasure.BorderThickness = new Thickness(0.5);
                itemMeasure.Click += new RoutedEventHandler(this.measureMenuClick);

                this.menuMeasure.Items.Add(itemMeasure);
            }
        }

        /// <summary>
        /// subMenu is a configuration node holding SubMenuItemList and MeasureItemList. Each level
        /// adds its folders first, recursing into each one, then its measure items with the click
        /// handler. Recursion stops at a node with no sub-menus.
        /// </summary>
        private void refresh_SubMenuMeasure_Bucle(Menu subMenu, MenuItem subMenuItem)
        {
            //Añadir menú de nivel 1
            for (int i = 0; i < subMenu.SubMenuItemList.Count; i++)
            {
                MenuItem itemFolder = new MenuItem();
                itemFolder.Header = subMenu.SubMenuItemList[i].MenuItemName;
                itemFolder.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                itemFolder.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

                //Item color
                BrushConverter bc = new BrushConverter();
                System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc.ConvertFromString("#FFD3D2D2");
                itemFolder.BorderBrush = BorderBrush;
                itemFolder.BorderThickness = new Thickness(0.5);

                subMenuItem.Items.Add(itemFolder);

                refresh_SubMenuMeasure_Bucle(subMenu.SubMenuItemList[i], itemFolder);
            }

            for (int i = 0; i < subMenu.MeasureItemList.Count; i++)
            {
                MenuItem itemMeasure = new MenuItem();
                itemMeasure.Header = subMenu.MeasureItemList[i].MeasureItemName;
                itemMeasure.Name = subMenu.MeasureItemList[i].MeasureItemIdentify;
                if (subMenu.MeasureItemList[i].Visible == false)
                {
                    itemMeasure.Visibility = System.Windows.Visibility.Collapsed;
                }

                itemMeasure.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                itemMeasure.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                //Item color
                BrushConverter bc = new BrushConverter();
                System.Windows.Media.Brush BorderBrush = (System.Windows.Media.Brush)bc.ConvertFromString("#FFD3D2D2");
                itemMeasure.BorderBrush = BorderBrush;
                itemMeasure.BorderThickness = new Thickness(0.5);
                itemMeasure.Click += new RoutedEventHandler(this.measureMenuClick);

                subMenuItem.Items.Add(itemMeasure);
            }
        }

        //Mediciones personalizadas
        private void measureMenuClick(object sender, RoutedEventArgs e)
        {
            MeasureMenuConfig MeasureMenuConfig_curr_language = null;
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigJapanese;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigSpanish;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigGerman;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh")
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigChinese;
            else
                MeasureMenuConfig_curr_language = WorkSpace.MeasureMenuConfigEnglish;

            MeasureItem measureItem;
            if ((e.Source as MenuItem).Name != "")
                measureItem = MeasureMenuConfig_curr_language.find((e.Source as MenuItem).Name.ToString());
            else
                measureItem = MeasureMenuConfig_curr_language.find((e.Source as MenuItem).Header.ToString());

            if (measureItem != null)
                this.sendMeasureItemTemplate(measureItem);
        }

        /// <summary>
        /// The same three-way routing appears in every view action. The live slot is chosen when
        /// this side shows LIVE or NOTHING and is not linked to a playing other side. Otherwise
        /// player 1 is chosen for side 1 unless it is linked as number 2, and for side 2 only when
        /// linked as number 1. Player 2 takes the rest. Example: side 2, LinkModo false,
        /// state_view2 PLAY gives screen2_Player2_Type.
        /// </summary>
        private void MenuView_Color_Click(object sender, RoutedEventArgs e)
        {
            if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY) && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NOTHING))
                        || (numFileSide == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY) && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NOTHING)))
            {
                if (numFileSide == 1) WorkSpace.screen1_Live_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                else if (numFileSide == 2) WorkSpace.screen2_Live_Type = WorkSpace.ScreenType.VIDEO_COLOR;
            }
            else if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)) || (numFileSide == 2 && WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1))
            {
                if (numFileSide == 1) WorkSpace.screen1_Player1_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                else if (numFileSide == 2) WorkSpace.screen2_Player1_Type = WorkSpace.ScreenType.VIDEO_COLOR;
            }
            else
            {
                if (numFileSide == 1) WorkSpace.screen1_Player2_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                else if (numFileSide == 2) WorkSpace.screen2_Player2_Type = WorkSpace.ScreenType.VIDEO_COLOR;
            }

            // Shared state is written before the event, so handlers read the new type.
            this.sendChangeToColor();

            // When a course result window is visible, a background thread waits 50 ms, then
            // activates and focuses that window again on its own dispatcher after the view change.
            if (CourseResult.CourseResultHelper.myCourseResult != null && CourseResult.CourseResultHelper.myCourseResult.Visibility == Visibility.Visible)
            {
                System.Threading.Thread aux_threat = new System.Threading.Thread(delegate ()
                {
                    System.Threading.Thread.Sleep(50);
                    CourseResult.CourseResultHelper.myCourseResult.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        CourseResult.CourseResultHelper.myCourseResult.Activate();
                        CourseResult.CourseResultHelper.myCourseResult.Focus();
                    }));
                });

                aux_threat.SetApartmentState(ApartmentState.STA);
                aux_threat.Start();
            }
        }

        /// <summary>
        /// Same routing as MenuView_Color_Click, storing _3D.
        /// </summary>
        private void MenuView_3D_Click(object sender, RoutedEventArgs e)
        {
            if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY) && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NOTHING))
                        || (numFileSide == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY) && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NOTHING)))
            {
                if (numFileSide == 1) WorkSpace.screen1_Live_Type = WorkSpace.ScreenType._3D;
                else if (numFileSide == 2) WorkSpace.screen2_Live_Type = WorkSpace.ScreenType._3D;
            }
            else if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)) || (numFileSide == 2 && WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1))
            {
                if (numFileSide == 1) WorkSpace.screen1_Player1_Type = WorkSpace.ScreenType._3D;
                else if (numFileSide == 2) WorkSpace.screen2_Player1_Type = WorkSpace.ScreenType._3D;
            }
            else
            {
                if (numFileSide == 1) WorkSpace.screen1_Player2_Type = WorkSpace.ScreenType._3D;
                else if (numFileSide == 2) WorkSpace.screen2_Player2_Type = WorkSpace.ScreenType._3D;
            }
            this.sendChangeTo3D(0, 0, false);

            if (CourseResult.CourseResultHelper.myCourseResult != null && CourseResult.CourseResultHelper.myCourseResult.Visibility == Visibility.Visible)
            {
                System.Threading.Thread aux_threat = new System.Threading.Thread(delegate ()
                {
                    System.Threading.Thread.Sleep(50);
                    CourseResult.CourseResultHelper.myCourseResult.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        CourseResult.CourseResultHelper.myCourseResult.Activate();
                        CourseResult.CourseResultHelper.myCourseResult.Focus();
                    }));
                });

                aux_threat.Start();
            }
        }

        /// <summary>
        /// Same routing as MenuView_Color_Click, storing DEPTH_COLOR.
        /// </summary>
        private void menuDepthVideo_Click(object sender, RoutedEventArgs e)
        {
            if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY) && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NOTHING))
                        || (numFileSide == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY) && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NOTHING)))
            {
                if (numFileSide == 1) WorkSpace.screen1_Live_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                else if (numFileSide == 2) WorkSpace.screen2_Live_Type = WorkSpace.ScreenType.DEPTH_COLOR;
            }
            else if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)) || (numFileSide == 2 && WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1))
            {
                if (numFileSide == 1) WorkSpace.screen1_Player1_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                else if (numFileSide == 2) WorkSpace.screen2_Player1_Type = WorkSpace.ScreenType.DEPTH_COLOR;
            }
            else
            {
                if (numFileSide == 1) WorkSpace.screen1_Player2_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                else if (numFileSide == 2) WorkSpace.screen2_Player2_Type = WorkSpace.ScreenType.DEPTH_COLOR;
            }
            this.sendChangeToDepth();

            if (CourseResult.CourseResultHelper.myCourseResult != null && CourseResult.CourseResultHelper.myCourseResult.Visibility == Visibility.Visible)
            {
                System.Threading.Thread aux_threat = new System.Threading.Thread(delegate ()
                {
                    System.Threading.Thread.Sleep(50);
                    CourseResult.CourseResultHelper.myCourseResult.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        CourseResult.CourseResultHelper.myCourseResult.Activate();
                        CourseResult.CourseResultHelper.myCourseResult.Focus();
                    }));
                });

                aux_threat.Start();
            }
        }

        /// <summary>
        /// Does nothing while the View menu is disabled. Otherwise it cycles the type in the slot
        /// chosen by the shared routing, VIDEO_COLOR to DEPTH_COLOR to _3D and back to VIDEO_COLOR,
        /// and raises the matching event. A value outside these three matches no case, so nothing
        /// changes and no event fires, though the focus thread below still starts.
        /// </summary>
        public void ChangeView()
        {
            if (this.menuView.IsEnabled == false)
                return;

            if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY) && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NOTHING))
                        || (numFileSide == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY) && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NOTHING)))
            {
                if (numFileSide == 1)
                {
                    switch (WorkSpace.screen1_Live_Type)
                    {
                        case WorkSpace.ScreenType.VIDEO_COLOR:
                            WorkSpace.screen1_Live_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                            this.sendChangeToDepth();
                            break;

                        case WorkSpace.ScreenType._3D:
                            WorkSpace.screen1_Live_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                            this.sendChangeToColor();
                            break;

                        case WorkSpace.ScreenType.DEPTH_COLOR:
                            WorkSpace.screen1_Live_Type = WorkSpace.ScreenType._3D;
                            this.sendChangeTo3D(0, 0, false);
                            break;
                    }
                }
                else if (numFileSide == 2)
                {
                    switch (WorkSpace.screen2_Live_Type)
                    {
                        case WorkSpace.ScreenType.VIDEO_COLOR:
                            WorkSpace.screen2_Live_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                            this.sendChangeToDepth();
                            break;

                        case WorkSpace.ScreenType._3D:
                            WorkSpace.screen2_Live_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                            this.sendChangeToColor();
                            break;

                        case WorkSpace.ScreenType.DEPTH_COLOR:
                            WorkSpace.screen2_Live_Type = WorkSpace.ScreenType._3D;
                            this.sendChangeTo3D(0, 0, false);
                            break;
                    }
                }
            }
            else if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)) || (numFileSide == 2 && WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1))
            {
                if (numFileSide == 1)
                {
                    switch (WorkSpace.screen1_Player1_Type)
                    {
                        case WorkSpace.ScreenType.VIDEO_COLOR:
                            WorkSpace.screen1_Player1_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                            this.sendChangeToDepth();
                            break;

                        case WorkSpace.ScreenType._3D:
                            WorkSpace.screen1_Player1_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                            this.sendChangeToColor();
                            break;

                        case WorkSpace.ScreenType.DEPTH_COLOR:
                            WorkSpace.screen1_Player1_Type = WorkSpace.ScreenType._3D;
                            this.sendChangeTo3D(0, 0, false);
                            break;
                    }
                }
                else if (numFileSide == 2)
                {
                    switch (WorkSpace.screen2_Player1_Type)
                    {
                        case WorkSpace.ScreenType.VIDEO_COLOR:
                            WorkSpace.screen2_Player1_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                            this.sendChangeToDepth();
                            break;

                        case WorkSpace.ScreenType._3D:
                            WorkSpace.screen2_Player1_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                            this.sendChangeToColor();
                            break;

                        case WorkSpace.ScreenType.DEPTH_COLOR:
                            WorkSpace.screen2_Player1_Type = WorkSpace.ScreenType._3D;
                            this.sendChangeTo3D(0, 0, false);
                            break;
                    }
                }
            }
            else
            {
                if (numFileSide == 1)
                {
                    switch (WorkSpace.screen1_Player2_Type)
                    {
                        case WorkSpace.ScreenType.VIDEO_COLOR:
                            WorkSpace.screen1_Player2_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                            this.sendChangeToDepth();
                            break;

                        case WorkSpace.ScreenType._3D:
                            WorkSpace.screen1_Player2_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                            this.sendChangeToColor();
                            break;

                        case WorkSpace.ScreenType.DEPTH_COLOR:
                            WorkSpace.screen1_Player2_Type = WorkSpace.ScreenType._3D;
                            this.sendChangeTo3D(0, 0, false);
                            break;
                    }
                }
                else if (numFileSide == 2)
                {
                    switch (WorkSpace.screen2_Player2_Type)
                    {
                        case WorkSpace.ScreenType.VIDEO_COLOR:
                            WorkSpace.screen2_Player2_Type = WorkSpace.ScreenType.DEPTH_COLOR;
                            this.sendChangeToDepth();
                            break;

                        case WorkSpace.ScreenType._3D:
                            WorkSpace.screen2_Player2_Type = WorkSpace.ScreenType.VIDEO_COLOR;
                            this.sendChangeToColor();
                            break;

                        case WorkSpace.ScreenType.DEPTH_COLOR:
                            WorkSpace.screen2_Player2_Type = WorkSpace.ScreenType._3D;
                            this.sendChangeTo3D(0, 0, false);
                            break;
                    }
                }
            }

            if (CourseResult.CourseResultHelper.myCourseResult != null && CourseResult.CourseResultHelper.myCourseResult.Visibility == Visibility.Visible)
            {
                System.Threading.Thread aux_threat = new System.Threading.Thread(delegate ()
                {
                    System.Threading.Thread.Sleep(50);
                    CourseResult.CourseResultHelper.myCourseResult.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        CourseResult.CourseResultHelper.myCourseResult.Activate();
                        CourseResult.CourseResultHelper.myCourseResult.Focus();
                    }));
                });

                aux_threat.Start();
            }
        }

        /// <summary>
        /// Opens the file chooser next to this menu and wires both of its callbacks. A second click
        /// while the chooser is pending does nothing.
        /// </summary>
        private void menuFile_Click(object sender, RoutedEventArgs e)
        {
            //Abrir ventana de opciones
            if (fileChooseWindow == null)
            {
                if (WorkSpace.trainingMode)
                {
                    // In training mode the chooser also gets the side 1 play file name in
                    // brackets, so "Squat" becomes "[Squat]".
                    fileChooseWindow = new FileChoose(numFileSide, "[" + WorkSpace.playFileName1 + "]");
                }
                else
                {
                    fileChooseWindow = new FileChoose(numFileSide);
                }

                fileChooseWindow.sendFileChoosen += new FileChoose.FileChoosen(this.fileChooseWindow_sendFileChoosen);
                fileChooseWindow.sendEvaluationChoosen += new FileChoose.EvaluationChoosen(this.fileChooseWindow_sendEvaluationChoosen);

                // The height leaves room for two menu rows plus 30: with a main window of 1000 and
                // a menu of 40, the height is 1000 - 110 = 890.
                fileChooseWindow.Height = MainWindow.myMainWindows.ActualHeight - (this.ActualHeight * 2 + 30);
                fileChooseWindow.Width = this.ActualWidth;
                Point rec = this.PointToScreen(new Point(0, 0));
                fileChooseWindow.Top = rec.Y;
                fileChooseWindow.Left = rec.X;
                fileChooseWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                fileChooseWindow.Owner = MainWindow.myMainWindows;
                fileChooseWindow.Show();
            }
        }


        /// <summary>
        /// Public entry that opens an evaluation result file exactly as if the chooser had picked
        /// it.
        /// </summary>
        public void ShowEvaluationFile(string fileName, string subfolder_CourseName = "")
        {
            fileChooseWindow_sendEvaluationChoosen(fileName, subfolder_CourseName);
        }
        /// <summary>
        /// Opens an Evaluation window filled from a result file. It finds the evaluation definition
        /// by the file name's prefix and places the window under this menu on this side.
        /// </summary>
        private void fileChooseWindow_sendEvaluationChoosen(string fileName, string subfolder_CourseName = "")
        {
            if (CourseResult.CourseResultHelper.MODO_COURSE_RESULT && numFileSide == 1)
            {
                // Side 1 switches to real time first and then closes the course result.
                this.sendChangeToRealTime();
                CourseResult.CourseResultHelper.Close_CourseResult();
            }

            fileChooseWindow = null;
            
            Evaluation newEvaluation;

            // The evaluation name is the file name up to the first '-': "D:\\res\\Gait-01.xml"
            // gives "Gait". A name without '-' is used whole.
            string[] aux = fileName.Split('\\');
            string nameEvaluationFile = aux[aux.Length - 1];
            string nameEvaluation = nameEvaluationFile.Split('-')[0];

            if (menuEvaluationPath_HashTable.Contains(nameEvaluation))
            {
                string pathEvaluation = menuEvaluationPath_HashTable[nameEvaluation].ToString();
                newEvaluation = new Evaluation(pathEvaluation, nameEvaluation);
            }
            else
            {
                // An evaluation with no matching definition is still opened, with a null path.
                newEvaluation = new Evaluation(null, nameEvaluation);
            }

            newEvaluation.Owner = MainWindow.myMainWindows;
            newEvaluation.Height = WorkSpace.ViewZone_HeightSize;
            newEvaluation.Width = this.ActualWidth;
            Point rec = this.PointToScreen(new Point(0, 0));
            newEvaluation.Top = rec.Y + this.ActualHeight;
            newEvaluation.Left = rec.X;
            newEvaluation.WindowStartupLocation = WindowStartupLocation.Manual;

            // The side 1 window is movable to the left and the side 2 window to the right.
            if (numFileSide == 1)
                newEvaluation.SetIsMovable(true, Evaluation.SettingPosition.Left);
            else
                newEvaluation.SetIsMovable(true, Evaluation.SettingPosition.Right);

            // Fill gets the course subfolder only when one was given, with false as its second
            // argument.
            if (subfolder_CourseName != "")
            {
                newEvaluation.Fill(fileName, false, subfolder_CourseName);
            }
            else
            {
                newEvaluation.Fill(fileName);
            }

            openedEvaluationList.Add(newEvaluation);
            newEvaluation.Show();
        }

        /// <summary>
        /// fileChooseWindow is cleared before anything else, so the File menu can reopen the
        /// chooser even when it returns null to cancel.
        /// </summary>
        private void fileChooseWindow_sendFileChoosen(String fileName, string subfolder_CourseName = "")
        {
            fileChooseWindow = null;
            if (fileName != null)
            {
                if (CourseResult.CourseResultHelper.MODO_COURSE_RESULT && numFileSide == 1)
                {
                    CourseResult.CourseResultHelper.Close_CourseResult();
                }

                if (subfolder_CourseName != "")
                {
                    sendPlayFileSlected(fileName, subfolder_CourseName);
                    return;
                }
                sendPlayFileSlected(fileName);
            }
        }

        /// <summary>
        /// Same order as Force_SendChangeToRealTime without the enable check: on side 1 the course
        /// result closes, then the real-time event is raised.
        /// </summary>
        private void menuFile_Kinect_Click(object sender, RoutedEventArgs e)
        {
            if (CourseResult.CourseResultHelper.MODO_COURSE_RESULT && numFileSide == 1)
            {
                CourseResult.CourseResultHelper.Close_CourseResult();
            }
            this.sendChangeToRealTime();
        }

        /// <summary>
        /// Builds the CSV export window for this side's open file and current start and end frames,
        /// placed below the menu.
        /// </summary>
        private void menuCSV_Create_Click(object sender, RoutedEventArgs e)
        {
            CSV_Create CSV_creator;
            if (numFileSide == 1)
            {
                CSV_creator = new CSV_Create(numFileSide, fileOpenName, WorkSpace.workSpace_playerControl1.startFrame, WorkSpace.workSpace_playerControl1.endFrame);
            }
            else
            {
                CSV_creator = new CSV_Create(numFileSide, fileOpenName, WorkSpace.workSpace_playerControl2.startFrame, WorkSpace.workSpace_playerControl2.endFrame);
            }


            // With a main window height H and a menu height h, the height is H - H/7*2 - h + 12:
            // for H = 1050 and h = 30, 1050 - 300 - 30 + 12 = 732.
            CSV_creator.Height = MainWindow.myMainWindows.ActualHeight - (MainWindow.myMainWindows.ActualHeight / 7 * 2) - (this.ActualHeight) + 12;
            CSV_creator.Width = this.ActualWidth;
            Point rec = this.PointToScreen(new Point(0, 0));
            CSV_creator.Top = rec.Y + this.ActualHeight * 2 - 6;
            CSV_creator.Left = rec.X;
            CSV_creator.WindowStartupLocation = WindowStartupLocation.Manual;
            CSV_creator.Owner = MainWindow.myMainWindows;

            // This side is made the main player before the window appears.
            this.sendMakeMeMainPlay();

            CSV_creator.Show();
        }

        /// <summary>
        /// Converts this side's color recording, then replays it. During the conversion the main
        /// window is disabled, the view is switched to real time, and the sensor is closed.
        /// </summary>
        private void menuVideoEncoding_Click(object sender, RoutedEventArgs e)
        {
            // Refuses unless both views hold something.
            if(WorkSpace.state_view1 == WorkSpace.State.NOTHING || WorkSpace.state_view2 == WorkSpace.State.NOTHING)
            {
                System.Windows.MessageBox.Show((String)Application.Current.FindResource("NotPossibleCompress"));
                return;
            }

            string kcFileOpenName = this.fileOpenName;

            // fileOpenName is treated as a folder, and the first 21 characters of its last segment
            // name the .kc file inside it. For "D:\\d\\ABCDEFGHIJKLMNOPQRSTUV" the file is
            // "D:\\d\\ABCDEFGHIJKLMNOPQRSTUV\\Kinect-Color-ABCDEFGHIJKLMNOPQRSTU.kc". The last
            // segment needs at least 21 characters, or Substring throws.
            String kcFileOpenName_FileName = kcFileOpenName.Substring(kcFileOpenName.LastIndexOf('\\') + 1, 21);
            String kcFile = System.IO.Path.Combine(kcFileOpenName, ("Kinect-Color-" + kcFileOpenName_FileName + ".kc"));

            // The path is captured before the real-time switch so that the completion handler
            // replays this same file even if fileOpenName changes meanwhile.
            String fileOpenName_aux = this.fileOpenName;

            // Shutdown order: disable input, leave playback, close the sensor, then hide both
            // record controls.
            MainWindow.myMainWindows.IsEnabled = false;
            this.sendChangeToRealTime();
            MainWindow.MyKinectDrive.Close();
            if (WorkSpace.workSpace_RecordControl1 != null)
                WorkSpace.workSpace_RecordControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    WorkSpace.workSpace_RecordControl1.Visibility = Visibility.Hidden;
                }));
            if (WorkSpace.workSpace_RecordControl2 != null)
                WorkSpace.workSpace_RecordControl2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    WorkSpace.workSpace_RecordControl2.Visibility = Visibility.Hidden;
                }));

            BodyFile.kcTokv_Theora_ConverterThread(kcFile, null);
            VideoConvertProgressHandler videoConvertProgressHandler = new VideoConvertProgressHandler();
            videoConvertProgressHandler.Start();

            // On completion, work moves to the UI dispatcher, which re-enables the window, replays
            // the captured file and reopens the sensor with Open(false).
            videoConvertProgressHandler.sendConverterFinish += new VideoConvertProgressHandler.ConverterFinish(() =>
            {
                MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    MainWindow.myMainWindows.IsEnabled = true;
                    this.sendPlayFileSlected(fileOpenName_aux);
                    MainWindow.MyKinectDrive.Open(false);
                }));
            });
        }

        /// <summary>
        /// Opens a modal print window spanning both menus, placed below menu 1. The _printDialog
        /// guard makes a repeated call, such as one from Force_Print, return at once while it is
        /// open.
        /// </summary>
        private void menuPrint_Click(object sender, RoutedEventArgs e)
        {            
            if (_printDialog != null)
                return;

            _printDialog = new PrintDialog(numFileSide);
            _printDialog.Height = WorkSpace.ViewZone_HeightSize;
            _printDialog.Width = WorkSpace.workSpace_View_Menu1.ActualWidth * 2;
            Point rec = WorkSpace.workSpace_View_Menu1.PointToScreen(new Point(0, 0));            
            _printDialog.Top = rec.Y + WorkSpace.workSpace_View_Menu1.ActualHeight;
            _printDialog.Left = rec.X;
            _printDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            _printDialog.Owner = MainWindow.myMainWindows;
            // Closed resets _printDialog so that the next click can open a new window.
            _printDialog.Closed += PrintDialog_Closed;
            _printDialog.ShowDialog();
        }

        private void PrintDialog_Closed(object sender, EventArgs e)
        {
            _printDialog = null;
        }

        /// <summary>
        /// Closes every window this menu may have opened. Each group has its own try, so a failure
        /// in one is logged and the others still close.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if(this.fileChooseWindow != null)
            {
                this.fileChooseWindow.Close();
            }

            try
            {
                foreach (var evaluation in openedEvaluationList)
                {
                    if (evaluation != null)
                        evaluation.Close();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }


            try
            {
                if (CourseSetting.myCourseSetting != null)
                {
                    CourseSetting.myCourseSetting.Close();
                    CourseSetting.myCourseSetting = null;
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }           

            try
            {
                Setting_MeasureDistant.Close_Win();
            }
            catch
            {

            }
        }

        /// <summary>
        /// The start entry's Name is the course key set in ChargeCourseContent.
        /// </summary>
        private void CourseExecute_Click(object sender, RoutedEventArgs e)
        {
            CourseResult.CourseExecuteHelper.CourseExecute((e.Source as MenuItem).Name);
        }

        /// <summary>
        /// Opens the manual for the current language through the shell. If that language's PDF is
        /// missing, nothing happens.
        /// </summary>
        private void menuManual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (File.Exists(HpgSettings.HpgExecuteFolder + "\\Manual\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "\\Manual.pdf"))
                {
                    System.Diagnostics.Process.Start(HpgSettings.HpgExecuteFolder + "\\Manual\\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "\\Manual.pdf");
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// True locks File, Training, Evaluation, Course, View and Measure. False restores the
        /// first four only when no course is executing, while View and Measure are always restored.
        /// Restoring ignores item counts, except for Measure. The change is queued with
        /// BeginInvoke.
        /// </summary>
        public void MenuForTraining_MP4(bool activate)
        {
            this.menu.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                if (activate)
                {
                    this.menuFile.IsEnabled = false;
                    this.menuTraining.IsEnabled = false;
                    this.menuEvaluation.IsEnabled = false;
                    this.menuCourse.IsEnabled = false;
                    this.menuView.IsEnabled = false;
                    Change_MenuMeasure_IsEnable(false);
                }
                else
                {
                    if (CourseExecuteHelper.courseExecuteActive == false)
                    {
                        this.menuFile.IsEnabled = true;
                        this.menuTraining.IsEnabled = true;
                        this.menuEvaluation.IsEnabled = true;
                        this.menuCourse.IsEnabled = true;
                    }
                    this.menuView.IsEnabled = true;
                    Change_MenuMeasure_IsEnable(true);
                }
            }));
        }

        /// <summary>
        /// Same as MenuForTraining_MP4 except that the View menu is left untouched in both
        /// directions.
        /// </summary>
        public void MenuForTraining_AkiraData(bool activate)
        {
            this.menu.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                if (activate)
                {
                    this.menuFile.IsEnabled = false;
                    this.menuTraining.IsEnabled = false;
                    Change_MenuMeasure_IsEnable(false);
                    this.menuEvaluation.IsEnabled = false;
                    this.menuCourse.IsEnabled = false;
                }
                else
                {
                    if (CourseExecuteHelper.courseExecuteActive == false)
                    {
                        this.menuFile.IsEnabled = true;
                        this.menuTraining.IsEnabled = true;
                        this.menuEvaluation.IsEnabled = true;
                        this.menuCourse.IsEnabled = true;
                    }
                    Change_MenuMeasure_IsEnable(true);
                }
            }));
        }

        public void Change_MenuMeasure_IsEnable(bool isEnable)
        {
            // Enabled only when requested and the menu has at least one item, hidden ones
            // included.
            this.menuMeasure.IsEnabled = isEnable && !this.menuMeasure.Items.IsEmpty ? true : false;
        }

        /// <summary>
        /// PLY export request flags. menuPLY_Create_Click stores PLY_savePath and then sets exactly
        /// one flag, which the code rendering that view picks up; nothing here clears them.
        /// </summary>
        public static bool PLYExport_Live = false;
        public static bool PLYExport_Play1 = false;
        public static bool PLYExport_Play2 = false;
        public static string PLY_savePath = "";
        /// <summary>
        /// Asks for a PLY file name and raises the export flag for the view this side shows. The
        /// shared routing gives 0 for live, 1 for player 1 and 2 for player 2.
        /// </summary>
        private void menuPLY_Create_Click(object sender, RoutedEventArgs e)
        {
            int _type;
            //0 LIVE
            //1 Player1
            //2 Player2
            if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY) && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NOTHING))
                        || (numFileSide == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY) && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NOTHING)))
            {
                _type = 0;
            }
            else if ((numFileSide == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2)) || (numFileSide == 2 && WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1))
            {
                _type = 1;
            }
            else
            {
                _type = 2;
            }

            System.Windows.Forms.SaveFileDialog savefile = new System.Windows.Forms.SaveFileDialog();
            savefile.Filter = "PLY File|*.ply";
            savefile.Title = "Export to PLY";

            if (_type == 0)
            {
                
                string _name;

                // Live names use the current time, giving "MMVAKIRA-Ply-" + patient code +
                // "-yyyyMMdd-HH-mm-ss-fffLIVE.ply"; note that no dash precedes LIVE.
                String _hour = DateTime.Now.ToString("HH-mm-ss-fff", CultureInfo.CurrentUICulture.DateTimeFormat);
                String _day = DateTime.Now.ToString("yyyyMMdd", CultureInfo.CurrentUICulture.DateTimeFormat);
                String _daytime = _day + "-" + _hour;

                _name = "MMVAKIRA-Ply-" + WorkSpace.myPatient.Code + "-" + _daytime + "LIVE.ply";

                savefile.FileName = _name;
            }
            else if (_type == 1)
            {

                string _name;

                // The code is the first 21 characters of the played file name, so that name needs
                // at least 21 characters.
                string _filename = WorkSpace.workSpace_playerControl1.FileName.Substring(WorkSpace.workSpace_playerControl1.FileName.LastIndexOf('\\') + 1);
                string _code = _filename.Substring(0, 21);
                // IndexOf == 0 means the comment starts with the tag. Such snapshots get
                // "-3DFIGURE"; other files get the current frame number.
                if (WorkSpace.playFileComment1.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                {
                    _name = "MMVAKIRA-Ply-" + WorkSpace.myPatient.Code + "-"+ _code + "-3DFIGURE.ply";
                }
                else
                {
                    _name = "MMVAKIRA-Ply-" + WorkSpace.myPatient.Code + "-" + _code + "-" + WorkSpace.workSpace_playerControl1.NumFrame.ToString() + ".ply";
                }

                savefile.FileName = _name;
            }
            else
            {
                string _name;

                string _filename = WorkSpace.workSpace_playerControl2.FileName.Substring(WorkSpace.workSpace_playerControl2.FileName.LastIndexOf('\\') + 1);
                string _code = _filename.Substring(0, 21);
                if (WorkSpace.playFileComment2.IndexOf("[SNAPSHOT-3DFIGURE]", 0) == 0)
                {
                    _name = "MMVAKIRA-Ply-" + WorkSpace.myPatient.Code + "-" + _code + "-3DFIGURE.ply";
                }
                else
                {
                    _name = "MMVAKIRA-Ply-" + WorkSpace.myPatient.Code + "-" + _code + "-" + WorkSpace.workSpace_playerControl2.NumFrame.ToString() + ".ply";
                }

                savefile.FileName = _name;
            }
            

            if (savefile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (savefile.FileName != "")
                {
                    try
                    {
                        // A name without ".ply" at its last dot gets ".ply" appended. The check is
                        // case-sensitive, so "scan.txt" becomes "scan.txt.ply" and "scan.PLY"
                        // becomes "scan.PLY.ply".
                        int index = savefile.FileName.LastIndexOf(".");
                        if (index == -1)
                            savefile.FileName += ".ply";
                        else if (savefile.FileName.Substring(index) != ".ply")
                            savefile.FileName += ".ply";
                    }
                    catch
                    {
                        savefile.FileName += ".ply";
                    }

                    // The path is stored before the flag, so a reader that sees the flag also
                    // finds the path.
                    PLY_savePath = savefile.FileName;

                    if (_type == 0)
                    {
                        PLYExport_Live = true;
                    }
                    else if (_type == 1)
                    {
                        PLYExport_Play1 = true;
                    }
                    else
                    {
                        PLYExport_Play2 = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the File menu is clicked, to decide whether Print shows. Print is hidden when
        /// this side is linked to the other (side 1 with numLinkModo 2, side 2 with 1). Otherwise
        /// it shows if the sensor is active or this side has a player control.
        /// </summary>
        private void mainMenuFile_Click(object sender, RoutedEventArgs e)
        {
            if (numFileSide == 1)
            {
                if (WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 2)
                {
                    this.printMenuActive = false;
                    return;
                }

                if (MainWindow.MyKinectDrive.Active() == true || WorkSpace.workSpace_playerControl1 != null)
                {
                    this.printMenuActive = true;
                }
                else
                {
                    this.printMenuActive = false;
                }
            }
            else
            {
                if (WorkSpace.LinkModo == true && WorkSpace.numLinkModo == 1)
                {
                    this.printMenuActive = false;
                    return;
                }

                if (MainWindow.MyKinectDrive.Active() == true || WorkSpace.workSpace_playerControl2 != null)
                {
                    this.printMenuActive = true;
                }
                else
                {
                    this.printMenuActive = false;
                }
            }
        }

        /// <summary>
        /// Opens at most one distance setting window, tracked by Setting_MeasureDistant.myWindow.
        /// </summary>
        private void menuAjusteDistancia_Click(object sender, RoutedEventArgs e)
        {
            if (Setting_MeasureDistant.myWindow == null)
            {
                Setting_MeasureDistant setting_MeasureDistant = new Setting_MeasureDistant();
                setting_MeasureDistant.Owner = MainWindow.myMainWindows;
                setting_MeasureDistant.Show();
            }
        }

        /// <summary>
        /// Toggles whether this side's view is sent to the sub screen and swaps the button icon to
        /// match. The toggle still runs after the button is hidden for a lost second display.
        /// </summary>
        private void bteSubScreen_Click(object sender, RoutedEventArgs e)
        {
            if (!SubScreen_Helper.IsMultiDisplay)
            {
                this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.bteSubScreen.Visibility = Visibility.Collapsed;
                }));
            }

            if (numFileSide == 1)
            {
                if (SubScreen_Helper.IsSendScreen1 == true)
                {
                    SubScreen_Helper.IsSendScreen1 = false;

                    this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }));
                }
                else
                {
                    SubScreen_Helper.IsSendScreen1 = true;
                    this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen_Activated.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }));
                }
            }
            else
            {
                if (SubScreen_Helper.IsSendScreen2 == true)
                {
                    SubScreen_Helper.IsSendScreen2 = false;
                    this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }));
                }
                else
                {
                    SubScreen_Helper.IsSendScreen2 = true;
                    this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen_Activated.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }));
                }
            }
        }

        /// <summary>
        /// Opens a modal frame-mark print window with the same size and place as the print window,
        /// without the single-instance guard.
        /// </summary>
        private void menuFile_PrintMark_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog_FrameMark printDialog_FrameMark = new PrintDialog_FrameMark(numFileSide);
            printDialog_FrameMark.Height = WorkSpace.ViewZone_HeightSize;
            printDialog_FrameMark.Width = WorkSpace.workSpace_View_Menu1.ActualWidth * 2;
            Point rec = WorkSpace.workSpace_View_Menu1.PointToScreen(new Point(0, 0));
            printDialog_FrameMark.Top = rec.Y + WorkSpace.workSpace_View_Menu1.ActualHeight;
            printDialog_FrameMark.Left = rec.X;
            printDialog_FrameMark.WindowStartupLocation = WindowStartupLocation.Manual;
            printDialog_FrameMark.Owner = MainWindow.myMainWindows;
            printDialog_FrameMark.ShowDialog();
        }

        /// <summary>
        /// Prints only when the Print item is visible and the File menu is enabled. The click
        /// handler runs on the page's dispatcher with null arguments, which it does not use.
        /// </summary>
        public void Force_Print()
        {
            if (printMenuActive == true && this.menuFile.IsEnabled == true)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.menuPrint_Click(null, null);
                }));
            }               
        }

        /// <summary>
        /// Sets this side's send flag and icon directly, without toggling. On a single display it
        /// does nothing.
        /// </summary>
        public void ShowSubScreen(bool active)
        {
            if (SubScreen_Helper.IsMultiDisplay == true)
            {
                if (numFileSide == 1)
                {
                    SubScreen_Helper.IsSendScreen1 = active;
                    if (SubScreen_Helper.IsSendScreen1)
                    {
                        this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen_Activated.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }));
                    }
                    else
                    {
                        this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }));
                    }
                }
                else
                {
                    SubScreen_Helper.IsSendScreen2 = active;
                    if (SubScreen_Helper.IsSendScreen2)
                    {
                        this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen_Activated.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }));
                    }
                    else
                    {
                        this.bteSubScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            this.imageSubScreen.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.SubScreen.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }));
                    }
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
