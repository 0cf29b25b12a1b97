/*
 * Displays a questionnaire built from an evaluation.xml definition, fills it with saved answers,
 * and writes answers and scores back out as timestamped CSV files. The constructor builds an
 * EvaluationModel over evaluationGrid. Fill then loads an answer file and rebuilds the three score
 * grids from the matching _score.csv. On its first run it also builds a history menu from the .Bak
 * files in the same folder. Confirming renames the current question and score files to .Bak and
 * writes fresh ones, so each save adds an entry to that history. When a course run is active,
 * closing or confirming moves the course to its next step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DRABEVEL {
	public partial class Evaluation {
		/// <summary>
		/// Which of the two workspace panes the window is currently snapped to; the title-bar drag
		/// handler flips this and moves the window to match.
		/// </summary>
		public enum SettingPosition {
			Left,
			Right
		}

		private string evaluationPath;
		private string evaluationName;
		/// <summary>
		/// Base output folder; confirm and close overwrite it with the folder they actually write
		/// into.
		/// </summary>
		private string out_folder;

		private MenuEvaluationXml myEvaluationXml;
		private EvaluationModel myEvaluationModel;

		/// <summary>
		/// Set after the first Create_PullDownHistory call, so later Fill calls made from the
		/// history menu do not add the same items again.
		/// </summary>
		private bool PullDownHistory_Created;
		/// <summary>
		/// Non-null while the missing-answers alert is open, which blocks a second alert until
		/// newAlertDialog_sendButtonPressed clears it.
		/// </summary>
		private AlertDialog newAlertDialog;

		/// <summary>
		/// Title-bar dragging moves the window only while this is true; it is set through
		/// SetIsMovable.
		/// </summary>
		private bool IsMovable;
		private SettingPosition settingPosition;
		/// <summary>
		/// Pointer position at the last left-button press, in main-window coordinates; drag
		/// direction is measured against it rather than against the previous move.
		/// </summary>
		private System.Windows.Point mousePosition;

		//Class最大サイズ
		public double questionFontSize = 20.0;
		public double answareFontSize = 18.0;

		public int questionPxSize = 50;
		public int answerRadioButtonPxSize = 25;
		public int sliderPxSize = 50;
		public int answerIndentPxSize = 100;

		string FolderEditFile_path = "";       //編集したファイルのあるフォルダパス
		string EditFileEvaluation_path = "";   //現在編集している問題ファイルパス
		string EditFileScore_path = "";        //現在編集しているスコアファイルパス
		private List<string> FileHistoryPath_List = new List<string>();     //過去の編集したファイルのパスリスト（inde0は実際に編集中のファイルとなる）


		//コンストラクタ
		public Evaluation(string evaluationPath, string evaluationName, string out_folder = "") {
			this.evaluationPath = evaluationPath;
			this.evaluationName = evaluationName;
			this.out_folder = out_folder;
			this.InitializeComponent();

			MainWindow.ChargeDataBinding(this);

			//アクティブの方法
			this.Topmost = true;
			// Setting Topmost and clearing it at once raises the window above the others without
			// leaving it pinned on top.
			this.Topmost = false;

			// With a null path no model is built, and the explanation shows an error text from the
			// resources instead; Fill then skips loading answers.
			if (evaluationPath != null) {
				myEvaluationXml = new MenuEvaluationXml(evaluationPath + @"\evaluation.xml");
				myEvaluationModel = new EvaluationModel(myEvaluationXml, evaluationGrid, 20.0, 18.0, 50, 40, 50, 100, 25.0);

				txtTitle.Text = myEvaluationXml.evaluationInfo.EvaluationTitle;
				txtExplication.Text = myEvaluationXml.evaluationInfo.EvaluationExplication;
			}
			else {
				txtTitle.Text = evaluationName;
				txtExplication.Text = Application.Current.TryFindResource("EvaluationFile_Error").ToString();
			}
		}

		public void Fill(string fileName, bool isBack = false, string courseTitle = "") {
			if (myEvaluationModel != null) {
				//Fill処理
				myEvaluationModel.Fill(fileName);
			}

			// Folder part of the path, meaning everything before the last backslash, so fileName
			// must contain a backslash. This folder is scanned for history and reused as the
			// output folder on confirm.
			this.FolderEditFile_path = fileName.Remove(fileName.LastIndexOf('\\'));
			this.EditFileEvaluation_path = fileName;

			//ScoreGridの初期化
			if (ScoreNameGrid.RowDefinitions.Count > 1) {
				// Keeps row 0 and the first two children of each grid and drops the rows added by
				// an earlier Fill. For example, after three score rows a grid has 4 rows and 2 +
				// 3×2 = 8 children, and it is cut back to 1 row and 2 children.
				ScoreNameGrid.Children.RemoveRange(2, ScoreNameGrid.Children.Count - 2);
				ScoreNameGrid.RowDefinitions.RemoveRange(1, ScoreNameGrid.RowDefinitions.Count - 1);
			}

			if (ScoreTotalPointGrid.RowDefinitions.Count > 1) {
				ScoreTotalPointGrid.Children.RemoveRange(2, ScoreTotalPointGrid.Children.Count - 2);
				ScoreTotalPointGrid.RowDefinitions.RemoveRange(1, ScoreTotalPointGrid.RowDefinitions.Count - 1);
			}

			if (ScoreResultGrid.RowDefinitions.Count > 1) {
				ScoreResultGrid.Children.RemoveRange(2, ScoreResultGrid.Children.Count - 2);
				ScoreResultGrid.RowDefinitions.RemoveRange(1, ScoreResultGrid.RowDefinitions.Count - 1);
			}


			//Score表示フラグを確認
			if (myEvaluationXml.evaluationInfo.ShowScore == true) {
				ScoreGrid.Visibility = System.Windows.Visibility.Visible;
			}


			//タイトルを表示
			string[] fileName_split = fileName.Split('\\');
			string Oddity_title;
			// The title comes from the file name. A backup gets a BAK marker in place of its
			// suffix, while a current file just loses the suffix; for example, Eval-A_question.csv
			// becomes Eval-A.
			if (isBack) {
				Oddity_title = fileName_split[fileName_split.Length - 1].Replace("_question.csv.Bak", "BAK");
			}
			else {
				Oddity_title = fileName_split[fileName_split.Length - 1].Replace("_question.csv", "");
			}

			// Drops everything up to the first hyphen, so Eval-A is shown as A; without a hyphen
			// IndexOf returns -1 and the whole name stays.
			mainTitle.Text = Oddity_title.Substring(Oddity_title.IndexOf("-") + 1);

			//コース名を記載
			if (courseTitle != "") {
				mainTitle.Text = courseTitle + " " + mainTitle.Text;
			}


			//スコアの取りだし
			if (myEvaluationXml.evaluationInfo.ShowScore == true) {
				// Opens row 7 of the outer layout to a height of 150 so the score area has room.
				generalGrid.RowDefinitions[7].Height = new System.Windows.GridLength(150);
			}

			string scoreFilePath;
			// The score file sits beside the answer file, with _score in place of _question;
			// backups keep their .Bak suffix.
			if (isBack) {
				scoreFilePath = fileName.Replace("_question.csv.Bak", "_score.csv.Bak");
			}
			else {
				scoreFilePath = fileName.Replace("_question.csv", "_score.csv");
			}


			// EditFileScore_path is only assigned when the file exists; otherwise it keeps
			// whatever value it held before.
			if (File.Exists(scoreFilePath) == true) {
				EditFileScore_path = scoreFilePath;

				if (myEvaluationXml.evaluationInfo.ShowScore == true) {
					//Fileの読み込み-------------------------------------------
					CsvFileReader reader = new CsvFileReader(scoreFilePath);
					CsvRow row = new CsvRow();
					reader.ReadRow(row);

					//表示用グリッドの設定
					int i = 1;      //一行目は時に意味がないから２行目からのデータを取るようにするためにint i=1

					// Each data row needs at least three fields. Name, total points and result go
					// into the same row index i of the three grids, each shown as a splitter line
					// along the row's bottom plus a centred text.
					while (reader.ReadRow(row)) {
						RowDefinition newRowDefinition = new RowDefinition();
						newRowDefinition.Height = new System.Windows.GridLength(40);
						ScoreNameGrid.RowDefinitions.Insert(i, newRowDefinition);

						System.Windows.Controls.GridSplitter gridSplitter = new System.Windows.Controls.GridSplitter();
						gridSplitter.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
						gridSplitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
						gridSplitter.Height = 2;
						gridSplitter.Background = System.Windows.Media.Brushes.Gray;
						Grid.SetRow(gridSplitter, i);
						ScoreNameGrid.Children.Add(gridSplitter);

						TextBlock txt1 = new TextBlock();
						txt1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
						txt1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
						txt1.Text = row[0];
						txt1.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
						txt1.Foreground = System.Windows.Media.Brushes.White;
						txt1.FontSize = 24;
						txt1.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
						Grid.SetRow(txt1, i);
						ScoreNameGrid.Children.Add(txt1);


						RowDefinition newRowDefinitionTotalPoint = new RowDefinition();
						newRowDefinitionTotalPoint.Height = new System.Windows.GridLength(40);
						ScoreTotalPointGrid.RowDefinitions.Insert(i, newRowDefinitionTotalPoint);

						System.Windows.Controls.GridSplitter gridSplitter2 = new System.Windows.Controls.GridSplitter();
						gridSplitter2.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
						gridSplitter2.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
						gridSplitter2.Height = 2;
						gridSplitter2.Background = System.Windows.Media.Brushes.Gray;
						Grid.SetRow(gridSplitter2, i);
						ScoreTotalPointGrid.Children.Add(gridSplitter2);

						TextBlock txt2 = new TextBlock();
						txt2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
						txt2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
						txt2.Text = row[1];
						txt2.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
						txt2.Foreground = System.Windows.Media.Brushes.White;
						txt2.FontSize = 24;
						Grid.SetRow(txt2, i);
						ScoreTotalPointGrid.Children.Add(txt2);


						RowDefinition newRowDefinitionResult = new RowDefinition();
						newRowDefinitionResult.Height = new System.Windows.GridLength(40);
						ScoreResultGrid.RowDefinitions.Insert(i, newRowDefinitionResult);

						System.Windows.Controls.GridSplitter gridSplitter3 = new System.Windows.Controls.GridSplitter();
						gridSplitter3.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
						gridSplitter3.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
						gridSplitter3.Height = 2;
						gridSplitter3.Background = System.Windows.Media.Brushes.Gray;
						Grid.SetRow(gridSplitter3, i);
						ScoreResultGrid.Children.Add(gridSplitter3);

						TextBlock txt3 = new TextBlock();
						txt3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
						txt3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
						txt3.Text = row[2];
						txt3.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
						txt3.Foreground = System.Windows.Media.Brushes.White;
						txt3.FontSize = 24;
						Grid.SetRow(txt3, i);
						ScoreResultGrid.Children.Add(txt3);

						i++;
					}

					//Fileの読み込み-------------------------------------------
					reader.Close();
					reader.Dispose();
					reader = null;
				}
			}


			//Create時にスワップ機能追加
			if (PullDownHistory_Created == false) {
				Create_PullDownHistory();
			}
		}

		//編集の履歴機能追加
		private void Create_PullDownHistory() {
			// Lists every file in the answer file's folder. The current file goes first into
			// FileHistoryPath_List and the menu, followed by each file whose name contains
			// question.csv.Bak; each item's Tag holds its index in that list.
			string[] files = Directory.GetFiles(FolderEditFile_path);

			//過去エディットファイルで編集したファイルなければ、動作させない
			if (files.Length != 0) {
				//最終ファイルのパスを入力
				System.Windows.Controls.MenuItem endMenuItem = new System.Windows.Controls.MenuItem();
				endMenuItem.Foreground = System.Windows.Media.Brushes.Black;
				endMenuItem.FontSize = 24;
				string selectFile = EditFileEvaluation_path.Substring(EditFileEvaluation_path.LastIndexOf("\\") + 1, EditFileEvaluation_path.Length - (EditFileEvaluation_path.LastIndexOf("\\") + 1));
				// The header is the 21 characters that follow the first hyphen of the file name,
				// so names must be at least that long after the hyphen or Substring throws.
				selectFile = selectFile.Substring(selectFile.IndexOf("-") + 1, 21);
				endMenuItem.Header = selectFile;
				endMenuItem.Icon = new System.Windows.Controls.Image { Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.EvaluationEdit.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) };
				endMenuItem.Click += new System.Windows.RoutedEventHandler(this.actualMenuItem_Click);
				FileHistoryPath_List.Add(EditFileEvaluation_path);
				this.menu_PullDown_History.Items.Add(endMenuItem);

				bool PullDown_unlock = false;
				int temp = 1;

				//逆順で取り出し
				Array.Reverse(files);
				foreach (var file in files) {
					if (file.Contains("question.csv.Bak") == true) {
						//プルダウンメニューを開けるようにする
						PullDown_unlock = true;

						//ファイルの取得
						System.Windows.Controls.MenuItem newMenuItem = new System.Windows.Controls.MenuItem();
						newMenuItem.Foreground = System.Windows.Media.Brushes.Black;
						newMenuItem.FontSize = 24;
						selectFile = file.Substring(file.LastIndexOf("\\") + 1, file.Length - (file.LastIndexOf("\\") + 1));
						selectFile = selectFile.Substring(selectFile.IndexOf("-") + 1, 21);
						newMenuItem.Header = selectFile;
						// temp starts at 1 because index 0 of FileHistoryPath_List holds the
						// current file; for example, the second backup found gets Tag 2 and sits
						// at list index 2.
						newMenuItem.Tag = temp++;
						newMenuItem.Icon = new System.Windows.Controls.Image { Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.EvaluationView.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) };
						newMenuItem.Click += new System.Windows.RoutedEventHandler(this.newHistoryMenuItem_Click);
						FileHistoryPath_List.Add(file);
						this.menu_PullDown_History.Items.Add(newMenuItem);
					}
				}


				// The title bar's second column only gets width when at least one backup exists,
				// splitting the bar 860:45 between its first two columns.
				if (PullDown_unlock == true) {
					//プルダウンを開けるように変更
					gridTitleBar.ColumnDefinitions[0].Width = new System.Windows.GridLength(860, System.Windows.GridUnitType.Star);
					gridTitleBar.ColumnDefinitions[1].Width = new System.Windows.GridLength(45, System.Windows.GridUnitType.Star);
				}
			}

			// Set even when the folder is empty, so no later Fill tries to build the menu again.
			PullDownHistory_Created = true;
		}

		//過去に保存したファイルを開くようにする動作
		private void newHistoryMenuItem_Click(object sender, System.Windows.RoutedEventArgs e) {
			//編集の禁止
			this.evaluationGrid.IsEnabled = false;
			this.btnConfirm.IsEnabled = false;

			// Opens the backup through Fill with isBack, which picks the .Bak score file and the
			// BAK title; with input and confirm disabled, nothing is written while a backup is
			// shown.
			Fill(FileHistoryPath_List[(int)((System.Windows.Controls.MenuItem)sender).Tag], true);
		}

		private void actualMenuItem_Click(object sender, System.Windows.RoutedEventArgs e) {
			//編集の許可
			this.evaluationGrid.IsEnabled = true;
			this.btnConfirm.IsEnabled = true;

			// Index 0 holds the file passed to the first Fill, so this returns to that file with
			// editing enabled again.
			Fill(FileHistoryPath_List[0]);
		}


		//キャンセルボタンのの動作
		private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e) {
			// Closes first. Then, only during an active course run, it writes the current answers
			// (no score file) into a new timestamped folder under out_folder and moves the course
			// on.
			Close();

			if (CourseResult.CourseExecuteHelper.courseExecuteActive) {
				//ファイル名用
				string times = DateTime.Now.ToString("HH-mm-ss-fff", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
				string date = DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);

				// The folder name is the date, the time down to milliseconds, V plus
				// BodyFile.Version, and the .RoMC suffix; the same date and time stamp also names
				// the CSV.
				out_folder = Path.Combine(out_folder, date + "-" + times + "V" + BodyFile.Version.ToString() + ".RoMC");

				//フォルダの作成
				if (!Directory.Exists(out_folder)) {
					Directory.CreateDirectory(out_folder);
				}


				//---------------
				//コメントファイルの作成
				string pathCommentFile = System.IO.Path.Combine(out_folder, "Comment.txt");
				// Comment.txt holds only the evaluation name.
				System.IO.TextWriter writingFileComment = new System.IO.StreamWriter(pathCommentFile);
				writingFileComment.WriteLine(evaluationName);
				writingFileComment.Close();

				//指定フォルダにファイル出力
				this.myEvaluationModel.OutputFile(out_folder + @"\" + evaluationName + "-" + date + "-" + times + "_question.csv");

				//CourseExecute_Nextを実行させる
				CourseResult.CourseExecuteHelper.CourseExecute_Next(0);
			}
		}


		//コンファームボタンの動作
		private void BtnConfirm_Click(object sender, System.Windows.RoutedEventArgs e) {
			// CheckObligatoryQuestions returns the numbers of the required questions that are
			// still unanswered; any entry stops the save and lists those numbers in a non-modal
			// alert.
			List<int> ObligatoryList = myEvaluationModel.CheckObligatoryQuestions();
			if (ObligatoryList.Count != 0) {
				if (newAlertDialog == null) {
					string setQuestion = Application.Current.TryFindResource("Evaluation_ObligatoryQuestion_Question").ToString();

					foreach (var item in ObligatoryList) {
						setQuestion = setQuestion + " " + item.ToString() + ",";
					}

					// Removes the trailing comma; for the list 2, 5 the text becomes the prefix
					// plus " 2, 5" before the closing resource text is appended.
					setQuestion = setQuestion.Remove(setQuestion.Length - 1);

					setQuestion += Application.Current.TryFindResource("Evaluation_ObligatoryQuestion_Select").ToString();

					newAlertDialog = new AlertDialog(Application.Current.TryFindResource("Evaluation_ObligatoryQuestion_Title").ToString(), setQuestion, AlertDialog.typeButton.OK, ShowAlert: false);
					newAlertDialog.sendButtonPressed += this.newAlertDialog_sendButtonPressed;
					newAlertDialog.Owner = this;
					newAlertDialog.Show();
				}
				return;
			}

			//新しいダイアログが出力されていない
			//アンケート結果の出力
			string times;
			string date;
			string scoreFile;

			// FolderEditFile_path is non-empty once Fill has run, so an opened file is saved back
			// into its own folder. Otherwise a new folder is made under HpgSettings.HpgTestFolder,
			// or under out_folder when that folder exists.
			if (FolderEditFile_path != "") {
				out_folder = FolderEditFile_path;

				times = DateTime.Now.ToString("HH-mm-ss-fff", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
				date = DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);

				//Fileの確認
				if (File.Exists(EditFileEvaluation_path)) {
					File.Move(EditFileEvaluation_path, EditFileEvaluation_path + ".Bak");
				}
				else {
					//エラーメッセージの表示
					AlertDialog newAlert = new AlertDialog(Application.Current.TryFindResource("EvaluationEdit_ErrorTitle").ToString(), Application.Current.TryFindResource("EvaluationEdit_ErrorMessage").ToString(), AlertDialog.typeButton.OK, ShowAlert: false);
					newAlert.Owner = MainWindow.myMainWindows;
					newAlert.Show();
					Close();

					//エラーだった為にcutに行かない
					return;
				}

				//Fileの確認
				if (File.Exists(EditFileScore_path)) {
					File.Move(EditFileScore_path, EditFileScore_path + ".Bak");
				}
			}
			//新しく作る場合
			else if (out_folder == "" || !Directory.Exists(out_folder)) {
				//フォルダ名用
				times = DateTime.Now.ToString("HH-mm-ss-fff", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
				date = DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);

				//統合テストフォルダの作成
				if (!Directory.Exists(HpgSettings.HpgTestFolder)) {
					Directory.CreateDirectory(HpgSettings.HpgTestFolder);
				}
				// A standalone result folder named the same way as in a course run: date, time,
				// version and .RoMC.
				out_folder = Path.Combine(HpgSettings.HpgTestFolder, date + "-" + times + "V" + BodyFile.Version.ToString() + ".RoMC");

				if (!Directory.Exists(out_folder)) {
					Directory.CreateDirectory(out_folder);
				}

				//---------------
				//コメントファイルの作成
				string pathCommentFile = System.IO.Path.Combine(out_folder, "Comment.txt");
				System.IO.TextWriter writingFileComment = new System.IO.StreamWriter(pathCommentFile);
				writingFileComment.WriteLine(evaluationName);
				writingFileComment.Close();
			}
			else {
				//コースの中にいる場合
				//フォルダ名用
				times = DateTime.Now.ToString("HH-mm-ss-fff", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
				date = DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);

				//出力フォルダ作成
				out_folder = Path.Combine(out_folder, date + "-" + times + "V" + BodyFile.Version.ToString() + ".RoMC");

				//フォルダの作成
				if (!Directory.Exists(out_folder)) {
					Directory.CreateDirectory(out_folder);
				}

				//---------------
				//コメントファイルの作成
				string pathCommentFile = System.IO.Path.Combine(out_folder, "Comment.txt");
				System.IO.TextWriter writingFileComment = new System.IO.StreamWriter(pathCommentFile);
				writingFileComment.WriteLine(evaluationName);
				writingFileComment.Close();
			}

			//指定フォルダにファイル出力
			this.myEvaluationModel.OutputFile(out_folder + @"\" + evaluationName + "-" + date + "-" + times + "_question.csv");

			//Scoreの計算処理
			foreach (var item in myEvaluationXml.evaluationInfo.EvaluationResultList) {
				// myscore and totalScore restart at zero for each result item and are not read
				// after the call; OutputScore runs only after every item has been calculated.
				double myscore = 0;
				double totalScore = 0;

				this.myEvaluationModel.ClacScore(item, ref myscore, ref totalScore);
			}

			//Score処理
			this.myEvaluationModel.OutputScore(out_folder + @"\" + evaluationName + "-" + date + "-" + times + "_score.csv");

			//close
			Close();

			//CourseResultのリフレッシュ
			CourseResult.CourseResultHelper.Refresh_CurseResult();

			//CourseExecuteHelper関連の動き
			if (CourseResult.CourseExecuteHelper.courseExecuteActive) {
				//CourseExecute_Nextを実行させる
				CourseResult.CourseExecuteHelper.CourseExecute_Next(0);
			}
		}

		//キャンセルボタンを押した挙動
		private void newAlertDialog_sendButtonPressed(bool cancel, bool ok) {
			// Clearing the reference lets the next confirm show a new alert; Activate brings focus
			// back to this window.
			newAlertDialog = null;
			Activate();
		}

		/// <summary>
		/// Turns title-bar dragging on or off and records which side the window currently sits on.
		/// </summary>
		public void SetIsMovable(bool active, SettingPosition settingPosition) {
			this.settingPosition = settingPosition;
			IsMovable = active;
		}

		private void grid_HeadTitle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			// マウスの現在位置を記憶する
			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
				// Stored relative to the main window, so MouseMove compares positions in the same
				// coordinates.
				mousePosition = e.GetPosition(MainWindow.myMainWindows);
			}
		}

		private void grid_HeadTitle_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
			// 左ボタンが押されてない場合は戻る
			if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed || !this.IsMovable) {
				return;
			}

			// マウスの今の位置をと記憶位置の差を出してWindow位置を移動する
			System.Windows.Point nowPosition = e.GetPosition(MainWindow.myMainWindows);

			// Only the horizontal direction from the press point matters, and the window snaps to
			// a pane's left edge instead of following the pointer. For example, pressed at X=300
			// on the Right side, reaching X=280 moves it to workSpace_View_Menu1, and it returns
			// only after passing X=300 again.
			if (nowPosition.X < mousePosition.X && settingPosition == SettingPosition.Right) {
				settingPosition = SettingPosition.Left;
				System.Windows.Point changePosition = WorkSpace.workSpace_View_Menu1.PointToScreen(new System.Windows.Point(0, 0));
				Left = changePosition.X;
			}

			// Re-reads the position; since the two checks need opposite sides of the press point,
			// at most one of them fires per event.
			nowPosition = e.GetPosition(MainWindow.myMainWindows);
			if (nowPosition.X > mousePosition.X && settingPosition == SettingPosition.Left) {
				settingPosition = SettingPosition.Right;
				System.Windows.Point changePosition = WorkSpace.workSpace_View_Menu2.PointToScreen(new System.Windows.Point(0, 0));
				Left = changePosition.X;

			}
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {

		}
	}
}
