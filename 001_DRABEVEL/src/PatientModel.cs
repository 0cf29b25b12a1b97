/*
 * Stores patient records as XML files and exposes their fields for WPF data binding; most setters
 * write an inherited field and then raise PropertyChanged. Each record lives at
 * <HpgSettings.HpgPatientFolder>/<code>/HpgPatient.xml. Loading first tries the serializer with
 * this class's own root element. If that throws, it reopens the file and reads it with the root
 * named "HpgPatient", so files with either root element can be read. SavePatient asks before
 * overwriting an existing file, ModifyPatient deletes it without asking, and both then call Save,
 * which writes the XML and creates a "Test" subfolder. Delete removes the whole patient folder
 * recursively.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DRABEVEL
{
	/// <summary>
	/// 患者モデル
	/// </summary>
	[Serializable]
	public class PatientModel : HpgPatient, INotifyPropertyChanged
	{
		/// <summary>
		/// プロパティ：改変者
		/// </summary>
		public string Version { get { return this.version; } set { this.version = value; this.NotifyPropertyChanged("Version"); } }
		/// <summary>
		/// プロパティ：電話番号
		/// </summary>
		public string Telephone { get { return this.telephone.Trim(); } set { this.telephone = value.Trim(); this.NotifyPropertyChanged("Telephone"); } }
		/// <summary>
		/// プロパティ：住所
		/// </summary>
		public string Address { get { return this.address.Trim(); } set { this.address = value.Trim(); this.NotifyPropertyChanged("Address"); } }
		/// <summary>
		/// プロパティ：コード
		/// </summary>
		public string Code { get { return this.code.Trim(); } set { this.code = value.Trim(); this.NotifyPropertyChanged("Code"); } }
		/// <summary>
		/// プロパティ：氏名
		/// </summary>
		public string Name { get { return this.name; } set { this.name = value; this.NotifyPropertyChanged("Name"); } }
		/// <summary>
		/// プロパティ：氏名(カナ)
		/// </summary>
		public string Furigana { get { return this.furigana; } set { this.furigana = value; this.NotifyPropertyChanged("Furigana"); } }
		/// <summary>
		/// プロパティ：性別(HpgSex)
		/// </summary>
		public HpgSex Sex { get { return this.sex; } set { this.sex = value; this.NotifyPropertyChanged("Sex"); } }
		/// <summary>
		/// プロパティ：生年月日
		/// </summary>
		public DateTime Birth { get { return this.birth; } set { this.birth = value; this.NotifyPropertyChanged("Birth"); } }
		/// <summary>
		/// プロパティ：患側(HpgSide)
		/// </summary>
		public HpgSide Side { get { return this.side; } set { this.side = value; this.NotifyPropertyChanged("Side"); } }
		/// <summary>
		/// プロパティ：発症日
		/// </summary>
		public DateTime Emerge { get { return this.emerge; } set { this.emerge = value; this.NotifyPropertyChanged("Emerge"); } }
		/// <summary>
		/// プロパティ：理学療法士
		/// </summary>
		public string Pt { get { return this.apz; } set { this.apz = value; this.NotifyPropertyChanged("Pt"); } }
		/// <summary>
		/// プロパティ：作業療法士
		/// </summary>
		public string Ot { get { return this.aqa; } set { this.aqa = value; this.NotifyPropertyChanged("Ot"); } }
		/// <summary>
		/// プロパティ：備考
		/// </summary>
		public string Comment { get { return this.comment; } set { this.comment = value; this.NotifyPropertyChanged("Comment"); } }
		/// <summary>
		/// プロパティ：ROM角度(HpgPatient.ExamineArray)
		/// </summary>
		public HpgPatient.ExamineArray Measure { get { return this.measure; } set { this.measure = value; this.NotifyPropertyChanged("Measure"); } }
		/// <summary>
		/// プロパティ：計測部位
		/// </summary>
		public int RegionIndex { get { return this.region; } set { this.region = value; this.NotifyPropertyChanged("RegionIndex"); } }
		/// <summary>
		/// プロパティ：計測部位配列
		/// </summary>
		public HpgPatient.ExamineRegion[] Regions { get { return this.regions; } set { this.regions = value; this.NotifyPropertyChanged("Regions"); } }
		/// <summary>
		/// プロパティ：計測部位
		/// </summary>
		public HpgPatient.ExamineRegion Region { get { return base.Region; } }
		/// <summary>
		/// プロパティ：テスト回答
		/// </summary>
		public HpgPatient.Survey Survey { get { return this.survey; } set { this.survey = value; this.NotifyPropertyChanged("Survey"); } }
		/// <summary>
		/// プロパティ：センサーデータ
		/// </summary>
		public HpgPatient.Sensor Sensor { get { return this.sensor; } set { this.sensor = value; this.NotifyPropertyChanged("Sensor"); } }
		/// <summary>
		/// プロパティ：患者幅ratio
		/// </summary>
		public double RatioWidth { get { return this.ratioWidth; } }
		/// <summary>
		/// プロパティ：患者長ratio
		/// </summary>
		public double RatioHeight { get { return this.ratioHeight; } }
		/// <summary>
		/// プロパティ：患側が左？
		/// </summary>
		public bool IsAffectedLeft { get { return Side == HpgSide.sideLeft; } }
		/// <summary>
		/// プロパティ：患側が右？
		/// </summary>
		public bool IsAffectedRight { get { return Side == HpgSide.sideRight; } }
		/// <summary>
		/// プロパティ：担当療法士
		/// </summary>
		[DefaultValue("")]
		public string TantouRiyousha { set; get; } = "";
		/// <summary>
		/// プロパティ：使用機関from
		/// </summary>
		[DefaultValue("")]
		public string ShiyouKikanFm { set; get; } = "";
		/// <summary>
		/// プロパティ：使用機関to
		/// </summary>
		[DefaultValue("")]
		public string ShiyouKikanTo { set; get; } = "";

		/// <summary>
		/// メソッド：患者情報インスタンス生成
		/// </summary>
		public PatientModel()
		{ }

		/// <summary>
		/// メソッド：患者情報の置き換え
		/// </summary>
		/// <param name="value">患者情報</param>
		public void Replace(PatientModel value)
		{
			// Overwrite is inherited; the three auto-properties declared only in this class are
			// then copied by hand, so a replaced model carries over the therapist and usage-period
			// strings as well.
			this.Overwrite(value);
			this.TantouRiyousha = value.TantouRiyousha;
			this.ShiyouKikanFm = value.ShiyouKikanFm;
			this.ShiyouKikanTo = value.ShiyouKikanTo;
		}

		/// <summary>
		/// プロパティ(カスタム)：最終計測日
		/// </summary>
		public DateTime LastMeasure { get { return this.lastMeasure; } set { this.lastMeasure = value; this.NotifyPropertyChanged("LastMeasure"); } }
		/// <summary>
		/// プロパティ(カスタム)：当日齢
		/// </summary>
		public int Age { get { if (birth != DateTime.MinValue) { return HpgMath.GetAge(DateTime.Today, birth); } else { return -1; } } }

		/// <summary>
		/// メソッド：コードで患者を探し段位や験者情報を患者に反映
		/// </summary>
		/// <param name="code">患者コード</param>
		/// <returns>患者クラスを返す</returns>
		public static PatientModel LoadByPatientCode(string code)
		{
			// A null code throws here, and a whitespace-only code trims to empty and yields null.
			code = code.Trim();
			if (code == String.Empty) return null;

			// For code "A01" this gives <HpgPatientFolder>/A01, and the file read below is
			// <HpgPatientFolder>/A01/HpgPatient.xml.
			string folder = HpgSettings.HpgPatientFolder + System.IO.Path.DirectorySeparatorChar + code;
			string filename = folder + System.IO.Path.DirectorySeparatorChar + "HpgPatient.xml";
			// A missing folder or file is reported as null rather than as an exception.
			if (!Directory.Exists(folder) || !File.Exists(filename)) return null;

			PatientModel patient = null;
			FileStream fs = null;
			try
			{
				// FileMode.Open fails if the file vanished after the existence check; that
				// exception is handled by the catch below.
				fs = new System.IO.FileStream(filename, System.IO.FileMode.Open);
				XmlSerializer serializer = new XmlSerializer(typeof(PatientModel));
				patient = (PatientModel)serializer.Deserialize(fs);
				// The folder's code replaces whatever code was stored in the XML. A folder that
				// has been renamed or copied therefore loads under its folder name.
				patient.Code = code;
			}
			catch (Exception)
			{
				// The first stream is closed before the same file is opened a second time.
				fs.Close();
				fs = new System.IO.FileStream(filename, System.IO.FileMode.Open);
				// Second attempt, for files whose root element is "HpgPatient" rather than the
				// default root of this class.
				XmlSerializer serializer = new XmlSerializer(typeof(PatientModel), new XmlRootAttribute("HpgPatient"));
				// If this retry also throws, the exception leaves the method after the finally
				// block runs.
				patient = (PatientModel)serializer.Deserialize(fs);
				patient.Code = code;
			}
			finally
			{
				// Closes whichever stream is open at this point, on both the normal path and the
				// retry path.
				fs.Close();
			}

			return patient;
		}

		/// <summary>
		/// メソッド：パスで患者を探し段位や験者情報を患者に反映
		/// </summary>
		/// <param name="path">患者ファイルのパス</param>
		/// <returns>患者クラスを返す</returns>
		public static PatientModel LoadByPath(string path)
		{
			PatientModel patient = null;
			FileStream fs = null;

			// Unlike LoadByPatientCode, the Code here comes from the file itself and is not
			// overridden by the folder name.
			if (!File.Exists(path)) return null;

			try
			{
				fs = new System.IO.FileStream(path, System.IO.FileMode.Open);
				XmlSerializer serializer = new XmlSerializer(typeof(PatientModel));
				patient = (PatientModel)serializer.Deserialize(fs);
			}
			catch (Exception)
			{
				// fs is null only if opening the file failed, so the guard avoids closing a stream
				// that never opened.
				if (fs != null) fs.Close();
				fs = new System.IO.FileStream(path, System.IO.FileMode.Open);
				// Same fallback as LoadByPatientCode: reread with the root element "HpgPatient".
				XmlSerializer serializer = new XmlSerializer(typeof(PatientModel), new XmlRootAttribute("HpgPatient"));
				patient = (PatientModel)serializer.Deserialize(fs);
			}
			finally
			{
				if (fs != null) fs.Close();
			}

			return patient;
		}

		/// <summary>
		/// メソッド：患者情報の変更
		/// </summary>
		/// <param name="_patient">患者クラスを渡す</param>
		/// <returns>変更成功時はtrueを返す</returns>
		public static bool ModifyPatient(PatientModel _patient)
		{
			// The Code getter trims, so a whitespace-only code also counts as empty and stops here
			// with a message.
			if (_patient.Code == String.Empty)
			{
				MessageBox.Show("コードが入力されていません。");
				return false;
			}

			string folder = HpgSettings.HpgPatientFolder + System.IO.Path.DirectorySeparatorChar + _patient.Code;
			string filename = folder + "\\" + "HpgPatient.xml";
			// The old file is removed without confirmation; Save recreates the folder and the
			// file.
			if (Directory.Exists(folder) && File.Exists(filename)) File.Delete(filename);

			// Save's true or false is passed straight back as this method's result.
			return Save(_patient);
		}

		/// <summary>
		/// メソッド：患者情報の保存
		/// </summary>
		/// <param name="_patient">患者クラスを渡す</param>
		/// <returns>保存成功時はtrueを返す</returns>
		public static bool SavePatient(PatientModel _patient)
		{
			// Same empty-code rule as ModifyPatient.
			if (_patient.Code == String.Empty)
			{
				MessageBox.Show("コードが入力されていません。");
				return false;
			}

			string folder = HpgSettings.HpgPatientFolder + System.IO.Path.DirectorySeparatorChar + _patient.Code;
			string filename = folder + "\\" + "HpgPatient.xml";
			if (Directory.Exists(folder) && File.Exists(filename))
			{
				// OK continues to Save and Cancel aborts with false. When no file exists yet, no
				// prompt is shown.
				MessageBoxResult result = MessageBox.Show("上書きしますか？", "保存", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
				if (result == MessageBoxResult.Cancel) return false;
			}

			return Save(_patient);
		}

		/// <summary>
		/// メソッド：患者データの保存
		/// </summary>
		/// <param name="patient">患者情報</param>
		/// <returns>保存成功時はtrueを返す</returns>
		public static bool Save(PatientModel patient, string suffix = null)
		{
			// Unlike the two callers above, Save fails silently on an empty code and shows no
			// message.
			if (patient.Code == String.Empty) return false;

			string folder = HpgSettings.HpgPatientFolder + System.IO.Path.DirectorySeparatorChar + patient.Code;	// 患者のフォルダ
			string filename = folder + "\\" + "HpgPatient.xml";
			// With suffix "_bak" the target becomes HpgPatient_bak.xml in the same folder, leaving
			// the main file untouched.
			if (suffix != null)
			{
				filename = filename.Replace("HpgPatient.xml", "HpgPatient" + suffix + ".xml");
			}
			try
			{
				// CreateDirectory succeeds without change when the folder already exists, so this
				// step is needed only for new patients.
				System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(folder);
			}
			catch (Exception ex)
			{
				// A directory failure is logged at debug level, the user is told to contact the
				// administrator, and false is returned.
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
				MessageBox.Show("ファイルシステムに問題があります。\r\n管理者に報告して下さい。", "ファイルエラー", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			FileStream fs = null;
			try
			{
				// FileMode.Create truncates an existing file, so Save overwrites without asking.
				// The confirmation lives only in SavePatient.
				fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
				XmlSerializer serializer = new XmlSerializer(typeof(PatientModel));
				// Serialization errors are not caught here. They propagate to the caller after
				// finally closes the stream.
				serializer.Serialize(fs, patient);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			// テスト用データフォルダ作成
			try
			{
				// The Test subfolder is created only after the XML has been written. A failure
				// here returns false even though the patient file is already saved.
				System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(folder + "\\" + "Test");
			}
			catch (Exception ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
				MessageBox.Show("ファイルシステムに問題があります。\r\n管理者に報告して下さい。", "ファイルエラー", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		/// メソッド：患者フォルダを削除
		/// </summary>
		/// <param name="code">患者コード</param>
		/// <returns>フォルダ削除に成功するとtrueを返す</returns>
		public static bool Delete(string code)
		{
			// As in loading, whitespace-only codes are rejected and a null code throws.
			code = code.Trim();
			if (code == String.Empty) return false;

			string folder = HpgSettings.HpgPatientFolder + System.IO.Path.DirectorySeparatorChar + code;
			if (!Directory.Exists(folder)) return false;

			try
			{
				System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folder);
				// Clears the read-only flag on the folder itself before the recursive delete.
				di.Attributes = di.Attributes & ~FileAttributes.ReadOnly;
				// true deletes the folder together with all files and subfolders, including Test.
				di.Delete(true);
			}
			catch (IOException ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
				MessageBox.Show(ex.Message);
				return false;
			}

			return true;
		}

		//メソッド：INotifyPropertyChangedのプロパティ更新を通知
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Every setter passes its property name explicitly, so the CallerMemberName default is not
		/// relied on.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// With no subscribers the event is null, and the check skips raising it.
			if (PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
