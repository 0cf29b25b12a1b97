/*
 * Shows a WPF window that lists the recorded measurement folders of the patient in
 * WorkSpace.myPatient and lets the user open one, edit or play its comment, or move it in and out
 * of the gomi view. refreshDataGrid scans the local test folder, or a public table, plus matching
 * folders on USB drives. It fills fileListTableOriginal with every row and fileListTable with the
 * filtered rows bound to the grid, and dataGrid_patientList_Reeload later rebuilds the filtered
 * list from the full one. Mouse-down handlers set one-shot flags that the next SelectionChanged
 * reads to pick its action: audio playback, comment editing, or opening the folder through
 * GetFolderContent. Opening raises sendFileChoosen or sendEvaluationChoosen, or builds a course
 * context menu. Two instances can be open at once, kept in File1 and File2, and each refreshes the
 * other after a change.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRABEVEL.Properties;
using System.Windows.Interop;
using DRABEVEL.CourseResult;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace DRABEVEL
{
  /// <summary>
  /// FileChoose.xaml の相互作用ロジック
  /// </summary>
  public partial class FileChoose : Window
  {
    /// <summary>
    /// Subscribers receive the chosen path and, for course entries, a course subfolder name that
    /// defaults to empty; fileName is null when the window closes with nothing opened.
    /// </summary>
    public delegate void FileChoosen(string fileName, string subfolder_CourseName = "");
    public delegate void EvaluationChoosen(string fileName, string subfolder_CourseName = "");

    /// <summary>
    /// These are raised with no null check, so the owner must subscribe before the user can pick a
    /// row or press Close.
    /// </summary>
    public event FileChoosen sendFileChoosen;
    public event EvaluationChoosen sendEvaluationChoosen;

    /// <summary>
    /// A value of 1 registers this window as File1 and any other value as File2. It also decides
    /// which peer window gets refreshed and which CommentEdit open flag blocks editing; course
    /// menus are built only when it is 2.
    /// </summary>
    private byte num_menu;

    /// <summary>
    /// A substring that a row's full name or comment must contain, on top of the search text; an
    /// empty string applies no restriction.
    /// </summary>
    private String restriction = "";

    //リストのソート順
    ListSortDirection orderDirection = ListSortDirection.Descending;

    //ソートのキーとする列名
    String orderBy = "FileName_Full";

    /// <summary>
    /// Set once in Window_Loaded and written back to Columns[1] after every rebind, because
    /// resetting ItemsSource makes the grid generate its auto columns again at default width.
    /// </summary>
    double ComentColumnSize;
    /// <summary>
    /// Set when the test folder's parent name starts with "[PUBLIC". It makes ChargePatientFolder
    /// read entries from PublicFileInfo instead of the disk and disables the delete/restore menu
    /// item.
    /// </summary>
    bool isPublicUsb;

    /// <summary>
    /// fileListTable is the filtered subset bound to the grid. fileListTableOriginal holds every
    /// matching row, including "X"-prefixed ones. Both lists share the same row objects, so a flag
    /// set on a row in the original list shows in the grid after a rebind.
    /// </summary>
    List<fileListRow> fileListTable = new List<fileListRow>();
    List<fileListRow> fileListTableOriginal = new List<fileListRow>();
    /// <summary>
    /// The result of GetFolderContent for the last plainly selected row. Course menu items store an
    /// index into this list in their Name, so it must not change while that menu is open.
    /// </summary>
    List<FolderFile> folderContent;
    /// <summary>
    /// Reset to -1 on every selection change and set to the clicked folderContent index when a
    /// course measurement is opened from the menu.
    /// </summary>
    public static int File2SnapshotCourseItemIndex { get; private set; } = -1;

    private Audio audioPlay;
    /// <summary>
    /// Index into fileListTableOriginal of the row whose Comment.wav is playing, or -1 when nothing
    /// plays.
    /// </summary>
    private int isPlaying_ItemIndex = -1;

    /// <summary>
    /// Two row/colour pairs exist because right-clicks fill them alternately (selector) and menu
    /// unloads restore them alternately (selector2).
    /// </summary>
    private Brush originalRowColor;
    private DataGridRow selectedDataGridRow;
    private Brush originalRowColor2;
    private DataGridRow selectedDataGridRow2;

    /// <summary>
    /// When true, the grid shows only rows whose full name starts with "X", plain selection does
    /// nothing, and the context item restores instead of deleting.
    /// </summary>
    private bool gomiSelected;
    /// <summary>
    /// Built while the course context menu is filled and passed as the second event argument when a
    /// course entry is opened.
    /// </summary>
    private string courseNameSubfolder = "";

    /// <summary>
    /// Static handles to the open windows, set in the constructor and cleared on unload, used to
    /// refresh the other window after a file is opened, a comment is saved or a folder is renamed.
    /// </summary>
    public static FileChoose File1 = null;
    public static FileChoose File2 = null;

    /// <summary>
    /// The grid is filled from HpgSettings.HpgTestFolder before the instance is published in File1
    /// or File2.
    /// </summary>
    public FileChoose(byte num_menu, String restriction = "")
    {
      LogOut.WriteLine("ファイル選択画面　－　FileChoose.FileChoose()", LogOut.LogLevel.Normal);

      //init
      this.InitializeComponent();

      // With TAKCooperation enabled the vbxTrash element is collapsed, so the gomi view cannot be
      // entered from this window.
      if (TAKCooperation.IsEnabled)
      {
        this.vbxTrash.Visibility = Visibility.Collapsed;
      }

      MainWindow.ChargeDataBinding(this);
      this.restriction = restriction;

      this.num_menu = num_menu;
      this.refreshDataGrid(HpgSettings.HpgTestFolder);

      if (num_menu == 1)
      {
        File1 =  this;
      }
      else
      {
        File2 =  this;
      }
    }

    /// <summary>
    /// One entry found by GetFolderContent. path may name a folder or a file depending on type, and
    /// skip marks entries whose folder held only a SKIP item.
    /// </summary>
    public class FolderFile
    {
      public enum FileType
      {
        KinectData,
        Evaluation,
        FolderRomC,
        SKIP_KinectData,
      }

      public FileType type;
      public bool skip;
      public string path = "";
      public string name = "";
    }
    
    /// <summary>
    /// Unregisters this window from the static slot it took and stops any comment playback; a
    /// failure while stopping is only logged.
    /// </summary>
    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
      if(num_menu == 1)
      {
        File1 = null;
      }
      else
      {
        File2 = null;
      }

      if(this.audioPlay != null)
      {
        try
        {
          this.audioPlay.Play_Stop();
          this.audioPlay = null;
        }
        catch(Exception ex)
        {
          LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
        }
      }
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      LogOut.WriteLine("ファイル選択画面-閉じるボタン　－　FileChoose.btnClose_Click()", LogOut.LogLevel.Normal);
      // Closing reports null to the subscriber, the same signal used when a folder has nothing to
      // open.
      this.sendFileChoosen( null );
      this.Close();
    }

    /// <summary>
    /// Fits the grid to its viewbox and gives the comment column the width left after columns 0, 2,
    /// 3 and 4, the scrollbar and 2 pixels. For example, a 1000 wide grid with 600 for the other
    /// columns and a 17 pixel scrollbar gives 1000 - 600 - 17 - 2 = 381.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      this.dataGrid_FilesList.Height = this.dataGridViewbox.ActualHeight;
      this.dataGrid_FilesList.Width = this.dataGridViewbox.ActualWidth;

      //コメントのColumnサイズをセット
      double otherColumnSiz = dataGrid_FilesList.Columns[0].ActualWidth + dataGrid_FilesList.Columns[2].ActualWidth + dataGrid_FilesList.Columns[3].ActualWidth + dataGrid_FilesList.Columns[4].ActualWidth;
      this.ComentColumnSize = dataGrid_FilesList.ActualWidth - otherColumnSiz - SystemParameters.ScrollWidth - 2;
      dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;
    }

    /// <summary>
    /// Stored on each row: USB for rows found on removable drives or through a public folder, PC
    /// for rows from the local test folder.
    /// </summary>
    public enum TypeDevice
    {
      USB = 0,
      PC = 1
    }

    class fileListRow
    {
      public String FileName_Short { get; set; }    //「ファイル名」

      public String FileName_Full { get; set; }  //計測日

      public String Coment { get; set; }     //コメント
      public bool IsCommentEditabel { get; set; } // Comment editable or not
      public bool AudioComment_Exist { get; set; }
      public bool AudioComment_IsPlaying { get; set; }

      public String FileName_Path { get; set; }      //Path
      public TypeDevice SourceType { get; set; }
    }

    /// <summary>
    /// Rebuilds both row lists from storage, binds fileListTable, and reapplies the saved sort.
    /// X-prefixed rows are left out here, so callers in gomi mode follow with
    /// dataGrid_patientList_Reeload.
    /// </summary>
    private void refreshDataGrid(string activePatientFolderTest)
    {
      this.fileListTable.Clear();
      this.fileListTableOriginal.Clear();

      // Takes the last segment of the path's parent folder: for "D:\A\[PUBLIC k]\Test" that is
      // "[PUBLIC k]", which is longer than 7 characters and has the prefix, so it is used as the
      // public table key.
      if (Path.GetFileName(Path.GetDirectoryName(activePatientFolderTest)).Length > 7 && Path.GetFileName(Path.GetDirectoryName(activePatientFolderTest)).Substring(0, 7) == "[PUBLIC")
      {
        isPublicUsb = true;
        this.ChargePatientFolder(Path.GetFileName(Path.GetDirectoryName(activePatientFolderTest)), TypeDevice.USB);
        gomi.Visibility = System.Windows.Visibility.Hidden;
      }
      else
      {
        this.ChargePatientFolder(activePatientFolderTest, TypeDevice.PC);

        // Each drive reported by DiskUSB_Device is checked for DRABEVEL\<user
        // name>\Subject\<patient code>\Test; an exception on one drive is swallowed so the
        // remaining drives are still scanned.
        foreach (System.IO.DriveInfo di in DiskUSB_Device.GetDrivesInfo())
        {
          try
          {
            if (System.IO.Directory.Exists(di.RootDirectory + @"DRABEVEL\" + Environment.UserName + @"\Subject\" + WorkSpace.myPatient.Code + @"\Test"))
            {
              this.ChargePatientFolder(di.RootDirectory + @"DRABEVEL\" + Environment.UserName + @"\Subject\" + WorkSpace.myPatient.Code + @"\Test", TypeDevice.USB);
            }
          }
          catch { }
        }
      }
      
      // orderBy and orderDirection start as FileName_Full descending and are updated by
      // dataGrid_FilesList_Sorting, so the user's last sort survives every rebuild.
      dataGrid_FilesList.ItemsSource = this.fileListTable;
      ICollectionView view = CollectionViewSource.GetDefaultView(dataGrid_FilesList.ItemsSource);
      view.SortDescriptions.Clear();
      view.SortDescriptions.Add(new SortDescription(orderBy, orderDirection));
      view.Refresh();
    }

    /// <summary>
    /// Turns the entries of one test folder into rows: only folders whose name has the current body
    /// file version tag become rows, and each row reads its comment files from disk.
    /// </summary>
    private void ChargePatientFolder(string activePatientFolderTest, TypeDevice sourceDevice)
    {
      string RomCString = ".RoMC";

      string[] activePatientFolders;

      // For a public folder the entry list comes from PublicFileInfo.PublicTable_General keyed by
      // the folder name; otherwise it is every file and folder directly under the path.
      if (isPublicUsb)
      {
        activePatientFolders = PublicFileInfo.PublicTable_General[activePatientFolderTest].ToArray();
      }
      else
      {
        activePatientFolders = Directory.GetFileSystemEntries(activePatientFolderTest);
      }

      for (int i = 0; i < activePatientFolders.Length; i++)
      {
        // haba is the text after the last backslash, or the whole entry if there is none.
        string haba = activePatientFolders[i].Substring(activePatientFolders[i].LastIndexOf('\\') + 1);
        // Names starting with "M" are skipped; the rest must contain "V" + BodyFile.Version +
        // ".RoMC", so with version 3 only names containing "V3.RoMC" become rows.
        if (!haba.StartsWith("M"))
        {
          if (haba.ToString().Contains("V" + BodyFile.Version.ToString() + RomCString))
          {
            //リストに表示する項目を作る
            fileListRow fileList = new fileListRow();

            fileList.FileName_Full = activePatientFolders[i].Substring(activePatientFolders[i].LastIndexOf('\\') + 1);
            if (isPublicUsb)
            {
              // Public entries are relative, so the third space-separated token of the public
              // folder name is joined with ":\" in front of each entry to form its path.
              fileList.FileName_Path = activePatientFolderTest.Split(' ')[2] + @":\" + activePatientFolders[i];
            }
            else
            {
              fileList.FileName_Path = activePatientFolders[i];
            }
            // FileName_Short is 14 characters taken after an optional leading "X", so a folder
            // shows the same short text before and after it is moved into the gomi view; names
            // must be long enough for this.
            if (fileList.FileName_Full.StartsWith("X"))
            {
              fileList.FileName_Short = fileList.FileName_Full.Substring(1, 14);
            }
            else
            {
              fileList.FileName_Short = fileList.FileName_Full.Substring(0, 14);
            }

            // A row whose path is open in either workspace view gets its comment marked as not
            // editable.
            if (fileList.FileName_Path == WorkSpace.workSpace_View_Menu1.fileOpenName || fileList.FileName_Path == WorkSpace.workSpace_View_Menu2.fileOpenName)
            {
              fileList.IsCommentEditabel = false;
            }
            else
            {
              fileList.IsCommentEditabel = true;
            }

            // The audio comment icon depends only on whether Comment.wav exists in the row's
            // folder.
            if(File.Exists(fileList.FileName_Path + @"\Comment.wav"))
            {
              fileList.AudioComment_Exist = true;
            }
            else
            {
              fileList.AudioComment_Exist = false;
            }
            
            fileList.AudioComment_IsPlaying = false;

            // Only the first line of Comment.txt is shown; a missing file, an empty file or a read
            // error all give an empty comment.
            string read;
            try
            {
              if( File.Exists( fileList.FileName_Path + @"\Comment.txt" ) )
              {
                using (TextReader tr = new StreamReader(fileList.FileName_Path + @"\Comment.txt"))
                {
                  read = tr.ReadLine();
                }

                if( read == null )
                {
                  read = "";
                }
              }
              else
              {
                read = "";
              }
            }
            catch( Exception ex )
            {
              LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
              read = "";
            }
            fileList.Coment = read;

            fileList.SourceType = sourceDevice;

            // X-prefixed rows never enter the displayed list here, but every row goes into
            // fileListTableOriginal so the gomi view and later filters can still find it.
            if( !(fileList.FileName_Full.StartsWith("X")) )
            {
              // This reduces to: restriction is empty, or the full name or the comment contains
              // it.
              if ((restriction != "" && (fileList.FileName_Full.Contains(restriction) || fileList.Coment.Contains(restriction))) || restriction == "")
              {
                this.fileListTable.Add(fileList);
              }
            }

            this.fileListTableOriginal.Add(fileList);
          }
        }
      }
    }

    /// <summary>
    /// Lists a folder's entries in sorted order and classifies them by suffix: evaluation CSVs, .kb
    /// data files, SKIP markers, and .RoMC subfolders. Each subfolder is read recursively and kept
    /// only when it yields exactly one entry, which then stands for the whole subfolder. Entries
    /// with other suffixes are ignored.
    /// </summary>
    public static List<FolderFile> GetFolderContent(String folderPath)
    {
      List<FolderFile> content = new List<FolderFile>();
      String[] files = Directory.GetFileSystemEntries(folderPath);

      //Array中身をソート
      Array.Sort(files);

      foreach (string file in files)
      {
        // The display name is the evaluation resource text followed by the file name up to its
        // first '-', so "abc-1_question.csv" gives the resource text plus "abc".
        if (file.EndsWith("_question.csv"))
        {
          FolderFile evaluationFile = new FolderFile();
          evaluationFile.type = FolderFile.FileType.Evaluation;
          evaluationFile.path = file;
          string[] wordSplit = file.Split('\\');
          evaluationFile.name = Application.Current.TryFindResource("FileEvaluationType").ToString() + wordSplit[wordSplit.Length - 1].Split('-')[0];
          content.Add(evaluationFile);
        }
        else if (file.EndsWith(".kb"))
        {
          string[] wordSplit = file.Split('\\');
          // .kb files whose name starts with Kinect-Body2D or Kinect-BodyDepth are not listed;
          // every other .kb file counts as Kinect data.
          if (!wordSplit[wordSplit.Length - 1].StartsWith("Kinect-Body2D") && !wordSplit[wordSplit.Length - 1].StartsWith("Kinect-BodyDepth"))
          {
            FolderFile kinectDataFile = new FolderFile();
            kinectDataFile.type = FolderFile.FileType.KinectData;
            kinectDataFile.path = file;
            kinectDataFile.name = Application.Current.TryFindResource("FileKinectDataType").ToString();
            content.Add(kinectDataFile);
          }
        }
        else if (file.EndsWith("SKIP"))
        {
          FolderFile kinectDataSkipFile = new FolderFile();
          kinectDataSkipFile.type = FolderFile.FileType.SKIP_KinectData;
          kinectDataSkipFile.path = file;
          kinectDataSkipFile.name = Application.Current.TryFindResource("FileKinectDataType").ToString();
          content.Add(kinectDataSkipFile);
        }
        else if (file.EndsWith(".RoMC"))
        {
          FolderFile folderFile = new FolderFile();
          folderFile.type = FolderFile.FileType.FolderRomC;
          List<FolderFile> child = GetFolderContent(file);
          if (child.Count == 1)
          {
            string read;
            try
            {
              // Comment.txt is opened without an existence check; a missing file lands in the
              // catch and gives an empty comment.
              using (TextReader tr = new StreamReader(file + @"\Comment.txt"))
              {
                read = tr.ReadLine();
              }

              if( read == null )
              {
                read = "";
              }
            }
            catch( Exception ex)
            {
              LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
              read = "";
            }
            

            // For Kinect data and SKIP entries the path is the subfolder itself, while for an
            // evaluation it is the CSV file inside it; a non-empty comment replaces the child's
            // name after the type text.
            if (child[0].type == FolderFile.FileType.KinectData)
            {
              folderFile.path = file;
              if( read != "" )
              {
                folderFile.name = Application.Current.TryFindResource("FileKinectDataType").ToString() + " " + read;
              }
              else
              {
                folderFile.name = child[0].name;
              }
            }
            else if (child[0].type == FolderFile.FileType.Evaluation)
            {
              folderFile.path = child[0].path;
              if (read != "")
              {
                folderFile.name = Application.Current.TryFindResource("FileEvaluationType").ToString() + " " + read;
              }
              else
              {
                folderFile.name = child[0].name;
              }
            }
            else if (child[0].type == FolderFile.FileType.SKIP_KinectData)
            {
              folderFile.path = file;
              if (read != "")
              {
                folderFile.name = Application.Current.TryFindResource("FileKinectDataType").ToString() + " " + read;
              }
              else
              {
                folderFile.name = child[0].name;
              }
              // A skip entry is shown in the menu in the not-done colour and gets no click
              // handler.
              folderFile.skip = true;
            }
            content.Add(folderFile);
          }
        }
      }
      return content;
    }
    
    /// <summary>
    /// Each keystroke rebuilds the displayed list from the full list.
    /// </summary>
    private void textSearch_TextChanged( object sender, TextChangedEventArgs e )
    {
      this.dataGrid_patientList_Reeload(textSearch.Text);
      this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;
    }

    /// <summary>
    /// Rebuilds fileListTable from fileListTableOriginal. Normally it keeps rows without the "X"
    /// prefix that match both the filter and restriction; in gomi mode it keeps only X-prefixed
    /// rows and ignores restriction. An empty filter matches every row, because every string
    /// contains "".
    /// </summary>
    private void dataGrid_patientList_Reeload(string filter)
    {
      this.fileListTable.Clear();
      
      foreach(fileListRow myPatient in this.fileListTableOriginal)
      {
        if(!this.gomiSelected)
        {
          if( !(myPatient.FileName_Full.StartsWith("X")) )
          {
            if((myPatient.FileName_Full.Contains(filter) || myPatient.Coment.Contains(filter)) && (restriction == "" || myPatient.FileName_Full.Contains(restriction) || myPatient.Coment.Contains(restriction)))
            {
              this.fileListTable.Add(myPatient);
            }
          }
        }
        else
        {
          if( myPatient.FileName_Full.StartsWith("X") )
          {
            if(myPatient.FileName_Full.Contains(filter) || myPatient.Coment.Contains(filter))
            {
              this.fileListTable.Add(myPatient);
            }
          }
        }
      }

      // The source is set to null and back because a plain List raises no change notifications, so
      // the grid only sees the new contents through a fresh binding.
      this.dataGrid_FilesList.ItemsSource = null;
      this.dataGrid_FilesList.ItemsSource = this.fileListTable;
      ICollectionView view = CollectionViewSource.GetDefaultView(dataGrid_FilesList.ItemsSource);
      view.SortDescriptions.Clear();
      view.SortDescriptions.Add(new SortDescription(orderBy, orderDirection));
      view.Refresh();
    }

    /// <summary>
    /// Hides the helper columns and replaces the date and comment headers with localized resource
    /// text; FileName_Path and SourceType keep their generated columns.
    /// </summary>
    private void dataGrid_patientList_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
      if(e.Column.Header.ToString() == "FileName_Full")
      {
        e.Column.Visibility = System.Windows.Visibility.Collapsed;
      }
      else if(e.Column.Header.ToString() == "FileName_Short")
      {
        e.Column.Header = Application.Current.FindResource("FileChoose_Date").ToString();
      }
      else if(e.Column.Header.ToString() == "Coment")
      {
        e.Column.Header = Application.Current.FindResource("FileChoose_CommentHeader").ToString();
      }
      else if(e.Column.Header.ToString() == "IsCommentEditabel")
      {
        e.Column.Visibility = System.Windows.Visibility.Collapsed;
      }
      else if(e.Column.Header.ToString() == "AudioComment_Exist")
      {
        e.Column.Visibility = System.Windows.Visibility.Collapsed;
      }
      else if (e.Column.Header.ToString() == "AudioComment_IsPlaying")
      {
        e.Column.Visibility = System.Windows.Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Chooses its action from flags set by the row image mouse-down handlers, which run before the
    /// selection changes: toggle audio, edit the comment, ignore in gomi mode, or open the selected
    /// folder.
    /// </summary>
    private void dataGrid_FilesList_SelectionChanged( object sender , SelectionChangedEventArgs e )
    {
      // Clearing the context menu here keeps a course menu built for an earlier row from opening
      // on a later click.
      File2SnapshotCourseItemIndex = -1;
      this.dataGrid_FilesList.ContextMenu = null;

      if ((fileListRow)this.dataGrid_FilesList.SelectedItem == null)
      {
        return;
      }

      string selected = ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Path;

      if( this.audioPlayClick )
      {
        LogOut.WriteLine("ファイル選択画面-録音選択「" + ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Path + "」　－　FileChoose.dataGrid_FilesList_SelectionChanged()", LogOut.LogLevel.Normal);

        // The row is looked up in the full list by full name, because isPlaying_ItemIndex and the
        // playing flag refer to positions in fileListTableOriginal rather than in the displayed
        // list.
        int itemIndex = this.fileListTableOriginal.FindIndex(x => x.FileName_Full.Contains(((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Full));

        // Clicking the row that is playing stops it. Clicking another row stops the current sound
        // first, marks the new row, rebinds so the icon updates, and then starts Comment.wav.
        if( this.fileListTableOriginal[itemIndex].AudioComment_IsPlaying )
        {
          try
          {
            this.audioPlay.Play_Stop();
            this.audioPlay = null;
          }
          catch(Exception ex)
          {
            LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
          }
          this.fileListTableOriginal[this.isPlaying_ItemIndex].AudioComment_IsPlaying = false;
          this.isPlaying_ItemIndex = -1;

          dataGrid_patientList_Reeload(this.textSearch.Text);
          this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;
        }
        else
        {
          if( this.isPlaying_ItemIndex != -1 )
          {
            try
            {
              this.audioPlay.Play_Stop();
              this.audioPlay = null;
            }
            catch(Exception ex)
            {
              LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
            }
            this.fileListTableOriginal[this.isPlaying_ItemIndex].AudioComment_IsPlaying = false;
            this.isPlaying_ItemIndex = -1;
          }
          this.isPlaying_ItemIndex = itemIndex;
          this.fileListTableOriginal[itemIndex].AudioComment_IsPlaying = true;

          dataGrid_patientList_Reeload(this.textSearch.Text);
          this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;

          try
          {
            this.audioPlay = new Audio();
            this.audioPlay.Play_Start( this.fileListTableOriginal[itemIndex].FileName_Path + @"\Comment.wav", false );
            // The finish handler resets the playing flag and the index when the sound ends by
            // itself.
            this.audioPlay.Event_PlayFinished += AudioPlay_Event_PlayFinished;
          }
          catch(Exception ex)
          {
            LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
          }
        }

        // The selection is cleared with this handler detached so the clear does not run the
        // handler again, and the same row can be clicked again later.
        this.dataGrid_FilesList.SelectionChanged -= new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);
        this.dataGrid_FilesList.SelectedIndex = -1;
        this.dataGrid_FilesList.SelectionChanged += new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);

        this.audioPlayClick = false;
      }
      else if (this.editClick)
      {
        LogOut.WriteLine("ファイル選択画面-編集選択「" + ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Path + "」　－　FileChoose.dataGrid_FilesList_SelectionChanged()", LogOut.LogLevel.Normal);

        // The grid holds only the first comment line, so the whole Comment.txt is read for
        // editing; if reading fails the editor opens empty.
        string comment = ((fileListRow)this.dataGrid_FilesList.SelectedItem).Coment;

        this.dataGrid_FilesList.SelectionChanged -= new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);
        this.dataGrid_FilesList.SelectedIndex = -1;
        this.dataGrid_FilesList.SelectionChanged += new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);

        try
        {
          using (TextReader tr = new StreamReader(selected + @"\Comment.txt"))
          {
            comment = tr.ReadToEnd();
          }
        }
        catch( Exception ex)
        {
          LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
          comment = "";
        }

        CommentEdit newWin;
        if(this.num_menu == 1)
        {
          newWin = new CommentEdit(comment, selected, this.num_menu);
        }
        else
        {
          newWin = new CommentEdit(comment, selected, this.num_menu);
        }

        // The editor takes the main window height minus two sevenths of it: a height of 1050 gives
        // 1050 - 300 = 750. It is placed 100 pixels below this window's top-left corner and
        // matches its width.
        newWin.Height = MainWindow.myMainWindows.ActualHeight - MainWindow.myMainWindows.ActualHeight / 7 * 2;
        newWin.Width = this.ActualWidth;
        System.Windows.Point p = this.PointToScreen(new System.Windows.Point(0, 0));
        newWin.Top = p.Y + 100;
        newWin.Left = p.X;
        newWin.WindowStartupLocation = WindowStartupLocation.Manual;
        // A saved comment comes back through CommentEdit_Window_sendUpdateComment, which reloads
        // both file windows.
        newWin.sendUpdateComment += new CommentEdit.UpdateComment( CommentEdit_Window_sendUpdateComment );
        newWin.Owner = MainWindow.myMainWindows;
        // The dialog is modal, so editClick is reset only after the editor closes.
        newWin.ShowDialog();

        this.editClick = false;
      }
      else if( this.gomiSelected )
      {
        return;
      }
      else
      {
        LogOut.WriteLine("ファイル選択画面-選択「" + ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Path + "」　－　FileChoose.dataGrid_FilesList_SelectionChanged()", LogOut.LogLevel.Normal);

        // A plain click reads the folder's entries: a single measurement or evaluation opens at
        // once, other non-empty folders become course results, and an empty result reports null
        // and closes.
        this.folderContent = FileChoose.GetFolderContent(selected);
        if (folderContent.Count == 1)
        {
          if (folderContent[0].type == FolderFile.FileType.Evaluation || folderContent[0].type == FolderFile.FileType.KinectData)
          {
            if (folderContent[0].type == FolderFile.FileType.KinectData)
            {
              LogOut.WriteLine("ファイル選択画面-測定を開く「" + ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Path + " | " + ((fileListRow)this.dataGrid_FilesList.SelectedItem).Coment + "」　－　FileChoose.dataGrid_FilesList_SelectionChanged()", LogOut.LogLevel.Normal);
              this.sendFileChoosen( selected );
            }
            else
            {
              LogOut.WriteLine("ファイル選択画面-評価を開く「" + ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Path + " | " + ((fileListRow)this.dataGrid_FilesList.SelectedItem).Coment + "」　－　FileChoose.dataGrid_FilesList_SelectionChanged()", LogOut.LogLevel.Normal);
              this.sendEvaluationChoosen( folderContent[0].path );
            }
            // The other window, if open, is rebuilt from disk and workspace state before this one
            // closes.
            if (this.num_menu == 1 && File2 != null)
            {
              File2.refreshDataGrid(HpgSettings.HpgTestFolder);
              File2.dataGrid_patientList_Reeload(File2.textSearch.Text);
              File2.dataGrid_FilesList.Columns[1].Width = File2.ComentColumnSize;
            }
            else if (this.num_menu == 2 && File1 != null)
            {
              File1.refreshDataGrid(HpgSettings.HpgTestFolder);
              File1.dataGrid_patientList_Reeload(File1.textSearch.Text);
              File1.dataGrid_FilesList.Columns[1].Width = File1.ComentColumnSize;
            }

            this.Close();
            return;
          }
        }

        if (this.folderContent.Count > 0)
        {
          // Only the second window builds a course menu, and only while course result mode is on;
          // otherwise the folder goes to CourseResultHelper.Show_CourseResult.
          if( this.num_menu == 2 && CourseResultHelper.MODO_COURSE_RESULT )
          {
            // When this returns true, WorkSpace_TrainingVideo_TimeRepeat.RecordedTimesInfo_Play is
            // read as a map from course position to repeat count to number repeated items.
            bool trainingRepeat = WorkSpace_TrainingVideo_TimeRepeat.Load_TrainingRepeatInfo( selected );
            int numRepeatCurrent = 1;

            ContextMenu newContextMenu = new ContextMenu();
            newContextMenu.FontSize = 30;
            // foldersIndex follows the position in folderContent and names each menu item;
            // coursePosition follows the course item list and stays on one item while its repeats
            // remain.
            int foldersIndex = 0;
            int coursePosition = 0;

            MenuCourseXml courseInfo = CourseResultHelper.Get_CourseXmlInfo(selected);

            for( int i = 0 ; i < this.folderContent.Count ; i++ )
            {
              FolderFile folder = this.folderContent[i];
              MenuItem newSubMenuItem = new MenuItem();
              if(courseInfo != null)
              {
                // One "CheckBefore-Training" course item at the current position is stepped over,
                // so the folder is matched with the item that follows it.
                if(courseInfo.courseInfo.CourseItems.Count > coursePosition && courseInfo.courseInfo.CourseItems[coursePosition].Type == "CheckBefore-Training" )
                {
                  coursePosition++;
                }

                // The subfolder name is the course title plus the first 21 characters of the
                // selected row's full name.
                this.courseNameSubfolder = courseInfo.courseInfo.CourseTitle + " " + ((fileListRow)this.dataGrid_FilesList.SelectedItem).FileName_Full.Substring(0, 21);

                // With ShowTypeFile the entry name's text up to its first space, which is the type
                // resource text, is put in front of the header.
                string showTypeAdvice = courseInfo.courseInfo.ShowTypeFile ? (folder.name.Substring(0, folder.name.IndexOf(' ')) + " ") : "";
                string folderName = CourseResultHelper.GetTrainingHeader(folder.path, courseInfo.courseInfo);

                // A "SNAPSHOT" header is replaced with the header for this entry's position in the
                // course.
                if(folderName == "SNAPSHOT")
                {
                  folderName = CourseResultHelper.GetTraningHeaderFromIndex( i, courseInfo.courseInfo );
                }

                newSubMenuItem.Header = showTypeAdvice + folderName;
              }
              else
              {
                this.courseNameSubfolder = "コース";
                // Without course data the header starts at the first '['; Math.Max turns a missing
                // '[' (-1) into 0, so the whole name is shown, and "Kinect [A]" becomes "[A]".
                newSubMenuItem.Header = folder.name.Substring(Math.Max(0,folder.name.IndexOf("[")));

                if(newSubMenuItem.Header.ToString().Contains("[SNAPSHOT]"))
                {
                  string newFolderName = newSubMenuItem.Header.ToString().Replace("[SNAPSHOT]", "");
                  // "[SNAPSHOT]" is removed only when another bracketed part remains, so
                  // "[SNAPSHOT][B]" becomes "[B]" while a lone "[SNAPSHOT]" stays as it is.
                  if(newFolderName.Contains("[") && newFolderName.Contains("]"))
                  {
                    newSubMenuItem.Header = newFolderName;
                  }
                }
              }

              if(trainingRepeat && WorkSpace_TrainingVideo_TimeRepeat.RecordedTimesInfo_Play.ContainsKey(coursePosition))
              {
                newSubMenuItem.Header += " 【" + numRepeatCurrent.ToString() + "】";
              }

              // Background colours alternate by menu position so neighbouring entries can be told
              // apart.
              if (foldersIndex % 2 == 0)
              {
                newSubMenuItem.Background = MainWindow.DefaultDataGridColor;
              }
              else
              {
                newSubMenuItem.Background = MainWindow.SubAlternativeCourseDataGridColor;
              }

              if (folder.skip)
              {
                newSubMenuItem.Foreground = MainWindow.ExerciseNotDone;
              }
              else
              {
                newSubMenuItem.Foreground = MainWindow.DefaultColorText;
                newSubMenuItem.Click += new RoutedEventHandler(this.newSubMenuItem_Click);
              }

              // The folderContent index is stored in Name behind an underscore, because an element
              // name cannot start with a digit; newSubMenuItem_Click strips the underscore and
              // parses the index back.
              newSubMenuItem.Name = ("_" + foldersIndex.ToString());
              newContextMenu.Items.Add(newSubMenuItem);
              foldersIndex++;

              // With a repeat count of 3 at one position, three entries in a row get 【1】, 【2】 and
              // 【3】, and then the count resets and the next course position begins.
              if( trainingRepeat && WorkSpace_TrainingVideo_TimeRepeat.RecordedTimesInfo_Play.ContainsKey( coursePosition ) && WorkSpace_TrainingVideo_TimeRepeat.RecordedTimesInfo_Play[coursePosition] > numRepeatCurrent )
              {
                numRepeatCurrent++;
              }
              else
              {
                numRepeatCurrent = 1;
                coursePosition++;
              }
            }
            // The menu is not opened here; dataGrid_FilesList_MouseLeftButtonUp opens it after the
            // click completes.
            this.dataGrid_FilesList.ContextMenu = newContextMenu;
          }
          else
          {
            this.sendFileChoosen(null);
            CourseResultHelper.Show_CourseResult( selected, false );
            if (this.num_menu == 1 && File2 != null)
            {
              File2.refreshDataGrid(HpgSettings.HpgTestFolder);
              File2.dataGrid_patientList_Reeload(File2.textSearch.Text);
              File2.dataGrid_FilesList.Columns[1].Width = File2.ComentColumnSize;
            }
            else if (this.num_menu == 2 && File1 != null)
            {
              File1.refreshDataGrid(HpgSettings.HpgTestFolder);
              File1.dataGrid_patientList_Reeload(File1.textSearch.Text);
              File1.dataGrid_FilesList.Columns[1].Width = File1.ComentColumnSize;
            }
            this.Close();
          }
        }
        else
        {
          this.sendFileChoosen(null);
          this.Close();
        }
      }
    }

    /// <summary>
    /// Runs when playback ends on its own and does the same cleanup as stopping by a click, then
    /// rebinds so the play icon resets.
    /// </summary>
    private void AudioPlay_Event_PlayFinished()
    {
      try
      {
        this.audioPlay.Play_Stop();
        this.audioPlay = null;
      }
      catch(Exception ex)
      {
        LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
      }

      this.fileListTableOriginal[this.isPlaying_ItemIndex].AudioComment_IsPlaying = false;
      this.isPlaying_ItemIndex = -1;

      dataGrid_patientList_Reeload(this.textSearch.Text);
      this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;
    }

    /// <summary>
    /// Rebuilds this window and the other one, since both show the comment text read from disk.
    /// </summary>
    private void CommentEdit_Window_sendUpdateComment( string newComment )
    {
      this.refreshDataGrid(HpgSettings.HpgTestFolder);
      this.dataGrid_patientList_Reeload(this.textSearch.Text);
      this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;

      if (this.num_menu == 1 && File2 != null)
      {
        File2.refreshDataGrid(HpgSettings.HpgTestFolder);
        File2.dataGrid_patientList_Reeload(File2.textSearch.Text);
        File2.dataGrid_FilesList.Columns[1].Width = File2.ComentColumnSize;
      }
      else if (this.num_menu == 2 && File1 != null)
      {
        File1.refreshDataGrid(HpgSettings.HpgTestFolder);
        File1.dataGrid_patientList_Reeload(File1.textSearch.Text);
        File1.dataGrid_FilesList.Columns[1].Width = File1.ComentColumnSize;
      }
    }

    // row clicking only open context menu
    private void dataGrid_FilesList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // The menu opens only when a row is selected, the index is within the items, and a course
      // menu was built; the selection is cleared with the handler detached so it does not run
      // again.
      if(this.dataGrid_FilesList.SelectedIndex >= 0 && this.dataGrid_FilesList.Items.Count > this.dataGrid_FilesList.SelectedIndex && this.dataGrid_FilesList.ContextMenu != null)
      {
        this.dataGrid_FilesList.SelectionChanged -= new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);
        this.dataGrid_FilesList.SelectedIndex = -1;
        this.dataGrid_FilesList.SelectionChanged += new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);

        this.dataGrid_FilesList.ContextMenu.IsOpen = true;
        this.dataGrid_FilesList.ContextMenu.Focus();
      }
    }

    private void newSubMenuItem_Click(object sender, RoutedEventArgs e)
    {
      // Reads back the folderContent index from the "_" + index name given when the menu was
      // built.
      int folderIndex = int.Parse(((MenuItem)sender).Name.Remove(0, 1));

      // The entry's kind is told apart by its name prefix, which GetFolderContent took from the
      // same resource strings.
      if (this.folderContent[folderIndex].name.StartsWith(Application.Current.TryFindResource("FileKinectDataType").ToString()))
      {
        LogOut.WriteLine("ファイル選択画面-コースの測定を開く「" + this.folderContent[folderIndex].name + "」　－　FileChoose.newSubMenuItem_Click()", LogOut.LogLevel.Normal);
        File2SnapshotCourseItemIndex = folderIndex;
        this.sendFileChoosen( this.folderContent[folderIndex].path, this.courseNameSubfolder );
      }
      else if (this.folderContent[folderIndex].name.StartsWith(Application.Current.TryFindResource("FileEvaluationType").ToString()))
      {
        LogOut.WriteLine("ファイル選択画面-コースの評価を開く「" + this.folderContent[folderIndex].name + "」　－　FileChoose.newSubMenuItem_Click()", LogOut.LogLevel.Normal);
        this.sendEvaluationChoosen( this.folderContent[folderIndex].path, this.courseNameSubfolder );
      }
      // The window closes even when the name matches neither prefix, in which case no event is
      // raised.
      this.Close();
    }
    
    private void dataGrid_FilesList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        // Walks up the visual tree from the element under the pointer to the DataGridRow that
        // holds it; a click outside any row leaves row null and removes the context menu.
        HitTestResult r = VisualTreeHelper.HitTest((Visual)sender, e.GetPosition((IInputElement)sender));
        DependencyObject dep = VisualTreeHelper.GetParent(r.VisualHit);
        while (dep != null && !(dep is DataGridRow))
        {
          dep = VisualTreeHelper.GetParent(dep);
        }
        DataGridRow row = dep as DataGridRow;

        ContextMenu newContextMenu = new ContextMenu();
        if (row != null)
        {
          // Select a row
          MenuItem newTrashMenuItem = new MenuItem();
          if (this.gomiSelected)
          {
            newTrashMenuItem.Header = Application.Current.TryFindResource("FileChoose_RESTORE").ToString();
          }
          else
          {
            newTrashMenuItem.Header = Application.Current.TryFindResource("FileChoose_DELETE").ToString();
          }
          newTrashMenuItem.FontSize = 30;
          newTrashMenuItem.Background = Brushes.White;
          newTrashMenuItem.Foreground = Brushes.Black;
          newTrashMenuItem.Click += new RoutedEventHandler(this.newTrashMenuItem_Click);

          // Delete or restore is disabled when the first 21 characters of the row's name match a
          // file playing in either view or the current course folder, and always for public
          // folders.
          if (WorkSpace.state_view1 == WorkSpace.State.PLAY && ((fileListRow)row.Item).FileName_Full.Substring(0 ,21) == WorkSpace.playFileName1)
          {
            newTrashMenuItem.IsEnabled = false;
          }
          if (WorkSpace.state_view2 == WorkSpace.State.PLAY && ((fileListRow)row.Item).FileName_Full.Substring(0, 21) == WorkSpace.playFileName2)
          {
            newTrashMenuItem.IsEnabled = false;
          }

          if (CourseResultHelper.MODO_COURSE_RESULT && ((fileListRow)row.Item).FileName_Full.Substring(0, 21) == CourseResultHelper.GetCourseFolderName)
          {
            newTrashMenuItem.IsEnabled = false;
          }

          if (this.isPublicUsb)
          {
            newTrashMenuItem.IsEnabled = false;
          }

          // selector alternates which pair saves the row and its colour, and selector2 alternates
          // which pair NewTrashMenuItem_Unloaded restores, so each highlighted row gets its own
          // colour back in the same order.
          if( this.selector )
          {
            this.originalRowColor = row.Background;
            this.selectedDataGridRow = row;
          }
          else
          {
            this.originalRowColor2 = row.Background;
            this.selectedDataGridRow2 = row;
          }
          this.selector = ! this.selector;
          row.Background = MainWindow.SelectedRowDataGridColor;

          // The name carries the row's index in the grid's items, which follows the sorted view,
          // and newTrashMenuItem_Click reads that row back from Items.
          newTrashMenuItem.Name = ("_" + row.GetIndex().ToString());
          newTrashMenuItem.Unloaded += NewTrashMenuItem_Unloaded;

          newContextMenu.Items.Add(newTrashMenuItem);
          this.dataGrid_FilesList.ContextMenu = newContextMenu;
        }
        else
        {
          this.dataGrid_FilesList.ContextMenu = null;
        }
      }
      catch(Exception ex)
      {
        LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
      }
    }

    /// <summary>
    /// Both start true, so the first right-click fills the first pair and the first menu unload
    /// restores the same pair.
    /// </summary>
    private bool selector = true;
    private bool selector2 = true;

    private void NewTrashMenuItem_Unloaded(object sender, RoutedEventArgs e)
    {
      if(this.selector2)
      {
        this.selectedDataGridRow.Background = this.originalRowColor;
      }
      else
      {
        this.selectedDataGridRow2.Background = this.originalRowColor2;
      }
      this.selector2 = !this.selector2;
    }

    /// <summary>
    /// Deletes or restores by renaming the row's folder in its parent: deleting adds a leading "X"
    /// and restoring removes it, so "C:\T\ABC" becomes "C:\T\XABC" and back.
    /// </summary>
    private void newTrashMenuItem_Click(object sender, RoutedEventArgs e)
    {
      int folderIndex = int.Parse(((MenuItem)sender).Name.Remove(0, 1));

      string oldPath = ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Path;
      bool deleted;
      bool error;
      string newPath;

      // With TAKCooperation enabled a delete, but not a restore, first asks for confirmation;
      // cancelling leaves everything untouched.
      if (TAKCooperation.IsEnabled && !this.gomiSelected)
      {
        bool isCancel = false;

        fileListRow selectedRow = (fileListRow)this.dataGrid_FilesList.Items[folderIndex];
        string title = Application.Current.TryFindResource("TAK_Message_Delete_Keisoku_Confirm").ToString();
        string advice = selectedRow.FileName_Short + "\n" + selectedRow.Coment + "\n";
        AlertDialog ad = new AlertDialog(title, advice, AlertDialog.typeButton.CANCEL_OK, false);
        ad.sendButtonPressed += delegate (bool cancel, bool ok)
        {
          isCancel = cancel;
        };
        ad.Owner = MainWindow.myMainWindows;
        ad.ShowDialog();
        if (isCancel)
        {
          return;
        }
      }

      deleted = false;
      error = false;

      if (this.gomiSelected)
      {
        newPath = ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Path.Substring(0, ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Path.LastIndexOf(@"\") + 1) + ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Full.Remove(0, 1);
      }
      else
      {
        newPath = ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Path.Substring(0, ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Path.LastIndexOf(@"\") + 1) + ((fileListRow)this.dataGrid_FilesList.Items[folderIndex]).FileName_Full.Insert(0, "X");
      }

      try
      {
        Directory.Move(oldPath, newPath);
        // deleted is true only when a folder was moved into the X-prefixed name; a restore leaves
        // it false, so no TAK request is sent.
        deleted = !gomiSelected;
      }
      catch (Exception ex)
      {
        LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
        error = true;
      }

      if (TAKCooperation.IsEnabled && deleted)
      {
        string patientCode = WorkSpace.myPatient.Code;
        string lemuResourcePath = newPath;
        // A negative result from the TAK request moves the folder back to its old name and reports
        // an error.
        if (TAKCooperation.RequestDeleteKeisokuData(patientCode, lemuResourcePath) < 0)
        {
          Directory.Move(newPath, oldPath);
          error = true;
        }
      }

      if (error)
      {
        var _adTitle = Application.Current.TryFindResource("DeleteFile_Error_AdviceTitle").ToString();
        // The error message text comes from a TAK-specific resource key when TAKCooperation is
        // enabled.
        var _adMessageKey = TAKCooperation.IsEnabled? "TAK_Message_Delete_Keisoku_Error" : "DeleteFile_Error_AdviceMessage";
        var _adMessage = Application.Current.TryFindResource(_adMessageKey).ToString();
        AlertDialog _ad = new AlertDialog(_adTitle, _adMessage, AlertDialog.typeButton.OK, true);
        _ad.Owner = MainWindow.myMainWindows;
        _ad.ShowDialog();
      }

      // Both windows are rebuilt from disk because the renamed folder changes which view shows it.
      this.refreshDataGrid(HpgSettings.HpgTestFolder);
      this.dataGrid_patientList_Reeload(this.textSearch.Text);
      this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;

      if (this.num_menu == 1 && File2 != null)
      {
        File2.refreshDataGrid(HpgSettings.HpgTestFolder);
        File2.dataGrid_patientList_Reeload(File2.textSearch.Text);
        File2.dataGrid_FilesList.Columns[1].Width = File2.ComentColumnSize;
      }
      else if (this.num_menu == 2 && File1 != null)
      {
        File1.refreshDataGrid(HpgSettings.HpgTestFolder);
        File1.dataGrid_patientList_Reeload(File1.textSearch.Text);
        File1.dataGrid_FilesList.Columns[1].Width = File1.ComentColumnSize;
      }
    }
    
    private void dataGrid_FilesList_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      try
      {
        // Clears the selection without running the selection handler and opens the menu built on
        // mouse down; when no menu was built the null access is caught and logged.
        this.dataGrid_FilesList.SelectionChanged -= new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);
        this.dataGrid_FilesList.SelectedIndex = -1;
        this.dataGrid_FilesList.SelectionChanged += new SelectionChangedEventHandler(dataGrid_FilesList_SelectionChanged);

        this.dataGrid_FilesList.ContextMenu.IsOpen = true;
        this.dataGrid_FilesList.ContextMenu.Focus();
      }
      catch(Exception ex)
      {
        LogOut.WriteLine( ex.Message + Environment.NewLine + ex.StackTrace , LogOut.LogLevel.Debug );
      }
    }

    /// <summary>
    /// Switches gomi mode. Leaving it rebuilds from disk with white text; entering it clears the
    /// search, which runs a normal reload first since the flag is still false, then shows only
    /// X-prefixed rows in red.
    /// </summary>
    private void gomi_Click(object sender, RoutedEventArgs e)
    {
      if(this.gomiSelected)
      {
        this.gomiSelected = false;
        this.imgGomi.ImageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.Trash_can.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        this.dataGrid_FilesList.Foreground = Brushes.White;
        this.refreshDataGrid(HpgSettings.HpgTestFolder);
        this.dataGrid_patientList_Reeload(this.textSearch.Text);
        this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;

        this.txtTitle.Text = Application.Current.TryFindResource("FileChoose_FileHeader").ToString();
      }
      else
      {
        this.textSearch.Text = "";
        this.gomiSelected = true;
        this.imgGomi.ImageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.Trash_can_Selected.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        this.fileListTable.Clear();
      
        foreach(fileListRow myPatient in this.fileListTableOriginal)
        {
          if(myPatient.FileName_Full.StartsWith("X"))
          {
            this.fileListTable.Add(myPatient);
          }
        }

        this.dataGrid_FilesList.Foreground = Brushes.Red;
        this.dataGrid_FilesList.ItemsSource = null;
        this.dataGrid_FilesList.ItemsSource = this.fileListTable;
        ICollectionView view = CollectionViewSource.GetDefaultView(dataGrid_FilesList.ItemsSource);
        view.SortDescriptions.Clear();
        view.SortDescriptions.Add(new SortDescription(orderBy, orderDirection));
        view.Refresh();
        this.dataGrid_FilesList.Columns[1].Width = this.ComentColumnSize;

        this.txtTitle.Text = Application.Current.TryFindResource("FileChoose_Trash").ToString();
      }
    }

    /// <summary>
    /// One-shot flags set by the row image mouse-down handlers and reset by the selection handler
    /// that reads them.
    /// </summary>
    bool editClick;
    bool audioPlayClick;

    private void Image_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Editing is armed only when no CommentEdit window is already open for this window's menu
      // number.
      if( !(this.num_menu == 1 && CommentEdit.IsOpen_Win1) && !(this.num_menu == 2 && CommentEdit.IsOpen_Win2) )
      {
        this.editClick = true;
      }
    }

    private void ImageAudioComment_MouseDown(object sender, MouseButtonEventArgs e)
    {
      this.audioPlayClick = true;
    }

    private void dataGrid_FilesList_Sorting(object sender, DataGridSortingEventArgs e)
    {
      // The new sort is read after the grid has applied it, because the column's SortDirection is
      // still the old value while this event runs; later rebinds reuse the stored key and
      // direction.
      this.Dispatcher.BeginInvoke(new Action(() =>
      {
        //ソートのキーを更新
        orderBy = e.Column.SortMemberPath;
        orderDirection = (ListSortDirection)e.Column.SortDirection;
      }), null);
    }
  }
}
