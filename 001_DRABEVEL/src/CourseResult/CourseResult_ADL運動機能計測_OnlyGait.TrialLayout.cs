/*
 * Fills, prints and exports the gait-only measurement result page. InitializeComponent builds the
 * whole control tree in code and assigns every named field, so the constructor calls it before it
 * touches any control. The constructor then chooses the print image from the theme colour,
 * resolves link data and loads or generates the QR image. The fill methods copy gait values into
 * text blocks or turn ankle heights into a chart series. The button handlers refresh, print, zoom
 * or switch pages, and the CSV export chains several output classes over the course list, storing
 * its results in shared fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Grid = System.Windows.Controls.Grid;

namespace DRABEVEL.CourseResult
{
	/// <summary>
	/// ※※※ＡＤＬ項目と参照可能な通過率の関係※※※
	/// [顕著傾向]
	/// ↓ 通過率はほぼ歩行速度に影響される傾向がある（歩行速度右しか通過率下がってない項目あり。のためNG）
	/// ・①立位姿勢Ａ　歩行速度
	/// ・②30秒椅子立ち上がり　歩行速度　速度（全体）
	/// 
	/// ↓ 立位体幹伸展　→　　通過率（全体、左、右）の顕著な傾向が見られない。
	/// [類似性明記不可]
	/// ※ ADLランクはそれぞれの項目の伸展で見ないといけない 
	/// → FIM に対する共通点が見られない   （通過率に対する総合的な分析は必要かもしれない）
	/// ・③座位姿勢　←→ 立位姿勢Ａ
	/// ・④立位姿勢Ｂ　　　　　　
	/// ・立位姿勢（②において参照したかった）
	/// 
	/// ※　今回参照不可な ADL項目
	/// ・⑤上肢到達点
	/// ・⑥座位体幹伸展
	/// ・⑦座位体幹回旋・側屈
	/// ・⑧立位体幹回旋・側屈
	/// </summary>

	/// <summary>
	/// ※参考文献
	/// 1)機能的自立度評価法（FIM）
	/// 2)リハバンク
	///		・リハ１：上肢リーチ
	///		・リハ３：立位姿勢
	///		・リハ４：Sit Reach
	///		・リハ６：座位姿勢
	///		・リハ７：座ったり立ったり
	///		・リハ９：歩行姿勢
	/// 
	/// </summary>
	public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
	{
		#region ClassMember
		/// <summary>
		/// Created with the page; btPrint_Click builds its own separate TitleBar to read the
		/// selected course list.
		/// </summary>
		TitleBar titleBar = new TitleBar();
		/// <summary>
		/// Set to a placeholder at the start of every CSV export and replaced by the output folder
		/// only after the folder checks pass, so a failed export leaves the placeholder.
		/// </summary>
		string _CSVDataPath;

		// 項目名・得点の2dimbyte配列にデータを格納（ADL項目 FIM）（項目を増やす場合は増やす）
		byte[,] Fim_Score = new byte[13, 22];
		#endregion

		#region Method

		#region WalkSpeed

		/// <summary>
		/// Copies the left, right and average gait summaries of one OnlyGaitData into the page-3
		/// text blocks as strings, without formatting or conversion.
		/// </summary>
		void setAverageData(OnlyGaitData data)
		{
			txt_2019Main_AverageLeft_Name.Text = data.Left.left_name;
			txt_2019Main_AverageLeft_StrideLength.Text = data.Left.left_strideLength;
			txt_2019Main_AverageLeft_Separation.Text = data.Left.left_separation;
			txt_2019Main_AverageLeft_Speed.Text = data.Left.left_speed;

			txt_2019Main_AverageRight_Name.Text = data.Right.right_name;
			txt_2019Main_AverageRight_StrideLength.Text = data.Right.right_strideLength;
			txt_2019Main_AverageRight_Separation.Text = data.Right.right_separation;
			txt_2019Main_AverageRight_Speed.Text = data.Right.right_speed;

			// 平均速度
			txt_2019Main_Average_Name.Text = data.Average.average_name;
			txt_2019Main_Average_StrideLength.Text = data.Average.average_strideLength;
			txt_2019Main_Average_Separation.Text = data.Average.average_separation;
			txt_2019Main_Average_Speed.Text = data.Average.average_speed;
		}

		/// <summary>
		/// Copies ten per-trial rows into the page-3 table; data.Actual must hold at least ten
		/// entries, since indexes 0 to 9 are read directly and fewer entries throw before the later
		/// rows are set.
		/// </summary>
		void setCurrentData(OnlyGaitData data)
		{
			txt_2019Main_Current_Name_1.Text = data.Actual[0].current_name;
			txt_2019Main_Current_StrideLength_1.Text = data.Actual[0].current_strideLength;
			txt_2019Main_Current_Separation_1.Text = data.Actual[0].current_separation;
			txt_2019Main_Current_Speed_1.Text = data.Actual[0].current_speed;
			txt_2019Main_Current_Frame_1.Text = data.Actual[0].current_frame;

			txt_2019Main_Current_Name_2.Text = data.Actual[1].current_name;
			txt_2019Main_Current_StrideLength_2.Text = data.Actual[1].current_strideLength;
			txt_2019Main_Current_Separation_2.Text = data.Actual[1].current_separation;
			txt_2019Main_Current_Speed_2.Text = data.Actual[1].current_speed;
			txt_2019Main_Current_Frame_2.Text = data.Actual[1].current_frame;

			txt_2019Main_Current_Name_3.Text = data.Actual[2].current_name;
			txt_2019Main_Current_StrideLength_3.Text = data.Actual[2].current_strideLength;
			txt_2019Main_Current_Separation_3.Text = data.Actual[2].current_separation;
			txt_2019Main_Current_Speed_3.Text = data.Actual[2].current_speed;
			txt_2019Main_Current_Frame_3.Text = data.Actual[2].current_frame;

			txt_2019Main_Current_Name_4.Text = data.Actual[3].current_name;
			txt_2019Main_Current_StrideLength_4.Text = data.Actual[3].current_strideLength;
			txt_2019Main_Current_Separation_4.Text = data.Actual[3].current_separation;
			txt_2019Main_Current_Speed_4.Text = data.Actual[3].current_speed;
			txt_2019Main_Current_Frame_4.Text = data.Actual[3].current_frame;

			txt_2019Main_Current_Name_5.Text = data.Actual[4].current_name;
			txt_2019Main_Current_StrideLength_5.Text = data.Actual[4].current_strideLength;
			txt_2019Main_Current_Separation_5.Text = data.Actual[4].current_separation;
			txt_2019Main_Current_Speed_5.Text = data.Actual[4].current_speed;
			txt_2019Main_Current_Frame_5.Text = data.Actual[4].current_frame;

			txt_2019Main_Current_Name_6.Text = data.Actual[5].current_name;
			txt_2019Main_Current_StrideLength_6.Text = data.Actual[5].current_strideLength;
			txt_2019Main_Current_Separation_6.Text = data.Actual[5].current_separation;
			txt_2019Main_Current_Speed_6.Text = data.Actual[5].current_speed;
			txt_2019Main_Current_Frame_6.Text = data.Actual[5].current_frame;

			txt_2019Main_Current_Name_7.Text = data.Actual[6].current_name;
			txt_2019Main_Current_StrideLength_7.Text = data.Actual[6].current_strideLength;
			txt_2019Main_Current_Separation_7.Text = data.Actual[6].current_separation;
			txt_2019Main_Current_Speed_7.Text = data.Actual[6].current_speed;
			txt_2019Main_Current_Frame_7.Text = data.Actual[6].current_frame;

			txt_2019Main_Current_Name_8.Text = data.Actual[7].current_name;
			txt_2019Main_Current_StrideLength_8.Text = data.Actual[7].current_strideLength;
			txt_2019Main_Current_Separation_8.Text = data.Actual[7].current_separation;
			txt_2019Main_Current_Speed_8.Text = data.Actual[7].current_speed;
			txt_2019Main_Current_Frame_8.Text = data.Actual[7].current_frame;

			txt_2019Main_Current_Name_9.Text = data.Actual[8].current_name;
			txt_2019Main_Current_StrideLength_9.Text = data.Actual[8].current_strideLength;
			txt_2019Main_Current_Separation_9.Text = data.Actual[8].current_separation;
			txt_2019Main_Current_Speed_9.Text = data.Actual[8].current_speed;
			txt_2019Main_Current_Frame_9.Text = data.Actual[8].current_frame;

			txt_2019Main_Current_Name_10.Text = data.Actual[9].current_name;
			txt_2019Main_Current_StrideLength_10.Text = data.Actual[9].current_strideLength;
			txt_2019Main_Current_Separation_10.Text = data.Actual[9].current_separation;
			txt_2019Main_Current_Speed_10.Text = data.Actual[9].current_speed;
			txt_2019Main_Current_Frame_10.Text = data.Actual[9].current_frame;
		}
		#endregion

		#region Score(QR)
		//----------  Score(QR)描画  ----------//
		private void setAttributionScore(string pas)
		{
			//---------- img load ----------//
			//Qrコード用画像ロード
			System.IO.FileStream QR_ImageFileStream = new System.IO.FileStream(pas, System.IO.FileMode.Open);
			// Each of the three images is loaded the same way: open a stream, decode it, set it as
			// the BitmapImage source between BeginInit and EndInit, then close the stream. Only
			// the first path comes from the caller; the other two are fixed relative paths, so a
			// missing file throws FileNotFoundException out of this method.
			BitmapFrame QR_image_Frame = BitmapFrame.Create(QR_ImageFileStream);
			BitmapImage client_score_QR = new BitmapImage();
			client_score_QR.BeginInit();
			client_score_QR.StreamSource = QR_ImageFileStream;
			client_score_QR.EndInit();
			QR_ImageFileStream.Close();
			//グループデータ用画像ロード
			System.IO.FileStream Data_ImageFileStream = new System.IO.FileStream(@"..\..\img\img\Out_GroupData.bmp", System.IO.FileMode.Open);
			BitmapFrame data_image_Frame = BitmapFrame.Create(Data_ImageFileStream);
			BitmapImage client_score_Data = new BitmapImage();
			client_score_Data.BeginInit();
			client_score_Data.StreamSource = Data_ImageFileStream;
			client_score_Data.EndInit();
			Data_ImageFileStream.Close();

			//テスト、任意の文言の追加画像
			System.IO.FileStream test_ImageFileStream = new System.IO.FileStream(@"..\..\img\img\Out_Message.bmp", System.IO.FileMode.Open);
			BitmapFrame test_image_Frame = BitmapFrame.Create(test_ImageFileStream);
			BitmapImage client_score_test = new BitmapImage();
			client_score_test.BeginInit();
			client_score_test.StreamSource = test_ImageFileStream;
			client_score_test.EndInit();
			test_ImageFileStream.Close();

			// The three images go to the score page in a fixed order: the caller's QR image, then
			// the group data image, then the message image.
			this.img_ClientCopy_1.Source = client_score_QR;
			this.img_ClientCopy_2.Source = client_score_Data;
			this.img_ClientCopy_3.Source = client_score_test;
		}
		#endregion

		#region Graph(GaitData)
		/// <summary>
		/// Draws only arOrader[0] as one red line on chart_Client, with x running from 1 to the
		/// array length; any further rows in the jagged array are ignored.
		/// </summary>
		void setClientGraph(double[][] arOrader)
		{
			ChartArea chartArea1 = new ChartArea();
			Series series = new Series();

			// Existing series are removed so each call shows a single line; the new area is added
			// to ChartAreas without clearing the areas already there.
			chart_Client.Series.Clear();
			chartArea1.AxisX.LabelStyle.Font = new System.Drawing.Font("Consolas", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			chartArea1.AxisY.LabelStyle.Font = new System.Drawing.Font("Consolas", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);

			chartArea1.AxisX.TitleFont = new System.Drawing.Font("Microsoft YaHei", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			chartArea1.AxisY.TitleFont = new System.Drawing.Font("Microsoft YaHei", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);

			chart_Client.ChartAreas.Add(chartArea1);
			// The series is tied to its area by the name string, so it only appears if an area
			// with this name exists in chart_Client.
			series.ChartArea = "ChartArea1";
			series.ChartType = SeriesChartType.Line;

			series.BorderWidth = 5;
			series.Color = System.Drawing.Color.FromArgb(255, 0, 0);

			for (int i = 0; i < (arOrader[0].Length); ++i)
			{
				series.Points.AddXY(i + 1, arOrader[0][i]);
			}

			// 表示位置を真ん中として値を挿入
			int mid_height = 1200 / 2;
			// The axes are fixed rather than fitted to the data: X spans 0 to 1920 and Y spans 0
			// to 1200 (mid_height 600 doubled), so values above 1200 fall outside the plot.
			int mid_width = 1920 / 2;
			chartArea1.AxisX.Maximum = 1920;
			chartArea1.AxisX.Minimum = 0;
			chartArea1.AxisY.Maximum = mid_height * 2;
			chartArea1.AxisY.Minimum = 0;

			// 必須！！
			// オプション類は ここの下に書かないと動きません！！！
			// Areaの設定（2回目）
			chartArea1.AxisY.Interval = 500; // 値間隔
			// Labels every 500 on Y and every 150 on X, e.g. X labels at 0, 150, 300 and on up to
			// 1800.
			chartArea1.AxisX.Interval = 150; // 値間隔
			chartArea1.AxisY.ScaleView.Zoomable = true; //Y軸スケール設定（Y軸ズーム機能ON）
			chartArea1.AxisX.IntervalOffset = 0; //水平方向のオフセットを指定

			// The series is added last, after all area options are set.
			chart_Client.Series.Add(series);
		}

		/// <summary>
		/// Builds the single-row ankle-height array for setClientGraph from one CoursePoint; any
		/// exception is logged under the name shown in the catch and no chart is drawn.
		/// </summary>
		void setClientGraphData(CoursePoint p)
		{
			try
			{
				bool bClimbingStairs = false;
				int FirstFrame = 0;
				int EndFrame = 0;

				// MeasurementFlag 1 means the stairs range stored on the point; any other value
				// starts at frame 2 and ends at the pause frame from the configuration.
				if (p.MeasurementFlag == 1)
				{
					bClimbingStairs = true;
					FirstFrame = p.GaitStairs.FirstFrame;
					EndFrame = p.GaitStairs.EndFrame;
				}
				else
				{
					FirstFrame = 2;
					EndFrame = this._Config._claim._PauseInfo._PauseFrame;
				}
				TaskLogger.Trace("起点：" + FirstFrame + "\n終点：" + EndFrame);


				double[][] gData = new double[1][];

				// データ確認値
				int DataCount = 0;
				// DataCount is EndFrame capped at the number of frames, e.g. EndFrame 500 with 420
				// frames gives 420; a negative EndFrame makes the array allocation below throw.
				if (EndFrame > p._Frame.Length)
					DataCount = p._Frame.Length;
				else
					DataCount = EndFrame;


				//歩行グラフ
				gData[0] = new double[DataCount];
				// max_frame applies the same cap as DataCount, so the loops below never index past
				// either gData[0] or p._Frame.
				int max_frame = EndFrame;
				if (EndFrame > p._Frame.Length)
					max_frame = p._Frame.Length;

				// Entries before FirstFrame stay 0 in both branches, so frames 0 and 1 are always
				// plotted as 0 in the walking case.
				if (bClimbingStairs == true)
				{
					// 階段昇降（値に 10 かけてる。これは片方だけ傾く人のflat化による高さの縮小を誤魔化すためのマジックナンバー）
					for (int i = FirstFrame; i < max_frame; i++)
					{
						// Stairs values are rounded to one decimal before scaling, e.g. ankleY
						// 12.34 becomes 12.3 and then 123.
						gData[0][i] = Convert.ToSingle(Math.Round(Convert.ToSingle(p._Frame[i].ankleY), 1) * 10);
					}
				}
				else
				{
					// 歩行（値に 10 かけてる。これは片方だけ傾く人のflat化による高さの縮小を誤魔化すためのマジックナンバー）
					for (int i = FirstFrame; i < max_frame; i++)
					{
						// Walking values are scaled without rounding, e.g. ankleY 12.34 becomes
						// about 123.4.
						gData[0][i] = Convert.ToSingle(Convert.ToSingle(p._Frame[i].ankleY) * 10);
					}
				}

				// max_frame / 3 is computed in integer arithmetic before conversion, e.g. 301
				// frames give 100.
				double extrapolation_x = max_frame / 3;
				double extrapolation_y = 0.25;
				// Starting at FirstFrame, every leading value of 900 or more is replaced by 0.25
				// until the first value below 900 is found. The break compares two values that
				// never change inside the loop. If every value from FirstFrame onward is 900 or
				// more, the index runs past the array and the catch below logs it.
				for (int First = FirstFrame; gData[0][First] >= 900; First++)
				{
					if (extrapolation_x >= max_frame)
						break;

					gData[0][First] = Convert.ToSingle(extrapolation_y);
				}

				this.setClientGraph(gData);
			}
			catch (Exception ex)
			{
				TaskLogger.Error("__setGraphData", ex);
			}
		}

		#endregion
		#endregion

		#region Constructor
		/// <summary>
		/// Order matters here: controls must exist before any field is used, and pageName must be
		/// set before it is passed to getQR and getSnapshootFileName.
		/// </summary>
		public CourseResult_ADL運動機能計測_OnlyGait(TrialData trialData, ref AKIRA.Config config)
			: base(trialData, ref config)
		{
			InitializeComponent();

			// ページ名設定
			if (Convert.ToInt32(this._Config._claim._PauseInfo._PauseCode) > 0) {
				// pageName is only replaced when the pause code parses to a positive integer;
				// otherwise the value from the base class stays.
				pageName = "CourseResult_ADL運動機能計測_OnlyGait";
			}

			this.Title = "実測（歩行のみ）";



			//印刷時にナビゲーションボタンが映り込まないように非表示にする
			grid_controls.Visibility = System.Windows.Visibility.Hidden;
			//div2_017 no.4 2019/03/05 get QR image function
			//QRコードのパス設定
			string dataName = GeneralUtils.getFileName(this.trialData.path_data);
			// targetFolder is the data file's folder plus an Img subfolder, and projectName is the
			// data file name up to its first underscore, e.g. "P01_walk" gives "P01".
			string folderName = GeneralUtils.getFolderName(this.trialData.path_data);
			string targetFolder = folderName+"\\Img\\";
			string projectName = dataName.Split('_')[0];
			// The Img subfolder is created only when the configuration's folder-split flag is set;
			// targetFolder is passed to getLinkData either way.
			if (this._Config.格納_動作分析フォルダ区分フラグ)
			{
				GeneralUtils.CreateDirectory(folderName + "\\Img");
			}
			//初期化
			this.init();
			//印刷時にナビゲーションボタンが映り込まないように非表示にする
			grid_controls.Visibility = System.Windows.Visibility.Hidden;
			// FindResource throws if no Entity_Color resource is found; the colour's ARGB string
			// selects one of three themed print images, and any other colour falls back to the
			// plain image.
			SolidColorBrush entity_color = (SolidColorBrush)this.FindResource("Entity_Color");
			switch (entity_color.Color.ToString())
			{
				case "#FF549F2D":
					img_QR.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\..\img\img\Print_Image_green.bmp", UriKind.Relative));
					break;
				case "#FFFF9635":
					img_QR.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\..\img\img\Print_Image_orange.bmp", UriKind.Relative));
					break;
				case "#FF954F72":
					img_QR.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\..\img\img\Print_Image_purple.bmp", UriKind.Relative));
					break;
				default:
					img_QR.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\..\img\img\Print_Image.bmp", UriKind.Relative));
					break;
			}
			//エンティティ情報、リンク情報新規作成
			FindEntityData findEntityData = new FindEntityData();
			LinkAttributeData.Link linkData = new LinkAttributeData.Link();
			findEntityData = getFindEntityData(this.trialData.path_data);
			// Link data depends on the entity and key IDs from the entity lookup, so the lookup
			// must come first; both feed the QR and the snapshot file name.
			linkData = this.getLinkData(findEntityData.EntityID, findEntityData.KeyInfoID, targetFolder, this.trialData.path_data);
			//QRを画像化して、指定フォルダに格納
			string qrImgPath = "";
			string qr_path = getQrImagePath();
			// With no stored QR path, a QR image is generated under a path built by ImgWriter from
			// the data folder; otherwise the stored path is used and the image is sized to the
			// current img_QR width and height.
			if (qr_path == null || qr_path == "")
			{
				string stv_path = ImgWriter.setPath(folderName, "QrImg");
				img_QR.Source = CourseResult_QR.getQR(stv_path, pageName, ref qrImgPath, "動作タイプ.csv", linkData);
			}
			else
			{
				double dWidth = img_QR.Width;
				double dHeight = img_QR.Height;
				img_QR.Source = CourseResult_QR.getQR(qr_path, pageName,ref qrImgPath, "動作タイプ.csv", projectName, linkData, dWidth, dHeight);
			}
			//図出力時のファイル名を設定
			snapshootFileName = CourseResult_Util.getSnapshootFileName(this, linkData);
			// systemName comes from the same entity lookup that supplied the link IDs.
			systemName = findEntityData.SystemName;
		}
		#endregion

		#region Event
		private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			close();
		}

		/// <summary>
		/// Rebuilds the page from the same trial data and hands the new instance to the host
		/// window. When trialData is null both checks are skipped and the rebuild still runs.
		/// </summary>
		private void btRefresh_Click(object sender, System.EventArgs e)
		{
			// 記録変換の終了判定が1以下のときは、処理を行わない
			if (this.trialData != null)
			{
				// Only FirstEvaluation equal to 2 allows a refresh; any other value shows a wait
				// message and returns.
				if (this.trialData.FirstEvaluation != 2)
				{
					ShosaibiMessageBox.Show("まだ解析が終了しておりません。\nしばらく待ってから再度ご確認ください。", "リフレッシュ");
					return;
				}
				// ファイル存在確認
				string filepath;
				// The evaluation folder is the configured base folder plus EvaluationData and the
				// key-info ID; the refresh stops if it does not exist yet.
				filepath = this._Config._claim.Info.PathBaseFolder + "\\EvaluationData\\" + this.trialData.KeyInfo.KeyInfoID;
				if (!System.IO.Directory.Exists(filepath))
				{
					ShosaibiMessageBox.Show("更新するにはデータがまだ足りません。\nしばらく待ってから再度ご確認ください。", "リフレッシュ");
					return;
				}

			}
			CourseResult_ADL運動機能計測_OnlyGait new_obj = new CourseResult_ADL運動機能計測_OnlyGait(this.trialData, ref this._Config);
			sender_window.refresh(new_obj, false);
		}

		/// <summary>
		/// Prints the four printable grids (pages 1 to 3 and the score page) through
		/// Print.output_X, each under FileName plus _COURSE and its 1-based position.
		/// </summary>
		private void btPrint_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			System.Windows.FrameworkElement[] CourseResult;
			CourseResult = new System.Windows.FrameworkElement[4];
			CourseResult[0] = gridToPrint_1;
			CourseResult[1] = gridToPrint_2;
			CourseResult[2] = gridToPrint_3;
			CourseResult[3] = gridToPrint_Score;
			TitleBar title;
			title = new TitleBar();
			string FileName = Print.OutputFileName(this._outputFilePath, "実測_歩行のみ", this.trialData.KeyInfo);

			// コース数分、for文を回す。
			if (title.SelectProject.CourseName.CheckCourseList.Length != 0)
			{
				// With a non-empty course list, all four grids are printed once for every entry
				// equal to clacOutput(), so two matching entries print the set twice under the
				// same names.
				for (int I = 0; I < title.SelectProject.CourseName.CheckCourseList.Length; I++)
				{
					if (title.SelectProject.CourseName.CheckCourseList[I] == clacOutput())
					{
						for (int c = 0; c < CourseResult.Length; ++c)
							if (CourseResult[c] != null) {
								Print.output_X(CourseResult[c], FileName + "_COURSE" + (c + 1), this);
							}
					}
				}

			}
			else
			{
				// With an empty course list, grids are printed by position for as many courses as
				// are loaded.
				for (int c = 0; c < courses.Count; ++c)
				{
					if (CourseResult[c] != null)
					{
						Print.output_X(CourseResult[c], FileName + "_COURSE" + (c + 1), this);
					}
				}   
			}

			// 実測として出力したときは以下の項目にフラグを立てる
			this._Config._ResultMeasured = true;
			// After printing, the configuration is marked as measured rather than approximate and
			// saved, so the flags persist.
			this._Config._ResultApproximate = false;
			this._Config.saveSetting();
		}

		private void BtZoom_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Toggles between a fixed height of 600 and NaN, which lets WPF size the panel to its
			// content; both scroll offsets return to 0 so the view starts at the top left.
			stackPanel_Main.Height = (stackPanel_Main.Height == 600) ? Double.NaN : 600;
			//スクロールバーをリセット（水平方向）
			this.scroll_viewer.ScrollToHorizontalOffset(0.0);
			//スクロールバーをリセット（垂直方向）
			this.scroll_viewer.ScrollToVerticalOffset(0.0);
		}

		private void btEvaluationInfo_Click(object sender, System.Windows.RoutedEventArgs e)
		{
		    // Each evaluation button asks the host window to switch to the user control of the
		    // given type.
		    sender_window.transition(typeof(userControl_EvaluationInfo));
		}

		private void btEvaluationFim_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            sender_window.transition(typeof(UserControl_Result_FIM));
		}

		private void btEvaluationWhodas_Click(object sender, System.Windows.RoutedEventArgs e)
		{
		    sender_window.transition(typeof(UserControl_Result_WHODAS));
		}

		private void btEvaluationBi_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            sender_window.transition(typeof(UserControl_Result_BI));
		}

		/// <summary>
		/// Writes the CSV set for this trial into a time-stamped folder under the evaluation
		/// folder: the ARGS, project and analysed files first, then per-course results, then the
		/// main CSV and the walk CSVs.
		/// </summary>
		private void btExportCSV_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			_CSVDataPath = "初期化";
			// 記録変換の終了判定が1以下のときは、処理を行わない
			if (this.trialData != null)
				if (this.trialData.FirstEvaluation < 1)
				{
					// データ無かったらアラート出して処理も抜ける。
					if (ShosaibiMessageBox.Show("まだ解析が終了してません。\nマーカレス設計室のIDとパスワードを入力してください。", "解析未完了", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
					{
						// If the user confirms, an ML data output is produced for the trial and
						// its run time is logged; export then continues. Cancel ends the export.
						DateTime starttime = DateTime.Now;
						//OpenPose結果バッチファイルを格納
						Output_MLdata output = new Output_MLdata(this._Config.CsvOutputFolderPath, this.trialData);

						output.Execution();

						TaskLogger.Info("__Args.csv出力時間： " + (DateTime.Now - starttime).TotalSeconds);
					}
					else
					{
						return;
					}

                }

            // 記録変換の終了判定が1以上、3未満のときは、処理を行わない
            if (this.trialData != null)
                if (this.trialData.FirstEvaluation >= 1 && this.trialData.FirstEvaluation < 3) {
                    // FirstEvaluation of 1 or 2 stops the export; this check runs after the prompt
                    // above, so a confirmed prompt can still end here.
                    ShosaibiMessageBox.Show("まだ解析IDが取得できておりません。\nしばらく待ってから再度ご確認ください。", "CSV出力");
                    return;
                }

            // 年齢算定
            DateTime Acquisition_day_time = this.trialData.KeyInfo.AcqTime;
			DateTime Birthday = TaskData.OldPersonData.Birthday;
			// The date is the first space-separated token of txt_date, which setLabelAttribution
			// fills from the acquisition date; if it does not parse, the current time is used, and
			// the age is the Year part of getAgeDetail from the birthday to that date.
			string[] strundArray = txt_date.Text.Split(' ');
			DateTime dt;
			bool ret_Date = DateTime.TryParse(strundArray[0], out dt);

			if (!ret_Date)
			{
				try
				{
					dt = DateTime.Now;
				}
				catch (Exception ex)
				{
					System.Console.WriteLine(ex);//日時オーバーフローエラー対策
				}

			}
			//年齢を算出(誕生日で年齢を算定)
			int iAge = 計算用メソッド.getAgeDetail(Birthday, dt).Year;

			// ファイル存在確認
			string filepath;
			// The same evaluation-folder check as refresh; without the folder the export stops
			// before anything is written.
			filepath = this._Config._claim.Info.PathBaseFolder + "\\EvaluationData\\" + this.trialData.KeyInfo.KeyInfoID;
			if (!System.IO.Directory.Exists(filepath))
			{
				ShosaibiMessageBox.Show("更新するにはデータがまだ足りません。\nしばらく待ってから再度ご確認ください。", "CSV出力");
				return;
			}

			// 出力先のパス
			filepath += "\\" + DateTime.Now.ToString(CSV_OnlyGait.CommonConst.NON_REAL_TIME_STR + "_GaitData_COURSE");

			// コピー処理した中身を代入しておく
			_CSVDataPath = filepath;
			{
				// When the course count differs from the constant, courses is replaced by the
				// first countExistsCourse courses, or by all of them if the count is larger, e.g.
				// 3 courses with a count of 5 gives all 3, and with a count of 2 gives the first
				// 2.
				if (this.trialData.countExistsCourse() != CommonConst.NON_REAL_TIME_INT)
				{
					courses = this.trialData.countExistsCourse() > this.trialData.Courses.Length ?

						 this.trialData.Courses.ToList() :

						 this.trialData.Courses.ToList().GetRange(0, this.trialData.countExistsCourse());
				}
				else {
					// Otherwise the png files in the evaluation folder (in its Img subfolder when
					// the split flag is set) are grouped into a table whose row is the course
					// number parsed from each file name and whose column is the file's position.
					string targetFolder = CommonConst.NON_REAL_TIME_STR;
					targetFolder += this._Config.格納_動作分析フォルダ区分フラグ ? "\\Img" : "";

					string sr = this.trialData.path_EvaluationIdFolder + "\\" + targetFolder;
					string[] files = System.IO.Directory.GetFiles(sr, "*.png");   // 該当フォルダのファイル名を取得

					//二次元配列定義
					string[,] courseImgPath = new string[CommonConst.NON_REAL_TIME_INT, files.Length];  // フォルダの数に応じて可変に

					//二次元配列にpath格納
					int i = 0;
					foreach (string s in files) // ファイル数だけ繰り返す
					{
						// Int32.Parse throws if courseNo returns a non-number, and the row index
						// must be below CommonConst.NON_REAL_TIME_INT.
						courseImgPath[Int32.Parse(courseNo(Path.GetFileName(s))), i] = s;
						i++;
					}

					//コースの個数を作る
					for (int j = 0; j <= Int32.Parse(courseImgPath[0, 0]); j++)
					{
						// Empty CourseData objects are appended to the existing courses list, one
						// more than the number parsed from the table's first cell; the list is not
						// cleared first.
						courses.Add(new CourseData());
					}
				}
			}

			// The time-stamped output folder is created just before the first file is written into
			// it.
			if (!System.IO.Directory.Exists(filepath))
			{
				System.IO.Directory.CreateDirectory(filepath);
			}

			// - - - - - - - - - COURSE_ARGS.csv作成開始 - - - - - - - - -
			Output_ARGSCsv output_courseArgs_CSV = new Output_ARGSCsv(courses, this.trialData, filepath);
			output_courseArgs_CSV.Execution();
			// - - - - - - - - - COURSE_ARGS.csv作成終了 - - - - - - - - -

			// - - - - - - - - - PROJECT_ARGS.csv作成開始 - - - - - - - - -
			Output_ProjectArgs output_Project = new Output_ProjectArgs(filepath, this._Config, courses);
			output_Project.Execution();
			// - - - - - - - - - PROJECT_ARGS.csv作成終了 - - - - - - - - -

			// - - - - - - - - - CSV_Analysed.csv作成開始 - - - - - - - - -
			{
				Output_CSVAnalysed output_csvAnalysed = new Output_CSVAnalysed(filepath, this.trialData);
				output_csvAnalysed.Execution();
			}
			// - - - - - - - - - CSV_Analysed.csv作成終了 - - - - - - - - -

			int iCount_graph;
			// The number of results to build is the trial's course array length, or the loaded
			// course list when the count equals 999999.
			if (this.trialData.countExistsCourse() != 999999)
			{
				iCount_graph = this.trialData.Courses.Length;
			}
			else
			{
				iCount_graph = courses.Count;
			}

			//--------------------------------データを整形して出力- - - - - - - - - - 
			TimeSpan time1 = new TimeSpan(10, 0, 0);
			for (int i = 0; i < iCount_graph; i++)
			{
				DateTime startTime;

				// iExportCount is a field that keeps its value across exports. With it at 0, the
				// pass for i = 0 leaves it 0 and the pass for i = 1 sets it to 1, so the pass for
				// i = 2 breaks. At most two hashtables are built per call; a later call that
				// starts with it above 0 builds none.
				if (iExportCount > 0)//事前に出力していたらすぐに出力
				{
					break;
				}

				//______________________________________________事前処理
				// コース名_Start2End
				startTime = DateTime.Now;
				iExportCount = i;
				// 何個目かをカウント
				int count = courses.ToList().Count;
				Hashtable hashtable = new Hashtable();
				// 各項目の解析データ格納場所
				List<double[]> analysisValues = new List<double[]>();
				// 各項目の解析データ格納場所
				List<string[]> analysisLabels = new List<string[]>();
				// 出力ディレクトリの指定がなく、メソッドに与える引数がこれじゃどうしようもないので作っておく。
				List<List<Motion>[]> motions_Row = new List<List<Motion>[]>();

				// Healthy-value motions are built for every course on each pass, using the same
				// course-count rule as above.
				int iCourseCount;
				if (this.trialData.countExistsCourse() != 999999)
				{
					iCourseCount = this.trialData.Courses.Length;
				}
				else
				{
					iCourseCount = courses.Count;
				}
				//--------------------------------------------creat -> 健常値のmotions作成
				for (var j = 0; j < iCourseCount; j++)
				{
					CourseData loopCourseData = courses[j];
					// The course is passed by ref, so preprocessing can change the local
					// loopCourseData; its motions_Row result is collected per course.
					PreprocessingCsvForArgos cls_preprocessing = new PreprocessingCsvForArgos(ref loopCourseData);
					cls_preprocessing.Execution(true);
					motions_Row.Add(cls_preprocessing.motions_Row);
				}

				//------------------------------------------- creat -> csv作成のためのprocedure
				parameterOfArg param = new parameterOfArg();

				// param carries everything the procedure needs: course count and current index,
				// output path, age, before and after speeds, trial data, fresh output helpers,
				// courses and the collected motions.
				param.iCount = iCount_graph;//全コースの数
				param.iNowCourse = i;//何コース目か(0-iCount_graph)
				param.filepath = filepath;//出力先path
				param.iAge = iAge;//年齢
				param.fSpeed_Before = (float)fSpeed_Before;//実測歩行の速度
				param.fSpeed_After = (float)fSpeed_After; //実測歩行の速度
				param.trialData = this.trialData;//非リアルデータ
				param.CommonConst = new CommonConst();//共通定数
				param.outputHiarawaCSV = new Output_HiarawaCSV();//出力クラス
				param.outputMotionCSV = new Output_MotionCSV();
				param.outputDataCSV = new Output_DataCSV();
				param.outputStairsCSV = new Output_StairsCSV();
				param.courses = courses;//コースデータ

				param.motions_Row = motions_Row;//健常値

				//------------------------------------------- creat -> 健常値取得と出力
				using (var outputArgs_procedure = new Output_ArgsProcedure())
				{
					// The procedure returns an updated param; its motions, HIRASAWA values and
					// KAKEI labels replace the local lists.
					param = outputArgs_procedure.allPlace_procedure(param);

					motions_Row = param.motions_Row;
					analysisValues = param.HIRASAWA;
					analysisLabels = param.KAKEI;
					// When enough rows come back, the second element of each of the first three
					// value rows is passed to setPerson_Age_Sex_Address as text.
					if (analysisValues != null && analysisValues.Count > 1)
					{
						this.setPerson_Age_Sex_Address(analysisValues[0][1].ToString(), analysisValues[1][1].ToString(), analysisValues[2][1].ToString());
					}

					// datetime四捨五入
					startTime = Output_DataUtil.ceilDateTime(startTime, time1);

					hashtable["AnalysisValues"] = analysisValues;
					hashtable["AnalysisLabels"] = analysisLabels;
					hashtable["Date"] = startTime;
				}
				// outputResultCsvData is a field, so results from earlier exports stay in it and
				// are sorted together with the new ones.
				outputResultCsvData.Add(hashtable);

			}

			// hashtableの出力ソート（Date順）
			outputResultCsvData.Sort(delegate (Hashtable h1, Hashtable h2) {
				// Sorting by Date ascending fixes which hashtable sits at each index used by the
				// write loop below.
				return ((DateTime)h1["Date"]).CompareTo((DateTime)h2["Date"]);
				});

			Output_MainCSV output_MainCsv = new Output_MainCSV(filepath, trialData, iAge, this.trialData.path_EvaluationIdFolder, this);
			Output_WalkCSV output_WalkCsv = new Output_WalkCSV(filepath);


			// The main CSV is written once, before the walk files.
			output_MainCsv.writeCsvMain();

			// Walk files are written for indexes 0 to iExportCount - 1 of the sorted list, e.g.
			// with iExportCount 1 only the earliest entry is written.
			for (int i = 0; i < iExportCount; i++)
			{
				output_WalkCsv.multiple_write(
										(List<double[]>)outputResultCsvData[i]["AnalysisValues"],
										(List<string[]>)outputResultCsvData[i]["AnalysisLabels"],
										filepath,
										i
				);
			}
		}
		#endregion

		#region 基本属性情報描画
		//基本属性情報描画
		private void setLabelAttribution(string dockey)
		{
			// The same patient ID and acquisition date go into the header of every page, so each
			// printed grid carries them.
			txt_patientCode.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode2.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode3.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode4.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode5.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode6.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode7.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode8.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode9.Text = this.trialData.KeyInfo.NumberID;
			txt_patientCode_E3.Text = this.trialData.KeyInfo.NumberID;

			txt_date.Text = this.trialData.KeyInfo.AcqDate;
			txt_date2.Text = this.trialData.KeyInfo.AcqDate;
			txt_date3.Text = this.trialData.KeyInfo.AcqDate;
			txt_date4.Text = this.trialData.KeyInfo.AcqDate;
			txt_date5.Text = this.trialData.KeyInfo.AcqDate;
			txt_date6.Text = this.trialData.KeyInfo.AcqDate;
			txt_date7.Text = this.trialData.KeyInfo.AcqDate;
			txt_date8.Text = this.trialData.KeyInfo.AcqDate;
			txt_date9.Text = this.trialData.KeyInfo.AcqDate;
			txt_date_E3.Text = this.trialData.KeyInfo.AcqDate;

			//img
			if (this._Config.getOperationClinicName() != null && this._Config.getOperationClinicName() != "")
			{
				// Logo images are built only when a clinic name is set; otherwise the logo images
				// keep whatever source they already had.
				img_logo.Source = logoImgText(this._Config.getOperationClinicName(), 32);
				img_logo2.Source = logoImgText(this._Config.getOperationClinicName(), 32);

			}
		}

		#endregion

		// Image クラスの Source へ設定する値を文字列から作成する.
		public ImageSource logoImgText(string str, int Fsize)
		{
			// Draws the text on a white 262 by 262 canvas with a 1-pixel black border and turns it
			// into an image through getImageData.
			var canvas = new Canvas();
			canvas.Width = 262;
			canvas.Height = 262;
			canvas.Background = System.Windows.Media.Brushes.White;

			var textblock = new TextBlock();
			textblock.Text = str;
			textblock.Foreground = System.Windows.Media.Brushes.Black;
			textblock.FontFamily = new System.Windows.Media.FontFamily("MS Gothic");
			textblock.FontSize = Fsize;
			textblock.Width = 262;
			textblock.Height = 262;
			// The text wraps and is centred horizontally inside the 262-pixel block; long names
			// keep wrapping to further lines within the block.
			textblock.TextWrapping = TextWrapping.Wrap;
			textblock.TextAlignment = TextAlignment.Center;
			textblock.VerticalAlignment = VerticalAlignment.Center;

			// Border
			var border = new Border();
			border.BorderBrush = System.Windows.Media.Brushes.Black;
			border.BorderThickness = new Thickness(1);
			border.Width = 262;
			border.Height = 262;
			canvas.Children.Add(border);

			// The border is added before the text block, so the text is drawn on top of it.
			canvas.Children.Add(textblock);

			return getImageData(canvas);
		}

		#region Layout
		// ナビゲーション
		Button btnClose, btPrint, btZoom, btRefresh, btExportCSV;
		/// <summary>
		/// The navigation buttons, scroll viewer and main stack panel are all created by
		/// InitializeComponent; grid_controls holds the buttons and is hidden by the constructor
		/// for printing.
		/// </summary>
		Button btEvaluation_info, btEvaluation_fim, btEvaluation_whodas, btEvaluation_bi;
		Image btSnapshootImage;
		Grid grid_controls;
		ScrollViewer scroll_viewer;
		StackPanel stackPanel_Main;

		// 印刷ページ
		Grid grid1, gridToPrint_1, grid2, gridToPrint_2, grid3, gridToPrint_3;
		/// <summary>
		/// Each page is an outer grid holding a gridToPrint grid, and the inner grids are the
		/// elements handed to printing.
		/// </summary>
		Grid grid_Score, gridToPrint_Score, grid_PatientInfo, gridToPrint_PatientInfo, grid_FIM, gridToPrint_FIM;
		Grid grid_WhoDas_1, gridToPrint_WhoDas_1, grid_WhoDas_2, gridToPrint_WhoDas_2;
		Grid grid_BI_1, gridToPrint_BI_1, grid_BI_2, gridToPrint_BI_2;

		// 1ページ目
		TextBlock txt_CourseName, txt_patientCode, txt_date, txt_comment;
		/// <summary>
		/// img_QR first gets the themed print image and is then replaced by the QR image in the
		/// constructor.
		/// </summary>
		Image img_logo, img_QR;
		Image img_WheelchairSittingPosture_1, img_WheelchairSittingPosture_2, img_WheelchairSittingPosture_3;
		TextBlock txt_WheelchairSittingPosture_1, txt_WheelchairSittingPosture_2;
		Image img_UpperLimb_1, img_UpperLimb_2, img_UpperLimb_3;
		TextBlock txt_UpperLimb_left, txt_UpperLimb_right;
		Image img_SitReach_1, img_SitReach_2, img_SitReach_3;
		TextBlock txt_SitReach_1, txt_SitReach_2;
		Image img_SitReach_Left_1, img_SitReach_Left_2, img_SitReach_Right_1, img_SitReach_Right_2;
		TextBlock txt_SitReach_Left, txt_SitReach_right;

		// 2ページ目
		TextBlock txt_patientCode2, txt_date2, txt_number2;
		Image img_logo2;
		Image img_StandingPosture_1, img_StandingPosture_2, img_StandingPosture_3;
		TextBlock txt_StandingPosture_1, txt_StandingPosture_2;
		Image img_StandReach_1, img_StandReach_2, img_StandReach_3;
		TextBlock txt_StandReach_1, txt_StandReach_2;
		Image img_StandReach_Left_1, img_StandReach_Left_2, img_StandReach_Right_1, img_StandReach_Right_2;
		TextBlock txt_StandReach_Left, txt_StandReach_right;
		Image img_SitDown_1, img_SitDown_2, img_SitDown_3;
		TextBlock txt_SitDown_1, txt_SitDown_2;

		// 3ページ目（歩行）
		TextBlock txt_patientCode_E3, txt_date_E3;
		/// <summary>
		/// The page-3 gait table: average, left and right rows filled by setAverageData, and ten
		/// trial rows filled by setCurrentData.
		/// </summary>
		TextBlock txt_2019Main_AverageTitle;
		TextBlock txt_2019Main_AverageLeft_Name, txt_2019Main_AverageLeft_StrideLength, txt_2019Main_AverageLeft_Separation, txt_2019Main_AverageLeft_Speed;
		TextBlock txt_2019Main_AverageRight_Name, txt_2019Main_AverageRight_StrideLength, txt_2019Main_AverageRight_Separation, txt_2019Main_AverageRight_Speed;
		TextBlock txt_2019Main_Average_Name, txt_2019Main_Average_StrideLength, txt_2019Main_Average_Separation, txt_2019Main_Average_Speed;
		TextBlock txt_2019Main_CurrentTitle;
		TextBlock txt_2019Main_Current_Name_1, txt_2019Main_Current_StrideLength_1, txt_2019Main_Current_Separation_1, txt_2019Main_Current_Speed_1, txt_2019Main_Current_Frame_1;
		TextBlock txt_2019Main_Current_Name_2, txt_2019Main_Current_StrideLength_2, txt_2019Main_Current_Separation_2, txt_2019Main_Current_Speed_2, txt_2019Main_Current_Frame_2;
		TextBlock txt_2019Main_Current_Name_3, txt_2019Main_Current_StrideLength_3, txt_2019Main_Current_Separation_3, txt_2019Main_Current_Speed_3, txt_2019Main_Current_Frame_3;
		TextBlock txt_2019Main_Current_Name_4, txt_2019Main_Current_StrideLength_4, txt_2019Main_Current_Separation_4, txt_2019Main_Current_Speed_4, txt_2019Main_Current_Frame_4;
		TextBlock txt_2019Main_Current_Name_5, txt_2019Main_Current_StrideLength_5, txt_2019Main_Current_Separation_5, txt_2019Main_Current_Speed_5, txt_2019Main_Current_Frame_5;
		TextBlock txt_2019Main_Current_Name_6, txt_2019Main_Current_StrideLength_6, txt_2019Main_Current_Separation_6, txt_2019Main_Current_Speed_6, txt_2019Main_Current_Frame_6;
		TextBlock txt_2019Main_Current_Name_7, txt_2019Main_Current_StrideLength_7, txt_2019Main_Current_Separation_7, txt_2019Main_Current_Speed_7, txt_2019Main_Current_Frame_7;
		TextBlock txt_2019Main_Current_Name_8, txt_2019Main_Current_StrideLength_8, txt_2019Main_Current_Separation_8, txt_2019Main_Current_Speed_8, txt_2019Main_Current_Frame_8;
		TextBlock txt_2019Main_Current_Name_9, txt_2019Main_Current_StrideLength_9, txt_2019Main_Current_Separation_9, txt_2019Main_Current_Speed_9, txt_2019Main_Current_Frame_9;
		TextBlock txt_2019Main_Current_Name_10, txt_2019Main_Current_StrideLength_10, txt_2019Main_Current_Separation_10, txt_2019Main_Current_Speed_10, txt_2019Main_Current_Frame_10;
		Image img_Walk_1, img_Walk_2, imgChart2_1, imgChart2_2, img_Walk_ALL;
		/// <summary>
		/// These charts are WinForms charts hosted in WPF through addChart.
		/// </summary>
		Chart chart2_1, chart2_2;

		// スコア
		TextBlock txt_patientCode4, txt_date4, txt_ClientScore;
		Image img_ClientCopy_1, img_ClientCopy_2, img_ClientCopy_3, imgChart_Client;
		/// <summary>
		/// chart_Client is the chart that setClientGraph clears and redraws.
		/// </summary>
		Chart chart_Client;

		// 患者情報
		TextBlock txt_patientCode3, txt_date3, txt_Patient_Gender, txt_Patient_Years;
		/// <summary>
		/// The checkboxes record the patient's disorders, diseases and aids.
		/// </summary>
		TextBox txt_Patient_Commnet;
		OneWayCheckBox cbox_LocomotorDisorders_Spine, cbox_LocomotorDisorders_Hipe_L, cbox_LocomotorDisorders_Hipe_R;
		OneWayCheckBox cbox_LocomotorDisorders_Knee_L, cbox_LocomotorDisorders_Knee_R, cbox_LocomotorDisorders_Shoulder_L, cbox_LocomotorDisorders_Shoulder_R;
		OneWayCheckBox cbox_Disease_Cerebrovascular_L, cbox_Disease_Cerebrovascular_R, cbox_Disease_Neuromuscular_L, cbox_Disease_Neuromuscular_R;
		OneWayCheckBox cbox_OtherDisease_Heart, cbox_OtherDisease_Respiratory, cbox_OtherDisease_Dementia;
		OneWayCheckBox cbox_OtherDisease_CaneUse, cbox_OtherDisease_WalkerUse, cbox_OtherDisease_WheelchairUse;

		// FIM
		TextBlock txt_patientCode9, txt_date9, txt_Score_Fim_Total;
		/// <summary>
		/// Thirteen FIM rows, A to M, each with seven score cells.
		/// </summary>
		TextBlock txt_FIM_A_1, txt_FIM_A_2, txt_FIM_A_3, txt_FIM_A_4, txt_FIM_A_5, txt_FIM_A_6, txt_FIM_A_7;
		TextBlock txt_FIM_B_1, txt_FIM_B_2, txt_FIM_B_3, txt_FIM_B_4, txt_FIM_B_5, txt_FIM_B_6, txt_FIM_B_7;
		TextBlock txt_FIM_C_1, txt_FIM_C_2, txt_FIM_C_3, txt_FIM_C_4, txt_FIM_C_5, txt_FIM_C_6, txt_FIM_C_7;
		TextBlock txt_FIM_D_1, txt_FIM_D_2, txt_FIM_D_3, txt_FIM_D_4, txt_FIM_D_5, txt_FIM_D_6, txt_FIM_D_7;
		TextBlock txt_FIM_E_1, txt_FIM_E_2, txt_FIM_E_3, txt_FIM_E_4, txt_FIM_E_5, txt_FIM_E_6, txt_FIM_E_7;
		TextBlock txt_FIM_F_1, txt_FIM_F_2, txt_FIM_F_3, txt_FIM_F_4, txt_FIM_F_5, txt_FIM_F_6, txt_FIM_F_7;
		TextBlock txt_FIM_G_1, txt_FIM_G_2, txt_FIM_G_3, txt_FIM_G_4, txt_FIM_G_5, txt_FIM_G_6, txt_FIM_G_7;
		TextBlock txt_FIM_H_1, txt_FIM_H_2, txt_FIM_H_3, txt_FIM_H_4, txt_FIM_H_5, txt_FIM_H_6, txt_FIM_H_7;
		TextBlock txt_FIM_I_1, txt_FIM_I_2, txt_FIM_I_3, txt_FIM_I_4, txt_FIM_I_5, txt_FIM_I_6, txt_FIM_I_7;
		TextBlock txt_FIM_J_1, txt_FIM_J_2, txt_FIM_J_3, txt_FIM_J_4, txt_FIM_J_5, txt_FIM_J_6, txt_FIM_J_7;
		TextBlock txt_FIM_K_1, txt_FIM_K_2, txt_FIM_K_3, txt_FIM_K_4, txt_FIM_K_5, txt_FIM_K_6, txt_FIM_K_7;
		TextBlock txt_FIM_L_1, txt_FIM_L_2, txt_FIM_L_3, txt_FIM_L_4, txt_FIM_L_5, txt_FIM_L_6, txt_FIM_L_7;
		TextBlock txt_FIM_M_1, txt_FIM_M_2, txt_FIM_M_3, txt_FIM_M_4, txt_FIM_M_5, txt_FIM_M_6, txt_FIM_M_7;

		// WHODAS 1
		TextBlock txt_patientCode5, txt_date5;
		/// <summary>
		/// WHODAS page 1 holds domains D1 to D4, each question with five answer cells.
		/// </summary>
		TextBlock txt_WhoDas_D1_1_1, txt_WhoDas_D1_1_2, txt_WhoDas_D1_1_3, txt_WhoDas_D1_1_4, txt_WhoDas_D1_1_5;
		TextBlock txt_WhoDas_D1_2_1, txt_WhoDas_D1_2_2, txt_WhoDas_D1_2_3, txt_WhoDas_D1_2_4, txt_WhoDas_D1_2_5;
		TextBlock txt_WhoDas_D1_3_1, txt_WhoDas_D1_3_2, txt_WhoDas_D1_3_3, txt_WhoDas_D1_3_4, txt_WhoDas_D1_3_5;
		TextBlock txt_WhoDas_D1_4_1, txt_WhoDas_D1_4_2, txt_WhoDas_D1_4_3, txt_WhoDas_D1_4_4, txt_WhoDas_D1_4_5;
		TextBlock txt_WhoDas_D1_5_1, txt_WhoDas_D1_5_2, txt_WhoDas_D1_5_3, txt_WhoDas_D1_5_4, txt_WhoDas_D1_5_5;
		TextBlock txt_WhoDas_D1_6_1, txt_WhoDas_D1_6_2, txt_WhoDas_D1_6_3, txt_WhoDas_D1_6_4, txt_WhoDas_D1_6_5;
		TextBlock txt_WhoDas_D2_1_1, txt_WhoDas_D2_1_2, txt_WhoDas_D2_1_3, txt_WhoDas_D2_1_4, txt_WhoDas_D2_1_5;
		TextBlock txt_WhoDas_D2_2_1, txt_WhoDas_D2_2_2, txt_WhoDas_D2_2_3, txt_WhoDas_D2_2_4, txt_WhoDas_D2_2_5;
		TextBlock txt_WhoDas_D2_3_1, txt_WhoDas_D2_3_2, txt_WhoDas_D2_3_3, txt_WhoDas_D2_3_4, txt_WhoDas_D2_3_5;
		TextBlock txt_WhoDas_D2_4_1, txt_WhoDas_D2_4_2, txt_WhoDas_D2_4_3, txt_WhoDas_D2_4_4, txt_WhoDas_D2_4_5;
		TextBlock txt_WhoDas_D2_5_1, txt_WhoDas_D2_5_2, txt_WhoDas_D2_5_3, txt_WhoDas_D2_5_4, txt_WhoDas_D2_5_5;
		TextBlock txt_WhoDas_D3_1_1, txt_WhoDas_D3_1_2, txt_WhoDas_D3_1_3, txt_WhoDas_D3_1_4, txt_WhoDas_D3_1_5;
		TextBlock txt_WhoDas_D3_2_1, txt_WhoDas_D3_2_2, txt_WhoDas_D3_2_3, txt_WhoDas_D3_2_4, txt_WhoDas_D3_2_5;
		TextBlock txt_WhoDas_D3_3_1, txt_WhoDas_D3_3_2, txt_WhoDas_D3_3_3, txt_WhoDas_D3_3_4, txt_WhoDas_D3_3_5;
		TextBlock txt_WhoDas_D3_4_1, txt_WhoDas_D3_4_2, txt_WhoDas_D3_4_3, txt_WhoDas_D3_4_4, txt_WhoDas_D3_4_5;
		TextBlock txt_WhoDas_D4_1_1, txt_WhoDas_D4_1_2, txt_WhoDas_D4_1_3, txt_WhoDas_D4_1_4, txt_WhoDas_D4_1_5;
		TextBlock txt_WhoDas_D4_2_1, txt_WhoDas_D4_2_2, txt_WhoDas_D4_2_3, txt_WhoDas_D4_2_4, txt_WhoDas_D4_2_5;
		TextBlock txt_WhoDas_D4_3_1, txt_WhoDas_D4_3_2, txt_WhoDas_D4_3_3, txt_WhoDas_D4_3_4, txt_WhoDas_D4_3_5;
		TextBlock txt_WhoDas_D4_4_1, txt_WhoDas_D4_4_2, txt_WhoDas_D4_4_3, txt_WhoDas_D4_4_4, txt_WhoDas_D4_4_5;
		TextBlock txt_WhoDas_D4_5_1, txt_WhoDas_D4_5_2, txt_WhoDas_D4_5_3, txt_WhoDas_D4_5_4, txt_WhoDas_D4_5_5;

		// WHODAS 2
		TextBlock txt_patientCode6, txt_date6;
		/// <summary>
		/// WHODAS page 2 holds domains D5 and D6, eight questions each, with five answer cells.
		/// </summary>
		TextBlock txt_WhoDas_D5_1_1, txt_WhoDas_D5_1_2, txt_WhoDas_D5_1_3, txt_WhoDas_D5_1_4, txt_WhoDas_D5_1_5;
		TextBlock txt_WhoDas_D5_2_1, txt_WhoDas_D5_2_2, txt_WhoDas_D5_2_3, txt_WhoDas_D5_2_4, txt_WhoDas_D5_2_5;
		TextBlock txt_WhoDas_D5_3_1, txt_WhoDas_D5_3_2, txt_WhoDas_D5_3_3, txt_WhoDas_D5_3_4, txt_WhoDas_D5_3_5;
		TextBlock txt_WhoDas_D5_4_1, txt_WhoDas_D5_4_2, txt_WhoDas_D5_4_3, txt_WhoDas_D5_4_4, txt_WhoDas_D5_4_5;
		TextBlock txt_WhoDas_D5_5_1, txt_WhoDas_D5_5_2, txt_WhoDas_D5_5_3, txt_WhoDas_D5_5_4, txt_WhoDas_D5_5_5;
		TextBlock txt_WhoDas_D5_6_1, txt_WhoDas_D5_6_2, txt_WhoDas_D5_6_3, txt_WhoDas_D5_6_4, txt_WhoDas_D5_6_5;
		TextBlock txt_WhoDas_D5_7_1, txt_WhoDas_D5_7_2, txt_WhoDas_D5_7_3, txt_WhoDas_D5_7_4, txt_WhoDas_D5_7_5;
		TextBlock txt_WhoDas_D5_8_1, txt_WhoDas_D5_8_2, txt_WhoDas_D5_8_3, txt_WhoDas_D5_8_4, txt_WhoDas_D5_8_5;
		TextBlock txt_WhoDas_D6_1_1, txt_WhoDas_D6_1_2, txt_WhoDas_D6_1_3, txt_WhoDas_D6_1_4, txt_WhoDas_D6_1_5;
		TextBlock txt_WhoDas_D6_2_1, txt_WhoDas_D6_2_2, txt_WhoDas_D6_2_3, txt_WhoDas_D6_2_4, txt_WhoDas_D6_2_5;
		TextBlock txt_WhoDas_D6_3_1, txt_WhoDas_D6_3_2, txt_WhoDas_D6_3_3, txt_WhoDas_D6_3_4, txt_WhoDas_D6_3_5;
		TextBlock txt_WhoDas_D6_4_1, txt_WhoDas_D6_4_2, txt_WhoDas_D6_4_3, txt_WhoDas_D6_4_4, txt_WhoDas_D6_4_5;
		TextBlock txt_WhoDas_D6_5_1, txt_WhoDas_D6_5_2, txt_WhoDas_D6_5_3, txt_WhoDas_D6_5_4, txt_WhoDas_D6_5_5;
		TextBlock txt_WhoDas_D6_6_1, txt_WhoDas_D6_6_2, txt_WhoDas_D6_6_3, txt_WhoDas_D6_6_4, txt_WhoDas_D6_6_5;
		TextBlock txt_WhoDas_D6_7_1, txt_WhoDas_D6_7_2, txt_WhoDas_D6_7_3, txt_WhoDas_D6_7_4, txt_WhoDas_D6_7_5;
		TextBlock txt_WhoDas_D6_8_1, txt_WhoDas_D6_8_2, txt_WhoDas_D6_8_3, txt_WhoDas_D6_8_4, txt_WhoDas_D6_8_5;

		// BI
		TextBlock txt_patientCode7, txt_date7, txt_patientCode8, txt_date8, txt_BI_TOTAL;
		/// <summary>
		/// Barthel index cells are named by item and point value, e.g. txt_BI_D2_15 is the 15-point
		/// cell of item 2.
		/// </summary>
		TextBlock txt_BI_D1_10, txt_BI_D1_5, txt_BI_D1_0;
		TextBlock txt_BI_D2_15, txt_BI_D2_10, txt_BI_D2_5, txt_BI_D2_0;
		TextBlock txt_BI_D3_5, txt_BI_D3_0;
		TextBlock txt_BI_D4_10, txt_BI_D4_5, txt_BI_D4_0;
		TextBlock txt_BI_D5_5, txt_BI_D5_0;
		TextBlock txt_BI_D6_15, txt_BI_D6_10, txt_BI_D6_5, txt_BI_D6_0;
		TextBlock txt_BI_D7_10, txt_BI_D7_5, txt_BI_D7_0;
		TextBlock txt_BI_D8_10, txt_BI_D8_5, txt_BI_D8_0;
		TextBlock txt_BI_D9_10, txt_BI_D9_5, txt_BI_D9_0;
		TextBlock txt_BI_D10_10, txt_BI_D10_5, txt_BI_D10_0;

		// 子要素を作成して親パネルへ追加する
		static T addChild<T>(System.Windows.Controls.Panel parent) where T : UIElement, new()
		{
			// Creates a T with its parameterless constructor, appends it to the parent's children
			// and returns it; append order is the order the children are stacked or drawn in.
			T child = new T();
			parent.Children.Add(child);
			return child;
		}

		// WindowsForms のグラフをホストに載せて親パネルへ追加する
		static Chart addChart(System.Windows.Controls.Panel parent)
		{
			// A WinForms Chart cannot be a WPF child directly, so it is wrapped in a
			// WindowsFormsHost, which is added to the parent.
			Chart chart = new Chart();
			parent.Children.Add(new WindowsFormsHost { Child = chart });
			return chart;
		}

		/// <summary>
		/// Builds the whole tree in code: the close button, the navigation buttons with their click
		/// handlers, then the scroll viewer holding a stack panel with ten pages in order. The
		/// pages are 1, 2 and 3, score, patient info, FIM, WHODAS 1 and 2, and BI 1 and 2. root
		/// becomes the page content only at the end, so every field is assigned before the
		/// constructor goes on.
		/// </summary>
		private void InitializeComponent()
		{
			Grid root = new Grid();

			btnClose = addChild<Button>(root);
			btnClose.Click += btnClose_Click;

			// ナビゲーションボタン
			grid_controls = addChild<Grid>(root);
			btPrint = addChild<Button>(grid_controls);
			btSnapshootImage = new Image();
			btPrint.Content = btSnapshootImage;
			btPrint.Click += btPrint_Click;
			btZoom = addChild<Button>(grid_controls);
			btZoom.Click += BtZoom_Click;
			btRefresh = addChild<Button>(grid_controls);
			btRefresh.Click += btRefresh_Click;
			btExportCSV = addChild<Button>(grid_controls);
			btExportCSV.Click += btExportCSV_Click;
			btEvaluation_info = addChild<Button>(grid_controls);
			btEvaluation_info.Click += btEvaluationInfo_Click;
			btEvaluation_fim = addChild<Button>(grid_controls);
			btEvaluation_fim.Click += btEvaluationFim_Click;
			btEvaluation_whodas = addChild<Button>(grid_controls);
			btEvaluation_whodas.Click += btEvaluationWhodas_Click;
			btEvaluation_bi = addChild<Button>(grid_controls);
			btEvaluation_bi.Click += btEvaluationBi_Click;

			scroll_viewer = addChild<ScrollViewer>(root);
			scroll_viewer.PreviewMouseWheel += HorizontalScrollViewer_PreviewMouseWheel;
			stackPanel_Main = new StackPanel();
			scroll_viewer.Content = stackPanel_Main;

			// 1ページ目
			grid1 = addChild<Grid>(stackPanel_Main);
			gridToPrint_1 = addChild<Grid>(grid1);
			var page1 = gridToPrint_1;
			txt_CourseName = addChild<TextBlock>(page1);
			txt_patientCode = addChild<TextBlock>(page1);
			txt_date = addChild<TextBlock>(page1);
			img_logo = addChild<Image>(page1);
			img_QR = addChild<Image>(page1);
			txt_comment = addChild<TextBlock>(page1);
			img_WheelchairSittingPosture_1 = addChild<Image>(page1);
			img_WheelchairSittingPosture_2 = addChild<Image>(page1);
			img_WheelchairSittingPosture_3 = addChild<Image>(page1);
			txt_WheelchairSittingPosture_1 = addChild<TextBlock>(page1);
			txt_WheelchairSittingPosture_2 = addChild<TextBlock>(page1);
			img_UpperLimb_1 = addChild<Image>(page1);
			img_UpperLimb_2 = addChild<Image>(page1);
			img_UpperLimb_3 = addChild<Image>(page1);
			txt_UpperLimb_left = addChild<TextBlock>(page1);
			txt_UpperLimb_right = addChild<TextBlock>(page1);
			img_SitReach_1 = addChild<Image>(page1);
			img_SitReach_2 = addChild<Image>(page1);
			img_SitReach_3 = addChild<Image>(page1);
			txt_SitReach_1 = addChild<TextBlock>(page1);
			txt_SitReach_2 = addChild<TextBlock>(page1);
			img_SitReach_Left_1 = addChild<Image>(page1);
			img_SitReach_Left_2 = addChild<Image>(page1);
			img_SitReach_Right_1 = addChild<Image>(page1);
			img_SitReach_Right_2 = addChild<Image>(page1);
			txt_SitReach_Left = addChild<TextBlock>(page1);
			txt_SitReach_right = addChild<TextBlock>(page1);

			// 2ページ目
			grid2 = addChild<Grid>(stackPanel_Main);
			gridToPrint_2 = addChild<Grid>(grid2);
			var page2 = gridToPrint_2;
			txt_patientCode2 = addChild<TextBlock>(page2);
			txt_date2 = addChild<TextBlock>(page2);
			img_logo2 = addChild<Image>(page2);
			txt_number2 = addChild<TextBlock>(page2);
			img_StandingPosture_1 = addChild<Image>(page2);
			img_StandingPosture_2 = addChild<Image>(page2);
			img_StandingPosture_3 = addChild<Image>(page2);
			txt_StandingPosture_1 = addChild<TextBlock>(page2);
			txt_StandingPosture_2 = addChild<TextBlock>(page2);
			img_StandReach_1 = addChild<Image>(page2);
			img_StandReach_2 = addChild<Image>(page2);
			img_StandReach_3 = addChild<Image>(page2);
			txt_StandReach_1 = addChild<TextBlock>(page2);
			txt_StandReach_2 = addChild<TextBlock>(page2);
			img_StandReach_Left_1 = addChild<Image>(page2);
			img_StandReach_Left_2 = addChild<Image>(page2);
			img_StandReach_Right_1 = addChild<Image>(page2);
			img_StandReach_Right_2 = addChild<Image>(page2);
			txt_StandReach_Left = addChild<TextBlock>(page2);
			txt_StandReach_right = addChild<TextBlock>(page2);
			img_SitDown_1 = addChild<Image>(page2);
			img_SitDown_2 = addChild<Image>(page2);
			img_SitDown_3 = addChild<Image>(page2);
			txt_SitDown_1 = addChild<TextBlock>(page2);
			txt_SitDown_2 = addChild<TextBlock>(page2);

			// 3ページ目（歩行）
			grid3 = addChild<Grid>(stackPanel_Main);
			gridToPrint_3 = addChild<Grid>(grid3);
			var page3 = gridToPrint_3;
			txt_patientCode_E3 = addChild<TextBlock>(page3);
			txt_date_E3 = addChild<TextBlock>(page3);
			txt_2019Main_AverageTitle = addChild<TextBlock>(page3);
			txt_2019Main_AverageLeft_Name = addChild<TextBlock>(page3); txt_2019Main_AverageLeft_StrideLength = addChild<TextBlock>(page3); txt_2019Main_AverageLeft_Separation = addChild<TextBlock>(page3); txt_2019Main_AverageLeft_Speed = addChild<TextBlock>(page3);
			txt_2019Main_AverageRight_Name = addChild<TextBlock>(page3); txt_2019Main_AverageRight_StrideLength = addChild<TextBlock>(page3); txt_2019Main_AverageRight_Separation = addChild<TextBlock>(page3); txt_2019Main_AverageRight_Speed = addChild<TextBlock>(page3);
			txt_2019Main_Average_Name = addChild<TextBlock>(page3); txt_2019Main_Average_StrideLength = addChild<TextBlock>(page3); txt_2019Main_Average_Separation = addChild<TextBlock>(page3); txt_2019Main_Average_Speed = addChild<TextBlock>(page3);
			txt_2019Main_CurrentTitle = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_1 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_1 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_1 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_1 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_1 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_2 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_2 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_2 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_2 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_2 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_3 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_3 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_3 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_3 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_3 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_4 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_4 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_4 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_4 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_4 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_5 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_5 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_5 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_5 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_5 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_6 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_6 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_6 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_6 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_6 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_7 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_7 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_7 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_7 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_7 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_8 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_8 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_8 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_8 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_8 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_9 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_9 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_9 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_9 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_9 = addChild<TextBlock>(page3);
			txt_2019Main_Current_Name_10 = addChild<TextBlock>(page3); txt_2019Main_Current_StrideLength_10 = addChild<TextBlock>(page3); txt_2019Main_Current_Separation_10 = addChild<TextBlock>(page3); txt_2019Main_Current_Speed_10 = addChild<TextBlock>(page3); txt_2019Main_Current_Frame_10 = addChild<TextBlock>(page3);
			img_Walk_1 = addChild<Image>(page3);
			img_Walk_2 = addChild<Image>(page3);
			imgChart2_1 = addChild<Image>(page3);
			chart2_1 = addChart(page3);
			imgChart2_2 = addChild<Image>(page3);
			chart2_2 = addChart(page3);
			img_Walk_ALL = addChild<Image>(page3);

			// スコア
			grid_Score = addChild<Grid>(stackPanel_Main);
			gridToPrint_Score = addChild<Grid>(grid_Score);
			var score = gridToPrint_Score;
			txt_patientCode4 = addChild<TextBlock>(score);
			txt_date4 = addChild<TextBlock>(score);
			img_ClientCopy_1 = addChild<Image>(score);
			img_ClientCopy_2 = addChild<Image>(score);
			img_ClientCopy_3 = addChild<Image>(score);
			imgChart_Client = addChild<Image>(score);
			chart_Client = addChart(score);
			txt_ClientScore = addChild<TextBlock>(score);

			// 患者情報
			grid_PatientInfo = addChild<Grid>(stackPanel_Main);
			gridToPrint_PatientInfo = addChild<Grid>(grid_PatientInfo);
			var info = gridToPrint_PatientInfo;
			txt_patientCode3 = addChild<TextBlock>(info);
			txt_date3 = addChild<TextBlock>(info);
			txt_Patient_Gender = addChild<TextBlock>(info);
			txt_Patient_Years = addChild<TextBlock>(info);
			txt_Patient_Commnet = addChild<TextBox>(info);
			cbox_LocomotorDisorders_Spine = addChild<OneWayCheckBox>(info);
			cbox_LocomotorDisorders_Hipe_L = addChild<OneWayCheckBox>(info);
			cbox_LocomotorDisorders_Hipe_R = addChild<OneWayCheckBox>(info);
			cbox_LocomotorDisorders_Knee_L = addChild<OneWayCheckBox>(info);
			cbox_LocomotorDisorders_Knee_R = addChild<OneWayCheckBox>(info);
			cbox_LocomotorDisorders_Shoulder_L = addChild<OneWayCheckBox>(info);
			cbox_LocomotorDisorders_Shoulder_R = addChild<OneWayCheckBox>(info);
			cbox_Disease_Cerebrovascular_L = addChild<OneWayCheckBox>(info);
			cbox_Disease_Cerebrovascular_R = addChild<OneWayCheckBox>(info);
			cbox_Disease_Neuromuscular_L = addChild<OneWayCheckBox>(info);
			cbox_Disease_Neuromuscular_R = addChild<OneWayCheckBox>(info);
			cbox_OtherDisease_Heart = addChild<OneWayCheckBox>(info);
			cbox_OtherDisease_Respiratory = addChild<OneWayCheckBox>(info);
			cbox_OtherDisease_Dementia = addChild<OneWayCheckBox>(info);
			cbox_OtherDisease_CaneUse = addChild<OneWayCheckBox>(info);
			cbox_OtherDisease_WalkerUse = addChild<OneWayCheckBox>(info);
			cbox_OtherDisease_WheelchairUse = addChild<OneWayCheckBox>(info);

			// FIM
			grid_FIM = addChild<Grid>(stackPanel_Main);
			gridToPrint_FIM = addChild<Grid>(grid_FIM);
			var fim = gridToPrint_FIM;
			txt_patientCode9 = addChild<TextBlock>(fim);
			txt_date9 = addChild<TextBlock>(fim);
			txt_FIM_A_1 = addChild<TextBlock>(fim); txt_FIM_A_2 = addChild<TextBlock>(fim); txt_FIM_A_3 = addChild<TextBlock>(fim); txt_FIM_A_4 = addChild<TextBlock>(fim); txt_FIM_A_5 = addChild<TextBlock>(fim); txt_FIM_A_6 = addChild<TextBlock>(fim); txt_FIM_A_7 = addChild<TextBlock>(fim);
			txt_FIM_B_1 = addChild<TextBlock>(fim); txt_FIM_B_2 = addChild<TextBlock>(fim); txt_FIM_B_3 = addChild<TextBlock>(fim); txt_FIM_B_4 = addChild<TextBlock>(fim); txt_FIM_B_5 = addChild<TextBlock>(fim); txt_FIM_B_6 = addChild<TextBlock>(fim); txt_FIM_B_7 = addChild<TextBlock>(fim);
			txt_FIM_C_1 = addChild<TextBlock>(fim); txt_FIM_C_2 = addChild<TextBlock>(fim); txt_FIM_C_3 = addChild<TextBlock>(fim); txt_FIM_C_4 = addChild<TextBlock>(fim); txt_FIM_C_5 = addChild<TextBlock>(fim); txt_FIM_C_6 = addChild<TextBlock>(fim); txt_FIM_C_7 = addChild<TextBlock>(fim);
			txt_FIM_D_1 = addChild<TextBlock>(fim); txt_FIM_D_2 = addChild<TextBlock>(fim); txt_FIM_D_3 = addChild<TextBlock>(fim); txt_FIM_D_4 = addChild<TextBlock>(fim); txt_FIM_D_5 = addChild<TextBlock>(fim); txt_FIM_D_6 = addChild<TextBlock>(fim); txt_FIM_D_7 = addChild<TextBlock>(fim);
			txt_FIM_E_1 = addChild<TextBlock>(fim); txt_FIM_E_2 = addChild<TextBlock>(fim); txt_FIM_E_3 = addChild<TextBlock>(fim); txt_FIM_E_4 = addChild<TextBlock>(fim); txt_FIM_E_5 = addChild<TextBlock>(fim); txt_FIM_E_6 = addChild<TextBlock>(fim); txt_FIM_E_7 = addChild<TextBlock>(fim);
			txt_FIM_F_1 = addChild<TextBlock>(fim); txt_FIM_F_2 = addChild<TextBlock>(fim); txt_FIM_F_3 = addChild<TextBlock>(fim); txt_FIM_F_4 = addChild<TextBlock>(fim); txt_FIM_F_5 = addChild<TextBlock>(fim); txt_FIM_F_6 = addChild<TextBlock>(fim); txt_FIM_F_7 = addChild<TextBlock>(fim);
			txt_FIM_G_1 = addChild<TextBlock>(fim); txt_FIM_G_2 = addChild<TextBlock>(fim); txt_FIM_G_3 = addChild<TextBlock>(fim); txt_FIM_G_4 = addChild<TextBlock>(fim); txt_FIM_G_5 = addChild<TextBlock>(fim); txt_FIM_G_6 = addChild<TextBlock>(fim); txt_FIM_G_7 = addChild<TextBlock>(fim);
			txt_FIM_H_1 = addChild<TextBlock>(fim); txt_FIM_H_2 = addChild<TextBlock>(fim); txt_FIM_H_3 = addChild<TextBlock>(fim); txt_FIM_H_4 = addChild<TextBlock>(fim); txt_FIM_H_5 = addChild<TextBlock>(fim); txt_FIM_H_6 = addChild<TextBlock>(fim); txt_FIM_H_7 = addChild<TextBlock>(fim);
			txt_FIM_I_1 = addChild<TextBlock>(fim); txt_FIM_I_2 = addChild<TextBlock>(fim); txt_FIM_I_3 = addChild<TextBlock>(fim); txt_FIM_I_4 = addChild<TextBlock>(fim); txt_FIM_I_5 = addChild<TextBlock>(fim); txt_FIM_I_6 = addChild<TextBlock>(fim); txt_FIM_I_7 = addChild<TextBlock>(fim);
			txt_FIM_J_1 = addChild<TextBlock>(fim); txt_FIM_J_2 = addChild<TextBlock>(fim); txt_FIM_J_3 = addChild<TextBlock>(fim); txt_FIM_J_4 = addChild<TextBlock>(fim); txt_FIM_J_5 = addChild<TextBlock>(fim); txt_FIM_J_6 = addChild<TextBlock>(fim); txt_FIM_J_7 = addChild<TextBlock>(fim);
			txt_FIM_K_1 = addChild<TextBlock>(fim); txt_FIM_K_2 = addChild<TextBlock>(fim); txt_FIM_K_3 = addChild<TextBlock>(fim); txt_FIM_K_4 = addChild<TextBlock>(fim); txt_FIM_K_5 = addChild<TextBlock>(fim); txt_FIM_K_6 = addChild<TextBlock>(fim); txt_FIM_K_7 = addChild<TextBlock>(fim);
			txt_FIM_L_1 = addChild<TextBlock>(fim); txt_FIM_L_2 = addChild<TextBlock>(fim); txt_FIM_L_3 = addChild<TextBlock>(fim); txt_FIM_L_4 = addChild<TextBlock>(fim); txt_FIM_L_5 = addChild<TextBlock>(fim); txt_FIM_L_6 = addChild<TextBlock>(fim); txt_FIM_L_7 = addChild<TextBlock>(fim);
			txt_FIM_M_1 = addChild<TextBlock>(fim); txt_FIM_M_2 = addChild<TextBlock>(fim); txt_FIM_M_3 = addChild<TextBlock>(fim); txt_FIM_M_4 = addChild<TextBlock>(fim); txt_FIM_M_5 = addChild<TextBlock>(fim); txt_FIM_M_6 = addChild<TextBlock>(fim); txt_FIM_M_7 = addChild<TextBlock>(fim);
			txt_Score_Fim_Total = addChild<TextBlock>(fim);

			// WHODAS 1
			grid_WhoDas_1 = addChild<Grid>(stackPanel_Main);
			gridToPrint_WhoDas_1 = addChild<Grid>(grid_WhoDas_1);
			var who1 = gridToPrint_WhoDas_1;
			txt_patientCode5 = addChild<TextBlock>(who1);
			txt_date5 = addChild<TextBlock>(who1);
			txt_WhoDas_D1_1_1 = addChild<TextBlock>(who1); txt_WhoDas_D1_1_2 = addChild<TextBlock>(who1); txt_WhoDas_D1_1_3 = addChild<TextBlock>(who1); txt_WhoDas_D1_1_4 = addChild<TextBlock>(who1); txt_WhoDas_D1_1_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D1_2_1 = addChild<TextBlock>(who1); txt_WhoDas_D1_2_2 = addChild<TextBlock>(who1); txt_WhoDas_D1_2_3 = addChild<TextBlock>(who1); txt_WhoDas_D1_2_4 = addChild<TextBlock>(who1); txt_WhoDas_D1_2_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D1_3_1 = addChild<TextBlock>(who1); txt_WhoDas_D1_3_2 = addChild<TextBlock>(who1); txt_WhoDas_D1_3_3 = addChild<TextBlock>(who1); txt_WhoDas_D1_3_4 = addChild<TextBlock>(who1); txt_WhoDas_D1_3_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D1_4_1 = addChild<TextBlock>(who1); txt_WhoDas_D1_4_2 = addChild<TextBlock>(who1); txt_WhoDas_D1_4_3 = addChild<TextBlock>(who1); txt_WhoDas_D1_4_4 = addChild<TextBlock>(who1); txt_WhoDas_D1_4_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D1_5_1 = addChild<TextBlock>(who1); txt_WhoDas_D1_5_2 = addChild<TextBlock>(who1); txt_WhoDas_D1_5_3 = addChild<TextBlock>(who1); txt_WhoDas_D1_5_4 = addChild<TextBlock>(who1); txt_WhoDas_D1_5_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D1_6_1 = addChild<TextBlock>(who1); txt_WhoDas_D1_6_2 = addChild<TextBlock>(who1); txt_WhoDas_D1_6_3 = addChild<TextBlock>(who1); txt_WhoDas_D1_6_4 = addChild<TextBlock>(who1); txt_WhoDas_D1_6_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D2_1_1 = addChild<TextBlock>(who1); txt_WhoDas_D2_1_2 = addChild<TextBlock>(who1); txt_WhoDas_D2_1_3 = addChild<TextBlock>(who1); txt_WhoDas_D2_1_4 = addChild<TextBlock>(who1); txt_WhoDas_D2_1_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D2_2_1 = addChild<TextBlock>(who1); txt_WhoDas_D2_2_2 = addChild<TextBlock>(who1); txt_WhoDas_D2_2_3 = addChild<TextBlock>(who1); txt_WhoDas_D2_2_4 = addChild<TextBlock>(who1); txt_WhoDas_D2_2_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D2_3_1 = addChild<TextBlock>(who1); txt_WhoDas_D2_3_2 = addChild<TextBlock>(who1); txt_WhoDas_D2_3_3 = addChild<TextBlock>(who1); txt_WhoDas_D2_3_4 = addChild<TextBlock>(who1); txt_WhoDas_D2_3_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D2_4_1 = addChild<TextBlock>(who1); txt_WhoDas_D2_4_2 = addChild<TextBlock>(who1); txt_WhoDas_D2_4_3 = addChild<TextBlock>(who1); txt_WhoDas_D2_4_4 = addChild<TextBlock>(who1); txt_WhoDas_D2_4_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D2_5_1 = addChild<TextBlock>(who1); txt_WhoDas_D2_5_2 = addChild<TextBlock>(who1); txt_WhoDas_D2_5_3 = addChild<TextBlock>(who1); txt_WhoDas_D2_5_4 = addChild<TextBlock>(who1); txt_WhoDas_D2_5_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D3_1_1 = addChild<TextBlock>(who1); txt_WhoDas_D3_1_2 = addChild<TextBlock>(who1); txt_WhoDas_D3_1_3 = addChild<TextBlock>(who1); txt_WhoDas_D3_1_4 = addChild<TextBlock>(who1); txt_WhoDas_D3_1_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D3_2_1 = addChild<TextBlock>(who1); txt_WhoDas_D3_2_2 = addChild<TextBlock>(who1); txt_WhoDas_D3_2_3 = addChild<TextBlock>(who1); txt_WhoDas_D3_2_4 = addChild<TextBlock>(who1); txt_WhoDas_D3_2_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D3_3_1 = addChild<TextBlock>(who1); txt_WhoDas_D3_3_2 = addChild<TextBlock>(who1); txt_WhoDas_D3_3_3 = addChild<TextBlock>(who1); txt_WhoDas_D3_3_4 = addChild<TextBlock>(who1); txt_WhoDas_D3_3_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D3_4_1 = addChild<TextBlock>(who1); txt_WhoDas_D3_4_2 = addChild<TextBlock>(who1); txt_WhoDas_D3_4_3 = addChild<TextBlock>(who1); txt_WhoDas_D3_4_4 = addChild<TextBlock>(who1); txt_WhoDas_D3_4_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D4_1_1 = addChild<TextBlock>(who1); txt_WhoDas_D4_1_2 = addChild<TextBlock>(who1); txt_WhoDas_D4_1_3 = addChild<TextBlock>(who1); txt_WhoDas_D4_1_4 = addChild<TextBlock>(who1); txt_WhoDas_D4_1_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D4_2_1 = addChild<TextBlock>(who1); txt_WhoDas_D4_2_2 = addChild<TextBlock>(who1); txt_WhoDas_D4_2_3 = addChild<TextBlock>(who1); txt_WhoDas_D4_2_4 = addChild<TextBlock>(who1); txt_WhoDas_D4_2_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D4_3_1 = addChild<TextBlock>(who1); txt_WhoDas_D4_3_2 = addChild<TextBlock>(who1); txt_WhoDas_D4_3_3 = addChild<TextBlock>(who1); txt_WhoDas_D4_3_4 = addChild<TextBlock>(who1); txt_WhoDas_D4_3_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D4_4_1 = addChild<TextBlock>(who1); txt_WhoDas_D4_4_2 = addChild<TextBlock>(who1); txt_WhoDas_D4_4_3 = addChild<TextBlock>(who1); txt_WhoDas_D4_4_4 = addChild<TextBlock>(who1); txt_WhoDas_D4_4_5 = addChild<TextBlock>(who1);
			txt_WhoDas_D4_5_1 = addChild<TextBlock>(who1); txt_WhoDas_D4_5_2 = addChild<TextBlock>(who1); txt_WhoDas_D4_5_3 = addChild<TextBlock>(who1); txt_WhoDas_D4_5_4 = addChild<TextBlock>(who1); txt_WhoDas_D4_5_5 = addChild<TextBlock>(who1);

			// WHODAS 2
			grid_WhoDas_2 = addChild<Grid>(stackPanel_Main);
			gridToPrint_WhoDas_2 = addChild<Grid>(grid_WhoDas_2);
			var who2 = gridToPrint_WhoDas_2;
			txt_patientCode6 = addChild<TextBlock>(who2);
			txt_date6 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_1_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_1_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_1_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_1_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_1_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_2_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_2_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_2_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_2_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_2_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_3_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_3_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_3_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_3_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_3_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_4_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_4_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_4_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_4_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_4_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_5_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_5_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_5_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_5_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_5_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_6_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_6_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_6_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_6_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_6_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_7_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_7_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_7_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_7_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_7_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D5_8_1 = addChild<TextBlock>(who2); txt_WhoDas_D5_8_2 = addChild<TextBlock>(who2); txt_WhoDas_D5_8_3 = addChild<TextBlock>(who2); txt_WhoDas_D5_8_4 = addChild<TextBlock>(who2); txt_WhoDas_D5_8_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_1_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_1_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_1_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_1_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_1_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_2_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_2_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_2_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_2_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_2_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_3_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_3_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_3_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_3_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_3_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_4_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_4_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_4_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_4_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_4_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_5_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_5_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_5_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_5_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_5_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_6_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_6_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_6_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_6_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_6_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_7_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_7_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_7_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_7_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_7_5 = addChild<TextBlock>(who2);
			txt_WhoDas_D6_8_1 = addChild<TextBlock>(who2); txt_WhoDas_D6_8_2 = addChild<TextBlock>(who2); txt_WhoDas_D6_8_3 = addChild<TextBlock>(who2); txt_WhoDas_D6_8_4 = addChild<TextBlock>(who2); txt_WhoDas_D6_8_5 = addChild<TextBlock>(who2);

			// BI 1
			grid_BI_1 = addChild<Grid>(stackPanel_Main);
			gridToPrint_BI_1 = addChild<Grid>(grid_BI_1);
			var bi1 = gridToPrint_BI_1;
			txt_patientCode7 = addChild<TextBlock>(bi1);
			txt_date7 = addChild<TextBlock>(bi1);
			txt_BI_D1_10 = addChild<TextBlock>(bi1); txt_BI_D1_5 = addChild<TextBlock>(bi1); txt_BI_D1_0 = addChild<TextBlock>(bi1);
			txt_BI_D2_15 = addChild<TextBlock>(bi1); txt_BI_D2_10 = addChild<TextBlock>(bi1); txt_BI_D2_5 = addChild<TextBlock>(bi1); txt_BI_D2_0 = addChild<TextBlock>(bi1);
			txt_BI_D3_5 = addChild<TextBlock>(bi1); txt_BI_D3_0 = addChild<TextBlock>(bi1);
			txt_BI_D4_10 = addChild<TextBlock>(bi1); txt_BI_D4_5 = addChild<TextBlock>(bi1); txt_BI_D4_0 = addChild<TextBlock>(bi1);
			txt_BI_D5_5 = addChild<TextBlock>(bi1); txt_BI_D5_0 = addChild<TextBlock>(bi1);

			// BI 2
			grid_BI_2 = addChild<Grid>(stackPanel_Main);
			gridToPrint_BI_2 = addChild<Grid>(grid_BI_2);
			var bi2 = gridToPrint_BI_2;
			txt_patientCode8 = addChild<TextBlock>(bi2);
			txt_date8 = addChild<TextBlock>(bi2);
			txt_BI_D6_15 = addChild<TextBlock>(bi2); txt_BI_D6_10 = addChild<TextBlock>(bi2); txt_BI_D6_5 = addChild<TextBlock>(bi2); txt_BI_D6_0 = addChild<TextBlock>(bi2);
			txt_BI_D7_10 = addChild<TextBlock>(bi2); txt_BI_D7_5 = addChild<TextBlock>(bi2); txt_BI_D7_0 = addChild<TextBlock>(bi2);
			txt_BI_D8_10 = addChild<TextBlock>(bi2); txt_BI_D8_5 = addChild<TextBlock>(bi2); txt_BI_D8_0 = addChild<TextBlock>(bi2);
			txt_BI_D9_10 = addChild<TextBlock>(bi2); txt_BI_D9_5 = addChild<TextBlock>(bi2); txt_BI_D9_0 = addChild<TextBlock>(bi2);
			txt_BI_D10_10 = addChild<TextBlock>(bi2); txt_BI_D10_5 = addChild<TextBlock>(bi2); txt_BI_D10_0 = addChild<TextBlock>(bi2);
			txt_BI_TOTAL = addChild<TextBlock>(bi2);

			this.Content = root;
		}
		#endregion
	}
}
