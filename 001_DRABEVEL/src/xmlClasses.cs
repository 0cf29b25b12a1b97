/*
 * Defines the XML-persisted data model for measurement items, courses, and questionnaire
 * evaluations, and reads and writes each piece to files. Each class stores its state in private
 * fields and exposes it through public get/set properties, which XmlSerializer maps to XML
 * elements. Each class also has a static Deserialize that reads its own type from a file. It has a
 * static Serialize that writes the object it is given, using that object's runtime type, to a
 * UTF-8 file without a byte order mark, replacing any existing file. The types nest: a CourseXml
 * holds Item and ReportPage lists, and an EvaluationXml holds Question and EvaluationResult lists.
 * A Question holds Answer entries or a SliderLevel, and an EvaluationResult holds Condition
 * entries, each pairing a ConditionCheck with a list of Change records. Apart from storage, the
 * only logic is Item's lookup of its submenu among WPF menu items by header text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DRABEVEL
{
    /// <summary>
    /// MeasureItemのリスト
    /// </summary>
    [Serializable]
    public class MeasureItem
    {
        //測定項目名
        private string measureItemName = "";
        //測定項目概要
        private string measureItemIdentify = "";
        //デフォルトコメント
        private string defaultComment = "";
        //比較する取り方
        private List<String> compareJoints = new List<String>();
        //選択取り方
        private List<String> selectJoints = new List<String>();
        //動画上の取り方
        private List<String> trakingJoints = new List<String>();
        //前額面内角度
        private List<String> frontPlaneAngle = new List<String>();
        //矢状面内角度
        private List<String> sagittalPlaneAngle = new List<String>();
        //水平面内角度
        private List<String> horizontalPlaneAngle = new List<String>();
        //使用するメジャーインスタンス
        private string measureControl = "";
        //一覧に表示するかどうか(ラジオボタンやアンケート表示用
        private Boolean visible = true;


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build instances while reading;
        /// this one is it, and deserialization then overwrites any property whose element appears
        /// in the file.
        /// </summary>
        public MeasureItem()
        {
            // Repeats what the field initializers already set; every other field keeps its
            // initializer value, so a new item starts with empty strings, empty lists and Visible
            // true.
            measureItemName = "";
            // An element missing from a file leaves the matching property at the value set here or
            // by its initializer, not null.
            defaultComment = "";
        }


        #region シリアル化メソッド
        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, MeasureItem c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static MeasureItem Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(MeasureItem));
            
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));

            // XMLファイルから読み込み、逆シリアル化する
            MeasureItem c = (MeasureItem)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();
            
            // 逆シリアル化したオブジェクトを返す
            return c;
        }
        #endregion

        // 測定項目名
        public string MeasureItemName
        {
            // Plain read of the stored name; nothing here checks for null or empty.
            get { return measureItemName; }
            // Accepts any string including null; XmlSerializer assigns through this setter when it
            // reads the element.
            set { measureItemName = value; }
        }

        // 測定項目概要
        public string MeasureItemIdentify
        {
            // Returns the stored summary text unchanged.
            get { return measureItemIdentify; }
            // No validation; the value is written back verbatim by Serialize.
            set { measureItemIdentify = value; }
        }

        // ヒント文
        public string DefaultComment
        {
            // The existing comment above calls this a hint text, while the field is named as a
            // default comment; both refer to the same stored string.
            get { return defaultComment; }
            // Stores the text as given, null included.
            set { defaultComment = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller that adds or removes names changes this
        /// item directly and the change is saved by the next Serialize.
        /// </summary>
        public List<String> CompareJoints
        {
            // The field initializer guarantees a non-null list until a caller assigns null through
            // the setter.
            get { return compareJoints; }
            // Replaces the whole list reference; earlier references held by callers keep pointing
            // at the old list.
            set { this.compareJoints = value; }
        }


        /// <summary>
        /// Same live-list behaviour as CompareJoints: edits through the returned reference change
        /// this item.
        /// </summary>
        public List<String> SelectJoints
        {
            // Non-null unless a caller sets null, because the field starts as an empty list.
            get { return selectJoints; }
            // Swaps the reference; no copy of the incoming list is made.
            set { this.selectJoints = value; }
        }



        /// <summary>
        /// Returns the stored list of joint names; the spelling of the property name is what
        /// appears as the XML element name, so renaming it changes the file format.
        /// </summary>
        public List<String> TrakingJoints
        {
            // Empty by default, so a file without this element yields an empty list.
            get { return trakingJoints; }
            // Stores the caller's list reference as is.
            set { this.trakingJoints = value; }
        }


        /// <summary>
        /// A list of strings rather than numbers; nothing in this class parses or checks the
        /// entries.
        /// </summary>
        public List<String> FrontPlaneAngle
        {
            // Returns the live list; callers share it with this item.
            get { return frontPlaneAngle; }
            // Replaces the list reference without copying.
            set { this.frontPlaneAngle = value; }
        }

        /// <summary>
        /// Same shape as FrontPlaneAngle: string entries stored and saved unchanged.
        /// </summary>
        public List<String> SagittalPlaneAngle
        {
            // Empty unless filled by a caller or by a file.
            get { return sagittalPlaneAngle; }
            // Replaces the list reference.
            set { this.sagittalPlaneAngle = value; }
        }

        /// <summary>
        /// Same shape as the other plane-angle lists, kept as raw strings.
        /// </summary>
        public List<String> HorizontalPlaneAngle
        {
            // Returns the live list.
            get { return horizontalPlaneAngle; }
            // Replaces the list reference.
            set { this.horizontalPlaneAngle = value; }
        }

        /// <summary>
        /// Holds a name as a plain string; nothing in this class resolves it to an object.
        /// </summary>
        public string MeasureControl
        {
            // Empty string by default.
            get { return measureControl; }
            // Stored verbatim.
            set { measureControl = value; }
        }

        /// <summary>
        /// Starts true, so an item read from a file that lacks this element is shown.
        /// </summary>
        public bool Visible
        {
            // Returns the flag; false hides the item from the listing, per the field's comment.
            get { return visible; }
            // Stored as given and written by Serialize.
            set { visible = value; }
        }


    }



    /// <summary>
    /// コースのリスト
    /// </summary>
    [Serializable]
    public class CourseXml
    {
        //reportID
        private string courseID = "";
        //reportのヘッダー
        private string courseTitle = "";
        //リストコントロール上に表示するワード
        private string courseName = "";
        //比較するID
        private string compareReportID = "";
        //リストコントロール上にのアイテムリスト変数
        private List<Item> itemList = new List<Item>();
        //自動開始するかどうか
        private Boolean autoOpen;
        //Grid2Dを利用したらtrue
        private Boolean grid2D;
        //デフォルト表示動画の設定(0では表示しない。
        private short defaultOpenVideo = 1;
        //ファイル形式
        private int version = 1;
        //リピートするかどうか
        private Boolean repeat;
        //Reportの組み合わせ表示
        private List<ReportPage> reportPages = new List<ReportPage>();


 

        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, EvaluationXml c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static CourseXml Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(CourseXml));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            CourseXml c = (CourseXml)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }


        // コースのExcel等のヘッダー
        public string CourseID
        {
            // Empty by default; the field comment and the property comment describe it
            // differently, but the value is just a stored string.
            get { return courseID; }
            // No uniqueness or format check is made here.
            set { courseID = value; }
        }


        // コースのExcel等のヘッダー
        public string CourseTitle
        {
            // Text stored and returned unchanged.
            get { return courseTitle; }
            // Accepts null; XmlSerializer then omits the element on write.
            set { courseTitle = value; }
        }

        // コースの選択コントロールに出力される文字
        public string CourseName
        {
            // The string shown in the course selection control.
            get { return courseName; }
            // Stored verbatim.
            set { courseName = value; }
        }

        // 比較するReportID
        public string CompareReportID
        {
            // Holds an identifier as text; this class never looks it up.
            get { return compareReportID; }
            // Stored as given.
            set { compareReportID = value; }
        }

        //リストを纏めるitemList
        public List<Item> CourseItems
        {
            // The XML element name comes from this property name, CourseItems, not from the field
            // name itemList.
            get { return itemList; }
            // Replaces the list reference; the initializer list is only used until this is called
            // or the file provides items.
            set { itemList = value; }
        }

        //自動で測定するかどうか
        public Boolean AutoOpen
        {
            // Defaults to false because the field has no initializer.
            get { return autoOpen; }
            // Stored as given.
            set { autoOpen = value; }
        }

        //Gridの検索方法をRGBの二次元画像を利用した処理にするか
        public Boolean Grid2D
        {
            // Defaults to false, so only files that set it true switch on the two-dimensional grid
            // behaviour.
            get { return grid2D; }
            // Stored as given.
            set { grid2D = value; }
        }
        
        //デフォルトで開く動画番号
        public short DefaultOpenVideo
        {
            // A short, so valid values run from -32768 to 32767; it defaults to 1, and the field
            // comment says 0 means no video is shown.
            get { return defaultOpenVideo; }
            // No range check is made, so negative numbers are stored as they are.
            set { defaultOpenVideo = value; }
        }
        
        //配置表示のttypefile(後ろの拡張子有り、無し)を表示するかどうか
        public Boolean ShowTypeFile
        {
            // Reads the private field declared at the end of the class; field position has no
            // effect on the XML, which follows the public properties.
            get { return showTypeFile; }
            // Stored as given.
            set { showTypeFile = value; }
        }

        //ファイルバージョンを特定する
        public int Version
        {
            // Defaults to 1, so files lacking a version element read back as version 1.
            get { return version; }
            // Nothing in this class compares or branches on the version.
            set { version = value; }
        }

        //繰り返し測定を行うか？
        public Boolean Repeat
        {
            // Defaults to false.
            get { return repeat; }
            // Stored as given.
            set { repeat = value; }
        }

        //ページの組み合わせ
        public List<ReportPage> ReportPages
        {
            // The live list of report pages; edits through this reference change the course
            // directly.
            get { return reportPages; }
            // Replaces the list reference.
            set { reportPages = value; }
        }

        /// <summary>
        /// Private and without an initializer, so it starts false and is serialized only through
        /// ShowTypeFile.
        /// </summary>
        private Boolean showTypeFile;

    }

    /// <summary>
    /// メニューのリスト
    /// </summary>
    [Serializable]
    public class Item
    {

        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, Question c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static Item Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(Item));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            Item c = (Item)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }

        /// <summary>
        /// Backing field for Type; all four fields start as empty strings, never null, unless a
        /// setter assigns null.
        /// </summary>
        private string type = "";
        /// <summary>
        /// Backing field for Name.
        /// </summary>
        private string name = "";
        /// <summary>
        /// Backing field for Header.
        /// </summary>
        private string header = "";
        /// <summary>
        /// Backing field for SubMenu, the text matched against menu headers by
        /// Shearch_SubMenu_In_MenuList.
        /// </summary>
        private string subMenu = "";

        //メジャークラスのタイプ
        public string Type
        {
            // Returns the stored type string; no lookup is done here.
            get { return type; }
            // Stored as given.
            set { type = value; }
        }

        //メジャークラスの名前
        public string Name
        {
            // Returns the stored name string.
            get { return name; }
            // Stored as given.
            set { name = value; }
        }

        //ヘッダー
        public string Header
        {
            // Returns the stored header text.
            get { return header; }
            // Stored as given.
            set { header = value; }
        }

        //サブメニュー
        public string SubMenu
        {
            // Returns the stored submenu text used by the search below.
            get { return subMenu; }
            // Changing this changes which index the search below returns.
            set { subMenu = value; }
        }


        /// <summary>
        /// サブメニューの検索
        /// </summary>
        /// <param name="menuList">menuItemのリスト</param>
        /// <returns>そのサブメニューの設定した番号</returns>
        public int Shearch_SubMenu_In_MenuList(System.Windows.Controls.ItemCollection menuList)
        {
            // Counts the zero-based position of the current element as the loop walks the
            // collection.
            int num = 0;
            // The typed foreach casts every element to MenuItem, so an element of another type,
            // such as a Separator, throws InvalidCastException before the search finishes.
            foreach (System.Windows.Controls.MenuItem o in menuList)
            {
                // Compares with string equality, which is ordinal and case-sensitive; a null
                // Header throws NullReferenceException. For example, headers "File", "Edit",
                // "View" with subMenu "Edit" match on the second element.
                if (o.Header.ToString() == this.subMenu)
                {
                    // Returns at the first match, so with duplicate headers the earliest index
                    // wins; in the example above this returns 1.
                    return num;
                }
                // Advanced only after a failed comparison, keeping num equal to the index of the
                // element just tested.
                num++;
            }
            // An empty collection or no matching header gives -1, which callers must handle before
            // using the result as an index.
            return -1;
        }
    }

    /// <summary>
    /// ReportPageクラスの出力
    /// </summary>
    [Serializable]
    public class ReportPage
    {
        /// <summary>
        /// 検索する用のファイル名
        /// </summary>
        private string reportID = "";
        /// <summary>
        /// どのタイミングで報告書を出力するか
        /// </summary>
        private bool outputFlag = true;
        /// <summary>
        /// 通常「選択できる」表示をする
        /// </summary>
        private bool selectFlag;


        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, Question c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }
        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static ReportPage Deserialize(string file) {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(ReportPage));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            ReportPage c = (ReportPage)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }

        /// <summary>
        /// 検索する用のファイルID
        /// </summary>
        public string ReportID
        {
            // Returns the stored identifier; this class does not look up any file with it.
            get { return reportID; }
            // Stored as given.
            set { reportID = value; }
        }
        /// <summary>
        /// どのタイミングで報告書を出力するか
        /// </summary>
        public bool OutputFlag
        {
            // Defaults to true through the field initializer, so pages read from files without
            // this element are treated as set.
            get { return outputFlag; }
            // Stored as given.
            set { outputFlag = value; }
        }
        /// <summary>
        /// 通常「選択できる」表示をする
        /// </summary>
        public bool SelectFlag
        {
            // Defaults to false because the field has no initializer.
            get { return selectFlag; }
            // Stored as given.
            set { selectFlag = value; }
        }
    }


    /// <summary>
    /// Root object of a questionnaire: a title, an explanatory note, the questions in order, the
    /// scoring tables, and whether the score is shown.
    /// </summary>
    [Serializable]
    public class EvaluationXml
    {
        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, EvaluationXml c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static EvaluationXml Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(EvaluationXml));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            EvaluationXml c = (EvaluationXml)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }

        /// <summary>
        /// Empty string by default.
        /// </summary>
        private string evaluationTitle = "";
        /// <summary>
        /// Empty string by default; it is only stored and returned here.
        /// </summary>
        private string evaluationExplication = "";
        /// <summary>
        /// Starts as an empty list, so a file with no questions still yields a usable empty list.
        /// </summary>
        private List<Question> questionList = new List<Question>();
        /// <summary>
        /// Starts as an empty list of scoring tables.
        /// </summary>
        private List<EvaluationResult> evaluationResultList = new List<EvaluationResult>();
        /// <summary>
        /// Starts true, so the score is shown unless a file or caller sets false.
        /// </summary>
        private bool showScore = true;

        /// <summary>
        /// 各指示要素のリスト
        /// </summary>
        public List<Question> QuestionList
        {
            // Returns the live list, so callers share it with this object and positions in it stay
            // as stored.
            get { return questionList; }
            // Replaces the list reference.
            set { questionList = value; }
        }


        /// <summary>
        /// アンケートを表示した際の一番上の行に表示される文章
        /// </summary>
        public string EvaluationTitle
        {
            // Returns the stored title text.
            get { return evaluationTitle; }
            // Stored as given.
            set { evaluationTitle = value; }
        }

        /// <summary>
        /// アンケート中に表示される注釈
        /// 特に利用しなくてもいいかも
        /// </summary>
        public string EvaluationExplication
        {
            // Returns the stored note text.
            get { return evaluationExplication; }
            // Stored as given.
            set { evaluationExplication = value; }
        }

        /// <summary>
        /// 得点及び素点の判定テーブルのリスト
        /// </summary>
        public List<EvaluationResult> EvaluationResultList
        {
            // Returns the live list of scoring tables.
            get { return evaluationResultList; }
            // Replaces the list reference.
            set { evaluationResultList = value; }
        }

        /// <summary>
        /// 得点の表示フラグ
        /// </summary>
        public bool ShowScore
        {
            // Returns the display flag.
            get { return showScore; }
            // Stored as given.
            set { showScore = value; }
        }
    }

    /// <summary>
    /// 指示要素
    /// </summary>
    [Serializable]
    public class Question
    {
        /// <summary>
        /// 選択肢のリスト
        /// 必ず二つ以上が必要(たぶん
        /// </summary>
        private List<Answer> radioButtonAnswer;
        /// <summary>
        /// 選択肢の終端をつかさどるスライダークラス
        /// </summary>
        private SliderLevel sliderLevelAnswer;
        /// <summary>
        /// リストの性質上文章や数値には「マスト」は設定できない
        /// ラジオボタンかスライダーに入力が必須と言う意味で利用
        /// </summary>
        private bool obligatory;
        /// <summary>
        /// 「マスト」だが回答がなかった際の得点候補
        /// </summary>
        private double notAnswareDefaultValue;



        /// <summary>
        /// Empty by default, unlike the answer fields above, which have no initializer.
        /// </summary>
        private string questionText = "";
        /// <summary>
        /// Empty by default.
        /// </summary>
        private string questionExplication = "";
        /// <summary>
        /// 質問文
        /// </summary>
        public string QuestionText
        {
            // Returns the stored question text.
            get { return questionText; }
            // Stored as given.
            set { questionText = value; }
        }

        /// <summary>
        /// 質問文に対する注釈
        /// </summary>
        public string QuestionExplication
        {
            // Returns the stored note text.
            get { return questionExplication; }
            // Stored as given.
            set { questionExplication = value; }
        }

        /// <summary>
        /// ラジオボタンの設定
        /// 通常 QuestionText と RadioButtonAnswer で利用、スライダーとは併用できない
        /// </summary>
        public List<Answer> RadioButtonAnswer
        {
            // Has no initializer, so it is null for a new question and stays null after reading a
            // file without this element; callers must check before iterating.
            get { return radioButtonAnswer; }
            // Stored as given; nothing here enforces the two-or-more-answers note on the field or
            // exclusion of a slider.
            set { radioButtonAnswer = value; }
        }

        /// <summary>
        /// スライダーの設定
        /// </summary>
        public SliderLevel SliderLevelAnswer
        {
            // Null unless set or present in the file, the same as RadioButtonAnswer.
            get { return sliderLevelAnswer; }
            // Stored as given; setting both this and RadioButtonAnswer is not prevented here.
            set { sliderLevelAnswer = value; }
        }

        /// <summary>
        /// リストの性質上文章や数値には「マスト」は設定できない
        /// ラジオボタンかスライダーに入力が必須と言う意味で利用
        /// </summary>
        public bool Obligatory
        {
            // Defaults to false.
            get { return obligatory; }
            // Stored as given.
            set { obligatory = value; }
        }

        /// <summary>
        /// 「マスト」だが回答がなかった際の得点候補
        /// </summary>
        public double NotAnswareDefaultValue
        {
            // Defaults to 0.0 because the field has no initializer.
            get { return notAnswareDefaultValue; }
            // Stored as given with no range check.
            set { notAnswareDefaultValue = value; }
        }


        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, Question c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static Question Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(Question));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            Question c = (Question)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }

    }

    /// <summary>
    /// 回答要素クラス
    /// ラジオボタン上の一番小さな単位 「はい」や「いいえ」など
    /// </summary>
    [Serializable]
    public class Answer
    {
        /// <summary>
        /// 表示する文字
        /// "～できますか？"に対する"はい"や"いいえ"
        /// </summary>
        private string text = "";
        /// <summary>
        /// 計算結果
        /// 転倒率計算の点変換
        /// </summary>
        private double value;
        /// <summary>
        /// 連動する質問番号のリスト
        /// 一応回答により表示する物の制御に
        /// </summary>
        private List<int> relationatedQuestion = new List<int>();

        /// <summary>
        /// The label text of one choice.
        /// </summary>
        public string Text
        {
            // Empty string by default.
            get { return text; }
            // Stored as given.
            set { text = value; }
        }

        /// <summary>
        /// The score for choosing this answer, 0.0 by default.
        /// </summary>
        public double Value
        {
            // In a getter there is no value parameter, so this name refers to the field.
            get { return value; }
            // Inside a setter the name value means the incoming parameter, so this. is required to
            // reach the field; without it the line would assign the parameter to itself and never
            // store anything.
            set { this.value = value; }
        }

        /// <summary>
        /// The list of question numbers linked to this answer, empty by default.
        /// </summary>
        public List<int> RelationatedQuestion
        {
            // Returns the live list.
            get { return relationatedQuestion; }
            // Replaces the list reference.
            set { relationatedQuestion = value; }
        }

        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, Answer c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static Answer Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(Answer));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            Answer c = (Answer)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }
    }

    /// <summary>
    /// スライダークラス
    /// 結果取得方法が違うので固まってます。(リストで保持するとっかんがえにくい)
    /// </summary>
    [Serializable]
    public class SliderLevel
    {
        /// <summary>
        /// スライダーポインタの下部に表示する文字
        /// 通常は数値で 0 ～ 100% など
        /// 最小率と最大率の間に10段階で表示される
        /// </summary>
        private string text = "";
        /// <summary>
        /// 最小率
        /// 表示の最小率。これにより値の変換係数と、最終値が決まる
        /// </summary>
        private int min;
        /// <summary>
        /// 最大率
        /// 表示の最大率。これにより値の変換係数と、最終値が決まる
        /// </summary>
        private int max;

        /// <summary>
        /// 単なる文字
        /// </summary>
        public string Text
        {
            // Returns the stored label text.
            get { return text; }
            // Stored as given.
            set { text = value; }
        }

        /// <summary>
        /// 最小率
        /// 表示の最小率。これにより値の変換係数と、最終値が決まる
        /// </summary>
        public int Min
        {
            // Defaults to 0; nothing in this class checks it against Max.
            get { return min; }
            // Stored as given, negatives included.
            set { min = value; }
        }

        /// <summary>
        /// 最大率
        /// 表示の最大率。これにより値の変換係数と、最終値が決まる
        /// </summary>
        public int Max
        {
            // Defaults to 0, so a slider read without these elements has Min equal to Max.
            get { return max; }
            // Stored as given.
            set { max = value; }
        }


        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, SliderLevel c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static SliderLevel Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(SliderLevel));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            SliderLevel c = (SliderLevel)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }
    }


    /// <summary>
    /// One scoring table: a title, two score fields held as strings, and the conditions that drive
    /// them.
    /// </summary>
    [Serializable]
    public class EvaluationResult
    {
        /// <summary>
        /// 転倒率のチェック項目名
        /// </summary>
        private string title = "";
        /// <summary>
        /// 素点の計算
        /// 成立１ポイント、不成立０ポイントの合算
        /// </summary>
        private string rawScore = "";
        /// <summary>
        /// ４点法による点数認識(0,1,3,5の4種類)
        /// </summary>
        private string score = "";
        /// <summary>
        /// 点数計算と素点計算の条件式
        /// </summary>
        private List<Condition> conditionList = new List<Condition>();


        /// <summary>
        /// 転倒率のチェック項目名
        /// </summary>
        public string Title
        {
            // Returns the stored title.
            get { return title; }
            // Stored as given.
            set { title = value; }
        }

        /// <summary>
        /// 素点の計算
        /// 成立１ポイント、不成立０ポイントの合算
        /// </summary>
        public string RawScore
        {
            // A string, not a number; this class never parses it.
            get { return rawScore; }
            // Stored as given.
            set { rawScore = value; }
        }

        /// <summary>
        /// ４点法による点数認識(0,1,3,5の4種類)
        /// </summary>
        public string Score
        {
            // Also a string; nothing here restricts it to the four values named in the comment.
            get { return score; }
            // Stored as given.
            set { score = value; }
        }

        /// <summary>
        /// 点数計算と素点計算の条件式
        /// </summary>
        public List<Condition> ConditionList
        {
            // Returns the live list of conditions, empty by default.
            get { return conditionList; }
            // Replaces the list reference.
            set { conditionList = value; }
        }


        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, EvaluationResult c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static EvaluationResult Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(EvaluationResult));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            EvaluationResult c = (EvaluationResult)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }
    }

    /// <summary>
    /// Pairs one check with the changes listed for when that check holds; this class only stores
    /// them and evaluates nothing.
    /// </summary>
    [Serializable]
    public class Condition
    {
        /// <summary>
        /// 条件式
        /// </summary>
        private ConditionCheck check;
        /// <summary>
        /// 条件式が成立した場合、動作するフラグクラスのリスト
        /// </summary>
        private List<Change> changeList = new List<Change>();

        /// <summary>
        /// 条件式
        /// </summary>
        public ConditionCheck Check
        {
            // Null by default because the field has no initializer.
            get { return check; }
            // Stored as given.
            set { check = value; }
        }

        /// <summary>
        /// 条件式が成立した場合、動作するフラグクラスのリスト
        /// </summary>
        public List<Change> ChangeList
        {
            // Empty list by default.
            get { return changeList; }
            // Replaces the list reference.
            set { changeList = value; }
        }

        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, Condition c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static Condition Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(Condition));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            Condition c = (Condition)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }
    }

    /// <summary>
    /// A question number and an answer number, both 0 by default; nothing here checks them against
    /// the question list.
    /// </summary>
    [Serializable]
    public class ConditionCheck
    {
        /// <summary>
        /// 質問番号
        /// </summary>
        private int questionNumber;
        /// <summary>
        /// 該当する回答の番号
        /// </summary>
        private int answerSelected;


        /// <summary>
        /// 質問番号
        /// </summary>
        public int QuestionNumber
        {
            // Returns the stored question number.
            get { return questionNumber; }
            // Stored as given, negatives included.
            set { questionNumber = value; }
        }

        /// <summary>
        /// 該当する回答の番号
        /// </summary>
        public int AnswerSelected
        {
            // Returns the stored answer number.
            get { return answerSelected; }
            // Stored as given.
            set { answerSelected = value; }
        }


        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, ConditionCheck c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static ConditionCheck Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(ConditionCheck));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            ConditionCheck c = (ConditionCheck)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }
    }

    /// <summary>
    /// A question number, an answer number and the new score value; all start at zero.
    /// </summary>
    [Serializable]
    public class Change
    {
        /// <summary>
        /// 質問番号
        /// </summary>
        private int questionNumber;
        /// <summary>
        /// 該当する回答の番号
        /// </summary>
        private int answerNumber;
        /// <summary>
        /// 転倒率表の得点
        /// </summary>
        private double newValue;


        /// <summary>
        /// 質問番号
        /// </summary>
        public int QuestionNumber
        {
            // Returns the stored question number.
            get { return questionNumber; }
            // Stored as given.
            set { questionNumber = value; }
        }

        /// <summary>
        /// 該当する回答の番号
        /// </summary>
        public int AnswerNumber
        {
            // Returns the stored answer number.
            get { return answerNumber; }
            // Stored as given.
            set { answerNumber = value; }
        }

        /// <summary>
        /// 転倒率表の得点
        /// </summary>
        public double NewValue
        {
            // Returns the stored score, 0.0 by default.
            get { return newValue; }
            // Stored as given with no range check.
            set { newValue = value; }
        }

        // XMLファイル名を引数に、オブジェクトをXMLファイルに保存する
        public static void Serialize(string file, Change c)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(c.GetType());
            // 書き込むファイルを開く（UTF-8 BOM無し）
            StreamWriter sw = new StreamWriter(file,
                false, new System.Text.UTF8Encoding(false));
            // シリアル化し、XMLファイルに保存する
            serializer.Serialize(sw, c);
            // ファイルを閉じる
            sw.Close();
        }

        // XMLファイル名を引数に、XMLファイルからオブジェクトを読み込んで返す
        public static Change Deserialize(string file)
        {
            // XmlSerializerオブジェクトを作成
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(Change));
            // 読み込むファイルを開く
            StreamReader sr = new StreamReader(file, new UTF8Encoding(false));
            // XMLファイルから読み込み、逆シリアル化する
            Change c = (Change)serializer.Deserialize(sr);
            // ファイルを閉じる
            sr.Close();

            // 逆シリアル化したオブジェクトを返す
            return c;
        }
    }
}
