/*
 * Turns the per-motion CSV score files of a 所作美RangeOfMotion course into measurement maps,
 * weighted percentage scores and compensatory-movement texts. GetMeasureValueMap reads seven fixed
 * folder slots into one map keyed by motion name, each holding whitelisted measurement labels and
 * their values, and that map is the shared input for CalculateScore, CalculateScoreForBreakdown
 * and GetCompensatoryMovementTexts. Each scoring item is driven by a settings CSV whose rows name
 * a motion, a measurement, limits, a direction flag and a weight. Rows become grades through
 * CalculateEvaluationMethodScore and Invert, and their weighted sum is scaled to 0–100.
 * Compensatory settings rows instead map a value to level 0, 1 or 2 per body part, and the result
 * is formatted as newline-separated text. The private scoreGradeNum field sets the grade count for
 * every scoring path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DRABEVEL.CourseResult {
    /// <summary>
    /// 所作美ROM結果用のヘルパー。
    /// </summary>
    class CourseResult_所作美ROM_Helper {

        /// <summary>
        /// 前額面静止立位の結果ファイルから身長（単位：cm）を取得します。
        /// </summary>
        /// <returns>身長（単位：cm）。取得できない場合はnull。</returns>
        public static double? GetPatientHeightInCentimeters(string courseResultsDir) {
            // The search covers every subfolder, so a file with this exact name anywhere under
            // courseResultsDir is a candidate. Files are visited in whatever order the enumeration
            // yields them, and the first file holding a usable row decides the result.
            IEnumerable<string> csvFilePaths =
                Directory.EnumerateFiles(courseResultsDir, "所作美RangeOfMotion_前額面静止立位_score.csv", SearchOption.AllDirectories);

            // Each candidate file is opened and scanned in turn, and a file without a usable row
            // simply passes control to the next one.
            foreach(string csvFilePath in csvFilePaths) {
                // The using block disposes the reader even when the method returns from inside the
                // loop.
                using(CsvFileReader csvFileReader = new CsvFileReader(csvFilePath)) {
                    // A single CsvRow instance is refilled by each ReadRow call rather than being
                    // allocated once per line.
                    CsvRow csvRow = new CsvRow();
                    // No header row is skipped here. Rows are scanned until one has at least two
                    // cells, the label 成長 in its first cell and a parseable number in its second.
                    // The Count check comes first, so short rows never index column 1.
                    while(csvFileReader.ReadRow(csvRow)) {
                        double height;
                        if(2 <= csvRow.Count && csvRow[0] == "成長" && double.TryParse(csvRow[1], out height)) {
                            // Returns on the first matching row and leaves the remaining rows and
                            // files unread.
                            return height;
                        }
                    }
                }
            }
            // Reached when no file matches the name or no matching file holds a parseable 成長 row.
            return null;
        }

        /// <summary>
        /// 前額面静止立位の結果ファイルから身長（単位：m）を取得します。
        /// </summary>
        /// <returns>身長（単位：m）。取得できない場合はnull。</returns>
        public static double? GetPatientHeightInMeters(string courseResultsDir) {
            // Delegates to the centimetre lookup, so the same recursive search and first-match
            // rule apply here.
            double? heightInCentimmeters = GetPatientHeightInCentimeters(courseResultsDir);
            // A null centimetre result passes straight through as null, with no default height.
            if(heightInCentimmeters != null) {
                // Example: 170 cm becomes 1.7 m. Dividing a double? keeps the nullable type, and
                // null has already been ruled out by the check above.
                return heightInCentimmeters / 100;
            }
            return null;
        }

        /// <summary>
        /// 各「所作美RangeOfMotion_*_score.csv」から得点計算用の測定値のマップを作成します。
        /// </summary>
        /// <param name="folderCoursePath_Content">コース結果フォルダのパスの配列。</param>
        /// <returns>動作名をキーにした測定値のマップ。</returns>
        public static IDictionary<string, IDictionary<string, double>> GetMeasureValueMap(string[] folderCoursePath_Content) {
            // Maps motion name to a label-to-value map. A motion key is added only when its file
            // exists, so a missing file leaves the key absent. An existing file with no kept
            // labels still gets its key, holding an empty map.
            IDictionary<string, IDictionary<string, double>> measureValueMap = new Dictionary<string, IDictionary<string, double>>();

            // 立位前額面
            string path = Path.Combine(folderCoursePath_Content[1], "所作美RangeOfMotion_前額面静止立位_score.csv");
            // Slot 1 of folderCoursePath_Content holds the frontal standing file, slots 2 to 7
            // hold the other motions below, and slot 0 is not read here. Path.Combine throws on a
            // null slot, so the array needs at least eight elements and every slot used must be
            // set.
            if(path != null && File.Exists(path)) {
                // Each motion gets a fresh inner map, so labels shared between motions, such as
                // 体幹前後の傾き, stay separate under their own motion keys.
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                // The reader lives only for this section, and each motion file is opened, read and
                // closed on its own.
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    // One row object is reused for the header and for every data row of this file.
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    // The ReadRow call just above discards the header row. This loop then reads
                    // data rows until ReadRow returns false.
                    while(csvFileReader.ReadRow(csvRow)) {
                        // Only the labels listed are kept, and any other label falls through the
                        // switch and is ignored. The plain labels and the labels with suffix 2 are
                        // separate keys, so settings rows must name the exact variant they score.
                        switch(csvRow[0]) {
                            case "首左右傾き":
                            case "首前に出ている":
                            case "体幹左右の傾き":
                            case "肩の全額面での角度":
                            case "肩の水平面での角度":
                            case "腰の全額面での角度":
                            case "腰の水平面での角度":
                            case "体幹前後の傾き":
                            case "大腿部の角度_左":
                            case "大腿部の角度_右":
                            case "大転子_前方":
                            case "肩が前に出ている_左":
                            case "肩が前に出ている_右":
                            case "手が前に出ている_左":
                            case "手が前に出ている_右":
                            case "脛が平行か_左":
                            case "脛が平行か_右":
                            case "膝の角度":
                            case "膝の全額面での角度":
                            case "成長":
                            case "首左右傾き2":
                            case "首前に出ている2":
                            case "体幹左右の傾き2":
                            case "肩の全額面での角度2":
                            case "肩の水平面での角度2":
                            case "腰の全額面での角度2":
                            case "腰の水平面での角度2":
                            case "体幹前後の傾き2":
                            case "大腿部の角度_左2":
                            case "大腿部の角度_右2":
                            case "大転子_前方2":
                            case "肩が前に出ている_左2":
                            case "肩が前に出ている_右2":
                            case "手が前に出ている_左2":
                            case "手が前に出ている_右2":
                            case "脛が平行か_左2":
                            case "脛が平行か_右2":
                            case "膝の角度2":
                            case "膝の全額面での角度2":
                                // double.Parse uses the current culture and throws on a cell that
                                // is not a number, which aborts the whole map build. A label that
                                // appears twice keeps its last value, because the indexer
                                // overwrites the earlier one.
                                measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                break;
                            // 所作美RangeOfMotionの結果ファイル旧バージョン対応
                            case "脛が平行か_L":
                                // Rows labelled 脛が平行か_L are stored under 脛が平行か_左, so downstream
                                // settings only need the newer name. If a file holds both labels,
                                // whichever row comes later wins.
                                measureValues["脛が平行か_左"] = double.Parse(csvRow[1]);
                                break;
                        }
                    }
                }
                // Stored under 立位前額面. Settings rows use this name in their motion column to reach
                // these values.
                measureValueMap["立位前額面"] = measureValues;
            }

            // 片足立ち_右_score.csv
            path = Path.Combine(folderCoursePath_Content[2], "所作美RangeOfMotion_片足立ち_右_score.csv");
            // Slot 2 holds the right single-leg stance file.
            if(path != null && File.Exists(path)) {
                // A new inner map keeps these labels apart from the left stance's identical
                // labels.
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                // The file is read in the same way as the frontal file, with one header row
                // discarded first.
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    // Each data row is read into the shared row object until the file ends.
                    while(csvFileReader.ReadRow(csvRow)) {
                        // In this section rows with fewer than two cells are skipped before
                        // columns 0 and 1 are read.
                        if(2 <= csvRow.Count) {
                            // Plain labels and labels with suffix 2 or 3 are all kept as separate
                            // keys.
                            switch(csvRow[0]) {
                                case "体幹左右の傾き_遊脚側への傾き":
                                case "体幹左右の傾き_立脚側への傾き":
                                case "体幹前後の傾き":
                                case "肩の立脚側へのスウェイ":
                                case "腰の立脚側へのスウェイ":
                                case "膝の立脚側へのスウェイ":
                                case "肩の前後の動き":
                                case "腰の前後の動き":
                                case "立脚大腿部水平面の角度が遊脚側に開く":
                                case "水平面での骨盤角度":
                                case "前額面での骨盤角度":
                                case "水平面での左右肩間の角度":
                                case "前額面での左右肩間の角度":
                                case "ニーアウト":
                                case "ニーイン":
                                case "トゥーアウト":
                                case "トゥーイン":
                                case "遊脚大腿部の最大角度":
                                case "立脚側の手が前後_左":
                                case "立脚側の手が前後_右":
                                case "肩の最大移動距離_左":
                                case "肩の最大移動距離_右":
                                case "頭の後退距離":
                                case "体幹左右の傾き_遊脚側への傾き2":
                                case "体幹左右の傾き_立脚側への傾き2":
                                case "体幹前後の傾き2":
                                case "肩の立脚側へのスウェイ2":
                                case "腰の立脚側へのスウェイ2":
                                case "膝の立脚側へのスウェイ2":
                                case "肩の前後の動き2":
                                case "腰の前後の動き2":
                                case "立脚大腿部水平面の角度が遊脚側に開く2":
                                case "水平面での骨盤角度2":
                                case "前額面での骨盤角度2":
                                case "水平面での左右肩間の角度2":
                                case "前額面での左右肩間の角度2":
                                case "ニーアウト2":
                                case "ニーイン2":
                                case "トゥーアウト2":
                                case "トゥーイン2":
                                case "遊脚大腿部の最大角度2":
                                case "立脚側の手が前後_左2":
                                case "立脚側の手が前後_右2":
                                case "肩の最大移動距離_左2":
                                case "肩の最大移動距離_右2":
                                case "頭の後退距離2":
                                case "体幹左右の傾き_遊脚側への傾き3":
                                case "体幹左右の傾き_立脚側への傾き3":
                                case "体幹前後の傾き3":
                                case "肩の立脚側へのスウェイ3":
                                case "腰の立脚側へのスウェイ3":
                                case "膝の立脚側へのスウェイ3":
                                case "肩の前後の動き3":
                                case "腰の前後の動き3":
                                case "立脚大腿部水平面の角度が遊脚側に開く3":
                                case "水平面での骨盤角度3":
                                case "前額面での骨盤角度3":
                                case "水平面での左右肩間の角度3":
                                case "前額面での左右肩間の角度3":
                                case "ニーアウト3":
                                case "ニーイン3":
                                case "トゥーアウト3":
                                case "トゥーイン3":
                                case "遊脚大腿部の最大角度3":
                                case "立脚側の手が前後_左3":
                                case "立脚側の手が前後_右3":
                                case "肩の最大移動距離_左3":
                                case "肩の最大移動距離_右3":
                                case "頭の後退距離3":
                                    // Each kept label is parsed with the current culture, and a
                                    // later duplicate overwrites an earlier one.
                                    measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                    break;
                            }
                        }
                    }
                }
                // Stored under 片足立ち右. This is also the motion key for the compensatory settings
                // file of the same name.
                measureValueMap["片足立ち右"] = measureValues;
            }

            // 片足立ち_左_score.csv
            path = Path.Combine(folderCoursePath_Content[3], "所作美RangeOfMotion_片足立ち_左_score.csv");
            // Slot 3 holds the left single-leg stance file. Its label list and its two-cell check
            // are identical to the right-side section.
            if(path != null && File.Exists(path)) {
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    while(csvFileReader.ReadRow(csvRow)) {
                        if(2 <= csvRow.Count) {
                            // The same 69 labels as the right side are kept: 23 base names, each
                            // in plain form and with suffix 2 and 3.
                            switch(csvRow[0]) {
                                case "体幹左右の傾き_遊脚側への傾き":
                                case "体幹左右の傾き_立脚側への傾き":
                                case "体幹前後の傾き":
                                case "肩の立脚側へのスウェイ":
                                case "腰の立脚側へのスウェイ":
                                case "膝の立脚側へのスウェイ":
                                case "肩の前後の動き":
                                case "腰の前後の動き":
                                case "立脚大腿部水平面の角度が遊脚側に開く":
                                case "水平面での骨盤角度":
                                case "前額面での骨盤角度":
                                case "水平面での左右肩間の角度":
                                case "前額面での左右肩間の角度":
                                case "ニーアウト":
                                case "ニーイン":
                                case "トゥーアウト":
                                case "トゥーイン":
                                case "遊脚大腿部の最大角度":
                                case "立脚側の手が前後_左":
                                case "立脚側の手が前後_右":
                                case "肩の最大移動距離_左":
                                case "肩の最大移動距離_右":
                                case "頭の後退距離":
                                case "体幹左右の傾き_遊脚側への傾き2":
                                case "体幹左右の傾き_立脚側への傾き2":
                                case "体幹前後の傾き2":
                                case "肩の立脚側へのスウェイ2":
                                case "腰の立脚側へのスウェイ2":
                                case "膝の立脚側へのスウェイ2":
                                case "肩の前後の動き2":
                                case "腰の前後の動き2":
                                case "立脚大腿部水平面の角度が遊脚側に開く2":
                                case "水平面での骨盤角度2":
                                case "前額面での骨盤角度2":
                                case "水平面での左右肩間の角度2":
                                case "前額面での左右肩間の角度2":
                                case "ニーアウト2":
                                case "ニーイン2":
                                case "トゥーアウト2":
                                case "トゥーイン2":
                                case "遊脚大腿部の最大角度2":
                                case "立脚側の手が前後_左2":
                                case "立脚側の手が前後_右2":
                                case "肩の最大移動距離_左2":
                                case "肩の最大移動距離_右2":
                                case "頭の後退距離2":
                                case "体幹左右の傾き_遊脚側への傾き3":
                                case "体幹左右の傾き_立脚側への傾き3":
                                case "体幹前後の傾き3":
                                case "肩の立脚側へのスウェイ3":
                                case "腰の立脚側へのスウェイ3":
                                case "膝の立脚側へのスウェイ3":
                                case "肩の前後の動き3":
                                case "腰の前後の動き3":
                                case "立脚大腿部水平面の角度が遊脚側に開く3":
                                case "水平面での骨盤角度3":
                                case "前額面での骨盤角度3":
                                case "水平面での左右肩間の角度3":
                                case "前額面での左右肩間の角度3":
                                case "ニーアウト3":
                                case "ニーイン3":
                                case "トゥーアウト3":
                                case "トゥーイン3":
                                case "遊脚大腿部の最大角度3":
                                case "立脚側の手が前後_左3":
                                case "立脚側の手が前後_右3":
                                case "肩の最大移動距離_左3":
                                case "肩の最大移動距離_右3":
                                case "頭の後退距離3":
                                    measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                    break;
                            }
                        }
                    }
                }
                // Stored under 片足立ち左.
                measureValueMap["片足立ち左"] = measureValues;
            }

            // しゃがみ
            path = Path.Combine(folderCoursePath_Content[4], "所作美RangeOfMotion_しゃがみ_score.csv");
            // Slot 4 holds the squat file.
            if(path != null && File.Exists(path)) {
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    while(csvFileReader.ReadRow(csvRow)) {
                        // Plain labels and labels with suffix 2 are kept. 肩が前に出ている_左3 and
                        // 肩が前に出ている_右3 are the only labels with suffix 3 kept for this motion.
                        switch(csvRow[0]) {
                            case "脛角度＜体幹の角度":
                            case "お尻の最大深度":
                            case "左右傾き":
                            case "前後傾き":
                            case "体幹左右の傾き":
                            case "体幹前後の傾き":
                            case "脛の前額面角度_左":
                            case "脛の前額面角度_右":
                            case "脛の矢状面角度_左":
                            case "脛の矢状面角度_右":
                            case "肩の全額面での角度":
                            case "肩の水平面での角度":
                            case "肩が前に出ている_左":
                            case "肩が前に出ている_右":
                            case "肩が上に出ている_左":
                            case "肩が上に出ている_右":
                            case "上腕矢状面角度_左":
                            case "上腕矢状面角度_右":
                            case "上腕前額面角度_左":
                            case "上腕前額面角度_右":
                            case "肩の最大移動距離":
                            case "膝の最大移動距離_左":
                            case "膝の最大移動距離_右":
                            case "脛角度＜体幹の角度2":
                            case "お尻の最大深度2":
                            case "左右傾き2":
                            case "前後傾き2":
                            case "体幹左右の傾き2":
                            case "体幹前後の傾き2":
                            case "脛の前額面角度_左2":
                            case "脛の前額面角度_右2":
                            case "脛の矢状面角度_左2":
                            case "脛の矢状面角度_右2":
                            case "肩の全額面での角度2":
                            case "肩の水平面での角度2":
                            case "肩が前に出ている_左2":
                            case "肩が前に出ている_右2":
                            case "肩が上に出ている_左2":
                            case "肩が上に出ている_右2":
                            case "上腕矢状面角度_左2":
                            case "上腕矢状面角度_右2":
                            case "上腕前額面角度_左2":
                            case "上腕前額面角度_右2":
                            case "肩の最大移動距離2":
                            case "膝の最大移動距離_左2":
                            case "膝の最大移動距離_右2":
                            case "肩が前に出ている_左3":
                            case "肩が前に出ている_右3":
                                // Parsed and stored under the label as read, with no renaming in
                                // this section.
                                measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                break;
                        }
                    }
                }
                // Stored under しゃがみ.
                measureValueMap["しゃがみ"] = measureValues;
            }

            // 側方挙上
            path = Path.Combine(folderCoursePath_Content[5], "所作美RangeOfMotion_側方挙上_score.csv");
            // Slot 5 holds the 側方挙上 file. Its list runs up to suffix 6 and also keeps 最終姿勢フレーム and
            // 最終姿勢フレーム2.
            if(path != null && File.Exists(path)) {
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    while(csvFileReader.ReadRow(csvRow)) {
                        // Suffixes up to 3 use お腹が前に出る（A）to（D）, while suffixes 4 to 6
                        // use（C）to（F）and add the 体幹と比較した角度 labels. The suffix also moves around:
                        // 左右_鎖骨上腕角度2_平均 carries it before _平均, whereas 左右_鎖骨水平角度_平均2 carries it at
                        // the end. 左肩関節上昇角度 and 右肩関節上昇角度 are kept only without a suffix.
                        switch(csvRow[0]) {
                            case "首左右傾き_最終姿勢":
                            case "首前に出ている_最終姿勢":
                            case "首前に出ている_最終姿勢フレームと初期フレームの差":
                            case "体幹_左右の傾き_最終姿勢":
                            case "体幹_前後の傾き_最終姿勢":
                            case "お腹が前に出る（A）":
                            case "お腹が前に出る（B）":
                            case "お腹が前に出る（C）":
                            case "お腹が前に出る（D）":
                            case "肩の全額面での角度_最終姿勢":
                            case "肩の水平面での角度_最終姿勢":
                            case "ElbowL（Z）とElbowR（Z）の差":
                            case "左肩関節上昇距離":
                            case "右肩関節上昇距離":
                            case "左_鎖骨上腕角度":
                            case "右_鎖骨上腕角度":
                            case "左右_鎖骨上腕角度_平均":
                            case "左右_鎖骨上腕角度_最大":
                            case "左_上腕矢状面角度":
                            case "ElbowL（Z）とSpineshoulder（Z）の差":
                            case "右_上腕矢状面角度":
                            case "ElbowR（Z）とSpineshoulder（Z）の差":
                            case "左_上腕前額面角度":
                            case "右_上腕前額面角度":
                            case "左_肘の角度":
                            case "右_肘の角度":
                            case "左肩関節上昇角度":
                            case "右肩関節上昇角度":
                            case "左_鎖骨水平角度":
                            case "右_鎖骨水平角度":
                            case "左右_鎖骨水平角度_平均":
                            case "左右_鎖骨水平角度_最大":
                            case "首左右傾き_最終姿勢2":
                            case "首前に出ている_最終姿勢2":
                            case "首前に出ている_最終姿勢フレームと初期フレームの差2":
                            case "体幹_左右の傾き_最終姿勢2":
                            case "体幹_前後の傾き_最終姿勢2":
                            case "お腹が前に出る（A）2":
                            case "お腹が前に出る（B）2":
                            case "お腹が前に出る（C）2":
                            case "お腹が前に出る（D）2":
                            case "肩の全額面での角度_最終姿勢2":
                            case "肩の水平面での角度_最終姿勢2":
                            case "ElbowL（Z）とElbowR（Z）の差2":
                            case "左肩関節上昇距離2":
                            case "右肩関節上昇距離2":
                            case "左_鎖骨上腕角度2":
                            case "右_鎖骨上腕角度2":
                            case "左右_鎖骨上腕角度2_平均":
                            case "左右_鎖骨上腕角度2_最大":
                            case "左_上腕矢状面角度2":
                            case "ElbowL（Z）とSpineshoulder（Z）の差2":
                            case "右_上腕矢状面角度2":
                            case "ElbowR（Z）とSpineshoulder（Z）の差2":
                            case "左_上腕前額面角度2":
                            case "右_上腕前額面角度2":
                            case "左_肘の角度2":
                            case "右_肘の角度2":
                            case "左_鎖骨水平角度2":
                            case "右_鎖骨水平角度2":
                            case "左右_鎖骨水平角度_平均2":
                            case "左右_鎖骨水平角度_最大2":
                            case "首左右傾き_最終姿勢3":
                            case "首前に出ている_最終姿勢3":
                            case "首前に出ている_最終姿勢フレームと初期フレームの差3":
                            case "体幹_左右の傾き_最終姿勢3":
                            case "体幹_前後の傾き_最終姿勢3":
                            case "お腹が前に出る（A）3":
                            case "お腹が前に出る（B）3":
                            case "お腹が前に出る（C）3":
                            case "お腹が前に出る（D）3":
                            case "肩の全額面での角度_最終姿勢3":
                            case "肩の水平面での角度_最終姿勢3":
                            case "ElbowL（Z）とElbowR（Z）の差3":
                            case "左肩関節上昇距離3":
                            case "右肩関節上昇距離3":
                            case "左_鎖骨上腕角度3":
                            case "右_鎖骨上腕角度3":
                            case "左右_鎖骨上腕角度3_平均":
                            case "左右_鎖骨上腕角度3_最大":
                            case "左_上腕矢状面角度3":
                            case "ElbowL（Z）とSpineshoulder（Z）の差3":
                            case "右_上腕矢状面角度3":
                            case "ElbowR（Z）とSpineshoulder（Z）の差3":
                            case "左_上腕前額面角度3":
                            case "右_上腕前額面角度3":
                            case "左_肘の角度3":
                            case "右_肘の角度3":
                            case "左_鎖骨水平角度3":
                            case "右_鎖骨水平角度3":
                            case "左右_鎖骨水平角度_平均3":
                            case "左右_鎖骨水平角度_最大3":
                            case "首左右傾き_最終姿勢4":
                            case "首前に出ている_最終姿勢4":
                            case "首前に出ている_最終姿勢フレームと初期フレームの差4":
                            case "体幹_左右の傾き_最終姿勢4":
                            case "体幹_前後の傾き_最終姿勢4":
                            case "お腹が前に出る（C）4":
                            case "お腹が前に出る（D）4":
                            case "お腹が前に出る（E）4":
                            case "お腹が前に出る（F）4":
                            case "肩の全額面での角度_最終姿勢4":
                            case "肩の水平面での角度_最終姿勢4":
                            case "ElbowL（Z）とElbowR（Z）の差4":
                            case "左肩関節上昇距離4":
                            case "右肩関節上昇距離4":
                            case "左_鎖骨上腕角度4":
                            case "右_鎖骨上腕角度4":
                            case "左右_鎖骨上腕角度4_平均":
                            case "左右_鎖骨上腕角度4_最大":
                            case "左_上腕矢状面角度4":
                            case "左_上腕矢状面体幹と比較した角度4":
                            case "右_上腕矢状面角度4":
                            case "右_上腕矢状面体幹と比較した角度4":
                            case "左_上腕前額面角度4":
                            case "右_上腕前額面角度4":
                            case "左_肘の角度4":
                            case "右_肘の角度4":
                            case "左_鎖骨水平角度4":
                            case "右_鎖骨水平角度4":
                            case "左右_鎖骨水平角度_平均4":
                            case "左右_鎖骨水平角度_最大4":
                            case "首左右傾き_最終姿勢5":
                            case "首前に出ている_最終姿勢5":
                            case "首前に出ている_最終姿勢フレームと初期フレームの差5":
                            case "体幹_左右の傾き_最終姿勢5":
                            case "体幹_前後の傾き_最終姿勢5":
                            case "お腹が前に出る（C）5":
                            case "お腹が前に出る（D）5":
                            case "お腹が前に出る（E）5":
                            case "お腹が前に出る（F）5":
                            case "肩の全額面での角度_最終姿勢5":
                            case "肩の水平面での角度_最終姿勢5":
                            case "ElbowL（Z）とElbowR（Z）の差5":
                            case "左肩関節上昇距離5":
                            case "右肩関節上昇距離5":
                            case "左_鎖骨上腕角度5":
                            case "右_鎖骨上腕角度5":
                            case "左右_鎖骨上腕角度5_平均":
                            case "左右_鎖骨上腕角度5_最大":
                            case "左_上腕矢状面角度5":
                            case "左_上腕矢状面体幹と比較した角度5":
                            case "右_上腕矢状面角度5":
                            case "右_上腕矢状面体幹と比較した角度5":
                            case "左_上腕前額面角度5":
                            case "右_上腕前額面角度5":
                            case "左_肘の角度5":
                            case "右_肘の角度5":
                            case "左_鎖骨水平角度5":
                            case "右_鎖骨水平角度5":
                            case "左右_鎖骨水平角度_平均5":
                            case "左右_鎖骨水平角度_最大5":
                            case "首左右傾き_最終姿勢6":
                            case "首前に出ている_最終姿勢6":
                            case "首前に出ている_最終姿勢フレームと初期フレームの差6":
                            case "体幹_左右の傾き_最終姿勢6":
                            case "体幹_前後の傾き_最終姿勢6":
                            case "お腹が前に出る（C）6":
                            case "お腹が前に出る（D）6":
                            case "お腹が前に出る（E）6":
                            case "お腹が前に出る（F）6":
                            case "肩の全額面での角度_最終姿勢6":
                            case "肩の水平面での角度_最終姿勢6":
                            case "ElbowL（Z）とElbowR（Z）の差6":
                            case "左肩関節上昇距離6":
                            case "右肩関節上昇距離6":
                            case "左_鎖骨上腕角度6":
                            case "右_鎖骨上腕角度6":
                            case "左右_鎖骨上腕角度6_平均":
                            case "左右_鎖骨上腕角度6_最大":
                            case "左_上腕矢状面角度6":
                            case "左_上腕矢状面体幹と比較した角度6":
                            case "右_上腕矢状面角度6":
                            case "右_上腕矢状面体幹と比較した角度6":
                            case "左_上腕前額面角度6":
                            case "右_上腕前額面角度6":
                            case "左_肘の角度6":
                            case "右_肘の角度6":
                            case "左_鎖骨水平角度6":
                            case "右_鎖骨水平角度6":
                            case "左右_鎖骨水平角度_平均6":
                            case "左右_鎖骨水平角度_最大6":
                            case "最終姿勢フレーム":
                            case "最終姿勢フレーム2":
                                // Each kept label is stored exactly as spelled, so settings rows
                                // must match these spellings character for character, including
                                // the full-width brackets.
                                measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                break;
                        }
                    }
                }
                // Stored under 側方挙上.
                measureValueMap["側方挙上"] = measureValues;
            }

            // ストライド右
            path = Path.Combine(folderCoursePath_Content[6], "所作美RangeOfMotion_ストライド_右_score.csv");
            // Slot 6 holds the right stride file.
            if(path != null && File.Exists(path)) {
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    while(csvFileReader.ReadRow(csvRow)) {
                        // Plain labels and labels with suffix 2 share one set of base names.
                        // Suffix 3 adds the SpineBase-based sway labels, 矢状面での進展側脛とZ軸が成す角度3 and
                        // 前後足首のZ座標差におけるSpineBaseZ座標の位置3.
                        switch(csvRow[0]) {
                            case "体幹前後の傾き":
                            case "体幹左右の傾き":
                            case "水平面での骨盤角度":
                            case "水平面での左右肩間の角度":
                            case "前額面での左右肩間の角度":
                            case "手が左右に動く_左":
                            case "手が左右に動く_右":
                            case "肩の立脚側へのスウェイ":
                            case "腰の立脚側へのスウェイ":
                            case "膝の立脚側へのスウェイ":
                            case "進展側膝の角度":
                            case "屈曲側膝の角度":
                            case "矢状面での軸足伸展角度":
                            case "つま先が外に向く":
                            case "体幹前後の傾き2":
                            case "体幹左右の傾き2":
                            case "水平面での骨盤角度2":
                            case "水平面での左右肩間の角度2":
                            case "前額面での左右肩間の角度2":
                            case "手が左右に動く_左2":
                            case "手が左右に動く_右2":
                            case "肩の立脚側へのスウェイ2":
                            case "腰の立脚側へのスウェイ2":
                            case "膝の立脚側へのスウェイ2":
                            case "進展側膝の角度2":
                            case "屈曲側膝の角度2":
                            case "矢状面での軸足伸展角度2":
                            case "つま先が外に向く2":
                            case "体幹前後の傾き3":
                            case "体幹左右の傾き3":
                            case "水平面での骨盤角度3":
                            case "水平面での左右肩間の角度3":
                            case "前額面での左右肩間の角度3":
                            case "手が左右に動く_左3":
                            case "手が左右に動く_右3":
                            case "肩の立脚側へのスウェイ3":
                            case "腰の立脚側へのスウェイ3":
                            case "膝の立脚側へのスウェイ3":
                            case "肩の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3":
                            case "腰の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3":
                            case "膝の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3":
                            case "進展側膝の角度3":
                            case "矢状面での進展側脛とZ軸が成す角度3":
                            case "屈曲側膝の角度3":
                            case "矢状面での軸足伸展角度3":
                            case "前後足首のZ座標差におけるSpineBaseZ座標の位置3":
                            case "つま先が外に向く3":
                                // Parsed with the current culture, and a later duplicate
                                // overwrites an earlier one.
                                measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                break;
                        }
                    }
                }
                // Stored under ストライド右.
                measureValueMap["ストライド右"] = measureValues;
            }

            // ストライド左
            path = Path.Combine(folderCoursePath_Content[7], "所作美RangeOfMotion_ストライド_左_score.csv");
            // Slot 7 holds the left stride file, and its label list is identical to the right
            // stride's.
            if(path != null && File.Exists(path)) {
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                using(CsvFileReader csvFileReader = new CsvFileReader(path)) {
                    CsvRow csvRow = new CsvRow();
                    // ヘッダスキップ
                    csvFileReader.ReadRow(csvRow);
                    while(csvFileReader.ReadRow(csvRow)) {
                        // As on the right side, no cell-count check precedes reading columns 0 and
                        // 1.
                        switch(csvRow[0]) {
                            case "体幹前後の傾き":
                            case "体幹左右の傾き":
                            case "水平面での骨盤角度":
                            case "水平面での左右肩間の角度":
                            case "前額面での左右肩間の角度":
                            case "手が左右に動く_左":
                            case "手が左右に動く_右":
                            case "肩の立脚側へのスウェイ":
                            case "腰の立脚側へのスウェイ":
                            case "膝の立脚側へのスウェイ":
                            case "進展側膝の角度":
                            case "屈曲側膝の角度":
                            case "矢状面での軸足伸展角度":
                            case "つま先が外に向く":
                            case "体幹前後の傾き2":
                            case "体幹左右の傾き2":
                            case "水平面での骨盤角度2":
                            case "水平面での左右肩間の角度2":
                            case "前額面での左右肩間の角度2":
                            case "手が左右に動く_左2":
                            case "手が左右に動く_右2":
                            case "肩の立脚側へのスウェイ2":
                            case "腰の立脚側へのスウェイ2":
                            case "膝の立脚側へのスウェイ2":
                            case "進展側膝の角度2":
                            case "屈曲側膝の角度2":
                            case "矢状面での軸足伸展角度2":
                            case "つま先が外に向く2":
                            case "体幹前後の傾き3":
                            case "体幹左右の傾き3":
                            case "水平面での骨盤角度3":
                            case "水平面での左右肩間の角度3":
                            case "前額面での左右肩間の角度3":
                            case "手が左右に動く_左3":
                            case "手が左右に動く_右3":
                            case "肩の立脚側へのスウェイ3":
                            case "腰の立脚側へのスウェイ3":
                            case "膝の立脚側へのスウェイ3":
                            case "肩の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3":
                            case "腰の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3":
                            case "膝の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3":
                            case "進展側膝の角度3":
                            case "矢状面での進展側脛とZ軸が成す角度3":
                            case "屈曲側膝の角度3":
                            case "矢状面での軸足伸展角度3":
                            case "前後足首のZ座標差におけるSpineBaseZ座標の位置3":
                            case "つま先が外に向く3":
                                measureValues[csvRow[0]] = double.Parse(csvRow[1]);
                                break;
                        }
                    }
                }
                // Stored under ストライド左.
                measureValueMap["ストライド左"] = measureValues;
            }

            // Motions whose files are missing have no key here. CalculateResult treats a row that
            // references such a motion as a row failure, and GetCompensatoryMovementList throws on
            // it.
            return measureValueMap;
        }

        /// <summary>
        /// 評価項目ごとの得点を格納するマップを取得します。
        /// </summary>
        /// <returns>評価項目ごとの得点を格納するマップ。</returns>
        public static IDictionary<string, int> GetDefaultScoreMap() {
            // Every key starts at 0. This set has 27 entries, the same keys CalculateScore
            // assigns, so a map from here is fully overwritten by a CalculateScore call.
            IDictionary<string, int> scoreMap = new Dictionary<string, int>();
            scoreMap["動作時のバランス"] = 0;
            scoreMap["左右のバランス"] = 0;
            scoreMap["ねじれ_回旋"] = 0;
            scoreMap["頸部前傾"] = 0;
            scoreMap["肩内旋"] = 0;
            scoreMap["肩関節柔軟性_old"] = 0;
            scoreMap["肩関節柔軟性_右"] = 0;
            scoreMap["肩関節柔軟性_左"] = 0;
            scoreMap["肩関節柔軟性"] = 0;
            scoreMap["腹圧ヌケ傾向"] = 0;
            scoreMap["骨盤前傾傾向"] = 0;
            scoreMap["骨盤後傾傾向"] = 0;
            scoreMap["体側の柔軟性"] = 0;
            scoreMap["股関節屈曲_old"] = 0;
            scoreMap["股関節屈曲_右"] = 0;
            scoreMap["股関節屈曲_左"] = 0;
            scoreMap["股関節屈曲"] = 0;
            scoreMap["股関節伸展_old"] = 0;
            scoreMap["股関節伸展_右"] = 0;
            scoreMap["股関節伸展_左"] = 0;
            scoreMap["股関節伸展"] = 0;
            scoreMap["軸足安定性_old"] = 0;
            scoreMap["軸足安定性_右"] = 0;
            scoreMap["軸足安定性_左"] = 0;
            scoreMap["軸足安定性"] = 0;
            scoreMap["膝関節リスク"] = 0;
            scoreMap["足関節柔軟性"] = 0;
            return scoreMap;
        }

        /// <summary>
        /// 得点の計算結果をscoreMapに返却します。
        /// </summary>
        /// <param name="scoreMap">評価項目名をキーにして得点を格納するマップ。</param>
        /// <param name="measureValueMap">評価項目名に紐づく測定値のマップ。</param>
        /// <param name="path_Setting_CalculateScore">得点計算のための設定ファイルが格納されたパス。</param>
        public static void CalculateScore(IDictionary<string, int> scoreMap, IDictionary<string, IDictionary<string, double>> measureValueMap, string path_Setting_CalculateScore, bool aboidZero = false) {
            // Each item reads its own settings file, and a missing file yields 0 for that item.
            // With aboidZero false, any failing row rethrows and stops the remaining assignments,
            // leaving scoreMap partly updated.
            scoreMap["動作時のバランス"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_動作時のバランス.csv"), aboidZero);
            scoreMap["左右のバランス"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_左右のバランス.csv"), aboidZero);
            scoreMap["ねじれ_回旋"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_ねじれ_回旋.csv"), aboidZero);
            scoreMap["頸部前傾"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_頸部前傾.csv"), aboidZero);
            scoreMap["肩内旋"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩内旋.csv"), aboidZero);
            // The _old items read the settings files that carry no side suffix, and they are
            // computed alongside the per-side files.
            scoreMap["肩関節柔軟性_old"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩関節柔軟性.csv"), aboidZero);
            scoreMap["肩関節柔軟性_右"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩関節柔軟性_右.csv"), aboidZero);
            scoreMap["肩関節柔軟性_左"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩関節柔軟性_左.csv"), aboidZero);
            // The combined score is the weaker side, so this line must follow both side
            // assignments. Example: right 72 and left 65 give 65.
            scoreMap["肩関節柔軟性"] = Math.Min(scoreMap["肩関節柔軟性_右"], scoreMap["肩関節柔軟性_左"]);
            scoreMap["腹圧ヌケ傾向"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_腹圧ヌケ傾向.csv"), aboidZero);
            scoreMap["骨盤前傾傾向"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_骨盤前傾傾向.csv"), aboidZero);
            scoreMap["骨盤後傾傾向"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_骨盤後傾傾向.csv"), aboidZero);
            scoreMap["体側の柔軟性"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_体側の柔軟性.csv"), aboidZero);
            scoreMap["股関節屈曲_old"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節屈曲.csv"), aboidZero);
            scoreMap["股関節屈曲_右"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節屈曲_右.csv"), aboidZero);
            scoreMap["股関節屈曲_左"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節屈曲_左.csv"), aboidZero);
            // Same weaker-side rule as 肩関節柔軟性, which depends on both 股関節屈曲 sides having been
            // computed above.
            scoreMap["股関節屈曲"] = Math.Min(scoreMap["股関節屈曲_右"], scoreMap["股関節屈曲_左"]);
            scoreMap["股関節伸展_old"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節伸展.csv"), aboidZero);
            scoreMap["股関節伸展_右"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節伸展_右.csv"), aboidZero);
            scoreMap["股関節伸展_左"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節伸展_左.csv"), aboidZero);
            // Same weaker-side rule for 股関節伸展.
            scoreMap["股関節伸展"] = Math.Min(scoreMap["股関節伸展_右"], scoreMap["股関節伸展_左"]);
            scoreMap["軸足安定性_old"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_軸足安定性.csv"), aboidZero);
            scoreMap["軸足安定性_右"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_軸足安定性_右.csv"), aboidZero);
            scoreMap["軸足安定性_左"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_軸足安定性_左.csv"), aboidZero);
            // Same weaker-side rule for 軸足安定性.
            scoreMap["軸足安定性"] = Math.Min(scoreMap["軸足安定性_右"], scoreMap["軸足安定性_左"]);
            // The remaining items have no side split, so each one is a single CalculateResult
            // call.
            scoreMap["膝関節リスク"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_膝関節リスク.csv"), aboidZero);
            scoreMap["足関節柔軟性"] = CalculateResult(measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_足関節柔軟性.csv"), aboidZero);
        }

        /// <summary>
        /// 得点を計算して返却します。
        /// </summary>
        /// <param name="measureValueMap">評価項目名に紐づく測定値のマップ。</param>
        /// <param name="path">得点計算のための設定ファイルのパス。</param>
        /// <returns>得点の計算結果。</returns>
        public static int CalculateResult(IDictionary<string, IDictionary<string, double>> measureValueMap, string path, bool aboidZero) {
            // Weighted sum of the row grades. Its ratio to maxScore gives the item percentage.
            double sumScore = 0;
            // Sum over rows of the best possible grade times the row's weight.
            double maxScore = 0;

            // 得点計算の設定ファイルが存在しない場合は得点0で返却する。
            if(!File.Exists(path)) {
                // A missing settings file gives 0 without reading any measurements. That result is
                // indistinguishable from a genuine score of 0.
                return 0;
            }
            
            // The second UTF8Encoding argument makes invalid byte sequences throw instead of being
            // replaced, so a settings file that is not valid UTF-8 stops the read with an
            // exception.
            using(CsvFileReader csvFileReader = new CsvFileReader(path, new System.Text.UTF8Encoding(false, true))) {
                CsvRow csvRow = new CsvRow();
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                // No header is skipped, so every row, the first included, is scored. Columns: 0
                // motion key, 1 measurement label, 2 absolute flag, 3 lower limit, 4 upper limit,
                // 5 correlation flag, 6 weight.
                while(csvFileReader.ReadRow(csvRow)) {
                    int score;
                    double weight;
                    // Every failure inside this block lands in the catch. That includes a missing
                    // motion or label, a bad flag or limit, and an index past the row's end. The
                    // catch then either rethrows or substitutes a grade.
                    try {
                        // 得点に必要な計測結果を取得する。
                        if(!measureValueMap.TryGetValue(csvRow[0], out measureValues)) {
                            // Column 0 must be one of the motion keys GetMeasureValueMap created,
                            // and it is absent when that motion's file was missing.
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        double measureValue;
                        // Column 1 must match a label that GetMeasureValueMap kept for that
                        // motion, suffix included.
                        if(!measureValues.TryGetValue(csvRow[1], out measureValue)) {
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // 0-scoreGradeNumで得点を計算する。
                        int byAbsoluteValueNum;
                        // Both flag columns accept only 0 or 1, and any other integer is rejected
                        // just like a non-number.
                        if(!int.TryParse(csvRow[2], out byAbsoluteValueNum) || (byAbsoluteValueNum != 0 && byAbsoluteValueNum != 1)) {
                            throw new Exception("絶対値で評価するかどうかが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        double lowerLimit;
                        // The limits may be any parseable doubles. No ordering between lower and
                        // upper is checked here.
                        if(!double.TryParse(csvRow[3], out lowerLimit)) {
                            throw new Exception("下限値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        double upperLimit;
                        if(!double.TryParse(csvRow[4], out upperLimit)) {
                            throw new Exception("上限値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        int isPositiveCorrelationNum;
                        // After both flags pass, the value, taken as its absolute value when
                        // column 2 is 1, is graded against the limits. With the absolute flag, −12
                        // is graded as 12.
                        if(!int.TryParse(csvRow[5], out isPositiveCorrelationNum) || (isPositiveCorrelationNum != 0 && isPositiveCorrelationNum != 1)) {
                            throw new Exception("正の相関が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // 得点を計算する。
                        score = CalculateEvaluationMethodScore(lowerLimit, upperLimit, scoreGradeNum, (byAbsoluteValueNum == 1) ? Math.Abs(measureValue) : measureValue);

                        // 負の相関がある場合は得点の値を逆にする
                        if(isPositiveCorrelationNum != 1) {
                            // A correlation flag of 0 flips the grade so that a higher measurement
                            // scores lower. With 100 grades, grade 25 becomes 74.
                            score = Invert(score, scoreGradeNum);
                        }
                    } catch(Exception ex) {
                        // With aboidZero the failure is logged and the row still counts, at grade
                        // 2 out of 99 with its full weight. A missing measurement therefore lowers
                        // the item instead of removing the row.
                        if(aboidZero) {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                            score = 2;
                        } else {
                            // Without aboidZero the exception ends this call and propagates out
                            // through CalculateScore.
                            throw;
                        }
                    }

                    // 重みが無効の場合はここで止める。
                    if(!double.TryParse(csvRow[6], out weight)) {
                        // The weight is parsed outside the try, so an invalid weight throws even
                        // when aboidZero is set.
                        throw new Exception("重みが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                    }

                    // 加重得点を計算する。
                    sumScore += score * weight;

                    // 最大得点を計算する。
                    maxScore += (scoreGradeNum - 1) * weight;
                }
            }
            // Example with two rows: grade 50 at weight 1 and grade 99 at weight 2 give 50 + 198 =
            // 248 out of 99 + 198 = 297. floor(248 / 297 × 100) = floor(83.5) = 83, and an all-99
            // file gives exactly 100.
            return (int)Math.Floor(sumScore / maxScore * 100);
        }
        
        /// <summary>
        /// 得点の計算結果をscoreMapに返却します。
        /// その計算に使った各値を吐き出し用CSVファイルに書き出します。
        /// </summary>
        /// <param name="scoreMap">評価項目名をキーにして得点を格納するマップ。</param>
        /// <param name="measureValueMap">評価項目名に紐づく測定値のマップ。</param>
        /// <param name="path_Setting_CalculateScore">得点計算のための設定ファイルが格納されたパス。</param>
        /// <param name="csvFileWriter">吐き出し用CSVファイル。</param>
        /// <param name="patientCode">患者コード。</param>
        /// <param name="dateString">計測年月日時分秒を表す文字列。</param>
        public static void CalculateScoreForBreakdown(IDictionary<string, int> scoreMap, IDictionary<string, IDictionary<string, double>> measureValueMap, string path_Setting_CalculateScore, bool aboidZero, CsvFileWriter csvFileWriter, string patientCode, string dateString) {
            // Unlike CalculateScore, this fills only 19 items: the base items and the per-side
            // items. The _old items and the combined weaker-side items are not assigned here, so
            // they keep whatever value scoreMap already held. Breakdown rows reach csvFileWriter
            // in the order of these calls.
            scoreMap["動作時のバランス"] = CalculateResultForBreakdown("動作時のバランス", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_動作時のバランス.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["左右のバランス"] = CalculateResultForBreakdown("左右のバランス", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_左右のバランス.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["ねじれ_回旋"] = CalculateResultForBreakdown("ねじれ_回旋", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_ねじれ_回旋.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["頸部前傾"] = CalculateResultForBreakdown("頸部前傾", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_頸部前傾.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["肩内旋"] = CalculateResultForBreakdown("肩内旋", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩内旋.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["肩関節柔軟性_右"] = CalculateResultForBreakdown("肩関節柔軟性_右", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩関節柔軟性_右.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["肩関節柔軟性_左"] = CalculateResultForBreakdown("肩関節柔軟性_左", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_肩関節柔軟性_左.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["腹圧ヌケ傾向"] = CalculateResultForBreakdown("腹圧ヌケ傾向", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_腹圧ヌケ傾向.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["骨盤前傾傾向"] = CalculateResultForBreakdown("骨盤前傾傾向", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_骨盤前傾傾向.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["骨盤後傾傾向"] = CalculateResultForBreakdown("骨盤後傾傾向", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_骨盤後傾傾向.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["体側の柔軟性"] = CalculateResultForBreakdown("体側の柔軟性", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_体側の柔軟性.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["股関節屈曲_右"] = CalculateResultForBreakdown("股関節屈曲_右", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節屈曲_右.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["股関節屈曲_左"] = CalculateResultForBreakdown("股関節屈曲_左", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節屈曲_左.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["股関節伸展_右"] = CalculateResultForBreakdown("股関節伸展_右", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節伸展_右.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["股関節伸展_左"] = CalculateResultForBreakdown("股関節伸展_左", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_股関節伸展_左.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["軸足安定性_右"] = CalculateResultForBreakdown("軸足安定性_右", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_軸足安定性_右.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["軸足安定性_左"] = CalculateResultForBreakdown("軸足安定性_左", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_軸足安定性_左.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["膝関節リスク"] = CalculateResultForBreakdown("膝関節リスク", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_膝関節リスク.csv"), aboidZero, csvFileWriter, patientCode, dateString);
            scoreMap["足関節柔軟性"] = CalculateResultForBreakdown("足関節柔軟性", measureValueMap, Path.Combine(path_Setting_CalculateScore, "Setting_CalculateScore_足関節柔軟性.csv"), aboidZero, csvFileWriter, patientCode, dateString);
        }

        /// <summary>
        /// 得点を計算して返却します。
        /// その計算に使った各値を吐き出し用CSVファイルに書き出します。
        /// </summary>
        /// <param name="evaluationItemName">評価項目名。</param>
        /// <param name="measureValueMap">評価項目名に紐づく測定値のマップ。</param>
        /// <param name="path">得点計算のための設定ファイルのパス。</param>
        /// <param name="csvFileWriter">吐き出し用CSVファイル。</param>
        /// <param name="patientCode">患者コード。</param>
        /// <param name="dateString">計測年月日時分秒を表す文字列。</param>
        /// <returns>得点の計算結果。</returns>
        public static int CalculateResultForBreakdown(string evaluationItemName, IDictionary<string, IDictionary<string, double>> measureValueMap, string path, bool aboidZero, CsvFileWriter csvFileWriter, string patientCode, string dateString) {
            // Every breakdown row needs the final item score and maxScore. The settings file is
            // therefore read twice: this first pass repeats CalculateResult's arithmetic, and the
            // second pass writes the rows.
            int score = 0;
            double sumScore = 0;
            double maxScore = 0;

            // 得点計算の設定ファイルが存在しない場合は得点0で返却する。
            if(!File.Exists(path)) {
                // A missing settings file gives 0, and no breakdown rows are written for the item.
                return 0;
            }

            // Same strict UTF-8 decoding as CalculateResult, so both methods accept and reject the
            // same files.
            using(CsvFileReader csvFileReader = new CsvFileReader(path, new System.Text.UTF8Encoding(false, true))) {
                CsvRow csvRow = new CsvRow();
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                // Same column layout and the same header-less reading as CalculateResult.
                while(csvFileReader.ReadRow(csvRow)) {
                    int scoreEach;
                    double weight;
                    // The lookups, flag checks and grading in this block mirror CalculateResult
                    // line for line, so both methods produce the same item score for the same
                    // input.
                    try {
                        // 得点に必要な計測結果を取得する。
                        if(!measureValueMap.TryGetValue(csvRow[0], out measureValues)) {
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        double measureValue;
                        if(!measureValues.TryGetValue(csvRow[1], out measureValue)) {
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // 0-scoreGradeNumで得点を計算する。
                        int byAbsoluteValueNum;
                        if(!int.TryParse(csvRow[2], out byAbsoluteValueNum) || (byAbsoluteValueNum != 0 && byAbsoluteValueNum != 1)) {
                            throw new Exception("絶対値で評価するかどうかが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        double lowerLimit;
                        if(!double.TryParse(csvRow[3], out lowerLimit)) {
                            throw new Exception("下限値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        double upperLimit;
                        if(!double.TryParse(csvRow[4], out upperLimit)) {
                            throw new Exception("上限値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        int isPositiveCorrelationNum;
                        if(!int.TryParse(csvRow[5], out isPositiveCorrelationNum) || (isPositiveCorrelationNum != 0 && isPositiveCorrelationNum != 1)) {
                            throw new Exception("正の相関が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // 得点を計算する。
                        scoreEach = CalculateEvaluationMethodScore(lowerLimit, upperLimit, scoreGradeNum, (byAbsoluteValueNum == 1) ? Math.Abs(measureValue) : measureValue);

                        // 負の相関がある場合は得点の値を逆にする
                        if(isPositiveCorrelationNum != 1) {
                            scoreEach = Invert(scoreEach, scoreGradeNum);
                        }
                    } catch(Exception ex) {
                        // The same fallback grade of 2 as CalculateResult is used, and the failure
                        // is logged on this pass.
                        if(aboidZero) {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                            // The weight is still parsed below for this row, so a failed row adds
                            // 2 × weight to the sum and 99 × weight to the maximum.
                            scoreEach = 2;
                        } else {
                            throw;
                        }
                    }

                    // 重みが無効の場合はここで止める。
                    if(!double.TryParse(csvRow[6], out weight)) {
                        throw new Exception("重みが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                    }

                    // 加重得点を計算する。
                    sumScore += scoreEach * weight;

                    // 最大得点を計算する。
                    maxScore += (scoreGradeNum - 1) * weight;
                }
            }
            // Same floor of the percentage as CalculateResult. This value is repeated on every
            // breakdown row of the item and is also the return value.
            score = (int)Math.Floor(sumScore / maxScore * 100);

            // The second pass over the same file repeats every lookup and parse, so each row's
            // inputs can be written out next to its grade.
            using(CsvFileReader csvFileReader = new CsvFileReader(path, new System.Text.UTF8Encoding(false, true))) {
                CsvRow csvRow = new CsvRow();
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                while(csvFileReader.ReadRow(csvRow)) {
                    // −1 marks fields that a failing row never reached when aboidZero lets it
                    // through. A TryParse that ran and failed sets its field to 0 instead.
                    double measureValue = -1;
                    double lowerLimit = -1;
                    double upperLimit = -1;
                    int byAbsoluteValueNum = -1;
                    int isPositiveCorrelationNum = -1;
                    int scoreEach = -1;
                    // Locals are assigned directly here rather than declared inline, so their last
                    // values survive into the output row even after a caught exception.
                    try {
                        // 得点に必要な計測結果を取得する。
                        if(!measureValueMap.TryGetValue(csvRow[0], out measureValues)) {
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        if(!measureValues.TryGetValue(csvRow[1], out measureValue)) {
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // 0-scoreGradeNumで得点を計算する。
                        if(!int.TryParse(csvRow[2], out byAbsoluteValueNum) || (byAbsoluteValueNum != 0 && byAbsoluteValueNum != 1)) {
                            throw new Exception("絶対値で評価するかどうかが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        if(!double.TryParse(csvRow[3], out lowerLimit)) {
                            throw new Exception("下限値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        if(!double.TryParse(csvRow[4], out upperLimit)) {
                            throw new Exception("上限値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }
                        if(!int.TryParse(csvRow[5], out isPositiveCorrelationNum) || (isPositiveCorrelationNum != 0 && isPositiveCorrelationNum != 1)) {
                            throw new Exception("正の相関が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // 得点を計算する。
                        scoreEach = CalculateEvaluationMethodScore(lowerLimit, upperLimit, scoreGradeNum, (byAbsoluteValueNum == 1) ? Math.Abs(measureValue) : measureValue);

                        // 負の相関がある場合は得点の値を逆にする
                        if(isPositiveCorrelationNum != 1) {
                            scoreEach = Invert(scoreEach, scoreGradeNum);
                        }
                    } catch(Exception ex) {
                        // Rows that fell back to grade 2 in the first pass fall back the same way
                        // here. The written grades therefore add up to the score computed above,
                        // and the failure is logged a second time.
                        if(aboidZero) {
                            LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                            scoreEach = 2;
                        } else {
                            throw;
                        }
                    }

                    // 重みが無効の場合はここで止める。
                    double weight = -1;
                    // The weight check stays outside the try, just as in the first pass.
                    if(!double.TryParse(csvRow[6], out weight)) {
                        throw new Exception("重みが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                    }

                    // 吐き出し情報を作る。
                    CsvRow csvRowForBreakdown = new CsvRow();
                    // Each output row has sixteen columns: patient code, date, item name and item
                    // score, then the settings row's inputs, the measured value, the row grade and
                    // its contributions.
                    csvRowForBreakdown.Add(patientCode); // 患者コード
                    csvRowForBreakdown.Add(dateString); // 計測年月日時分秒
                    csvRowForBreakdown.Add(evaluationItemName); // 評価項目名
                    // This is the item's total score, identical on every row of the item, not this
                    // row's grade.
                    csvRowForBreakdown.Add(score.ToString()); // スコア
                    csvRowForBreakdown.Add(csvRow[0]); // 計測値の種別
                    csvRowForBreakdown.Add(csvRow[1]); // 計測値の項目
                    csvRowForBreakdown.Add(byAbsoluteValueNum.ToString()); // 絶対値で評価するかどうか
                    // ToString uses the current culture, so decimal separators in the output
                    // follow the machine's settings.
                    csvRowForBreakdown.Add(lowerLimit.ToString()); // 下限値
                    csvRowForBreakdown.Add(upperLimit.ToString()); // 上限値
                    csvRowForBreakdown.Add(isPositiveCorrelationNum.ToString()); // 正の相関
                    csvRowForBreakdown.Add(weight.ToString()); // 重み
                    // The raw stored value is written here, even when column 2 made the grading
                    // use its absolute value.
                    csvRowForBreakdown.Add(measureValue.ToString()); // 入力された計測値
                    csvRowForBreakdown.Add(scoreEach.ToString()); // スコア
                    // The row's weighted grade, the same amount that went into sumScore for this
                    // row.
                    csvRowForBreakdown.Add((scoreEach * weight).ToString()); // スコア*重み
                    // This row's share of the 0–100 total, rounded to two places with halves away
                    // from zero. Example: grade 50, weight 1 and maxScore 297 give 16.84. The
                    // shares of all rows add up to the unfloored percentage, apart from rounding.
                    csvRowForBreakdown.Add(Math.Round(scoreEach * weight / maxScore * 100, 2, MidpointRounding.AwayFromZero).ToString()); // スコア*重み/計算可能な最大スコア
                    // Points this row lost against a perfect grade, zero or negative for a
                    // positive weight. Example: (50 − 99) × 1 / 297 × 100 = −16.50.
                    csvRowForBreakdown.Add(Math.Round((scoreEach * weight - (scoreGradeNum - 1) * weight) / maxScore * 100, 2, MidpointRounding.AwayFromZero).ToString()); // (スコア*重み - 最大段階*重み)/計算可能な最大スコア
                    // One output row is written per settings row, in file order, including rows
                    // that fell back to grade 2.
                    csvFileWriter.WriteRow(csvRowForBreakdown);
                }
            }
            // Returns the score from the first pass. The second pass only writes breakdown rows
            // and does not change it.
            return score;
        }

        /// <summary>
        /// スコア計算方式に従って、下限値、上限値、得点の段階数をもとに測定値から得点を計算します。
        /// </summary>
        /// <param name="lowerLimit">下限値</param>
        /// <param name="upperLimit">上限値</param>
        /// <param name="gradeNum">得点の段階数</param>
        /// <param name="value">測定値</param>
        /// <returns>得点</returns>
        private static int CalculateEvaluationMethodScore(double lowerLimit, double upperLimit, int gradeNum, double value) {
            // Grades linearly: the span from lowerLimit to upperLimit is cut into gradeNum equal
            // steps, the value's step index is the grade, and the result is clamped to
            // 0..gradeNum−1.
            int score;
            if(value < lowerLimit) {
                // Any value below the lower limit is grade 0, however far below it lies.
                score = 0;
            } else {
                // Example with limits 10 and 30 and 100 grades: each step is 0.2, so 15 gives 5 /
                // 0.2 = 25. The int cast truncates, so 15.1 gives 25.5 and becomes 25.
                score = (int)((value - lowerLimit) / ((upperLimit - lowerLimit) / gradeNum));
                // Values at or above upperLimit reach gradeNum or more and are clamped to the top
                // grade. Example: 35 gives 125, and exactly 30 gives 100; both become 99.
                if(gradeNum <= score) {
                    score = gradeNum - 1;
                }
            }
            return score;
        }

        /// <summary>
        /// scoreに対し0-(gradeNum-1)で負の相関のある値を求める。
        /// </summary>
        /// <param name="score">得点。</param>
        /// <param name="gradeNum">得点の段階数。</param>
        /// <returns>得点に対する負の相関値。</returns>
        private static int Invert(int score, int gradeNum) {
            // Mirrors the grade within 0..gradeNum−1. With 100 grades, 0 and 99 swap places and 25
            // becomes 74.
            return gradeNum - 1 - score;
        }

        /// <summary>
        /// 動作ごとに検知された代償動作の文字列を取得します。
        /// </summary>
        /// <param name="measureValueMap">評価項目名に紐づく測定値のマップ。</param>
        /// <param name="path_Setting_CalculateCompensatoryMovement">代償動作判定のための設定ファイルが格納されたパス。</param>
        /// <returns>動作名をキーにした代償動作の文字列のマップ。失敗した場合はnull。</returns>
        public static IDictionary<string, string> GetCompensatoryMovementTexts(IDictionary<string, IDictionary<string, double>> measureValueMap, string path_Setting_CalculateCompensatoryMovement) {
            // An exception while building any of the six entries discards all of them. It is
            // logged and null is returned.
            try {
                IDictionary<string, string> compensatoryMovement = new Dictionary<string, string>();
                // Each motion uses its own settings file. The keys match motion keys of
                // measureValueMap, but 立位前額面 has no compensatory entry.
                compensatoryMovement["片足立ち右"] = FormatCompensatoryMovement(GetCompensatoryMovementList(measureValueMap, Path.Combine(path_Setting_CalculateCompensatoryMovement, "Setting_CalculateCompensatoryMovement_片足立ち右.csv")));
                compensatoryMovement["片足立ち左"] = FormatCompensatoryMovement(GetCompensatoryMovementList(measureValueMap, Path.Combine(path_Setting_CalculateCompensatoryMovement, "Setting_CalculateCompensatoryMovement_片足立ち左.csv")));
                compensatoryMovement["しゃがみ"] = FormatCompensatoryMovement(GetCompensatoryMovementList(measureValueMap, Path.Combine(path_Setting_CalculateCompensatoryMovement, "Setting_CalculateCompensatoryMovement_しゃがみ.csv")));
                compensatoryMovement["側方挙上"] = FormatCompensatoryMovement(GetCompensatoryMovementList(measureValueMap, Path.Combine(path_Setting_CalculateCompensatoryMovement, "Setting_CalculateCompensatoryMovement_側方挙上.csv")));
                compensatoryMovement["ストライド右"] = FormatCompensatoryMovement(GetCompensatoryMovementList(measureValueMap, Path.Combine(path_Setting_CalculateCompensatoryMovement, "Setting_CalculateCompensatoryMovement_ストライド右.csv")));
                compensatoryMovement["ストライド左"] = FormatCompensatoryMovement(GetCompensatoryMovementList(measureValueMap, Path.Combine(path_Setting_CalculateCompensatoryMovement, "Setting_CalculateCompensatoryMovement_ストライド左.csv")));
                // A motion whose settings file is missing still gets an entry here, with the text
                // 検知外.
                return compensatoryMovement;
            } catch(Exception ex) {
                // The log line keeps the message and stack trace. Callers see only the null
                // result.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
                return null;
            }
        }

        /// <summary>
        /// Lists the body parts whose compensatory level is above 0 for one motion's settings file.
        /// Columns: 1 part name, 2 motion key, 3 measurement label, 4 absolute flag, 5 and 6 the
        /// 0–1 and 1–2 boundaries. Column 0 is not read.
        /// </summary>
        public static IList<CompensatoryDto> GetCompensatoryMovementList(IDictionary<string, IDictionary<string, double>> measureValueMap, string path) {
            // The list starts empty and stays empty when nothing is detected.
            IList<CompensatoryDto> compensatoryMovementList = new List<CompensatoryDto>();

            // A missing file gives an empty list, which FormatCompensatoryMovement shows as 検知外.
            if(!File.Exists(path)) {
                return compensatoryMovementList;
            }

            // Same strict UTF-8 decoding as the scoring methods, and no header row is skipped.
            using(CsvFileReader csvFileReader = new CsvFileReader(path, new System.Text.UTF8Encoding(false, true))) {
                CsvRow csvRow = new CsvRow();
                IDictionary<string, double> measureValues = new Dictionary<string, double>();
                while(csvFileReader.ReadRow(csvRow)) {
                    // The part name doubles as the key for merging rows, so two rows with the same
                    // text in column 1 report one part.
                    string part = csvRow[1];
                    // Rows with an empty part cell are skipped before any lookup, so they need no
                    // valid measurement columns.
                    if(!string.IsNullOrEmpty(part)) {
                        // 得点に必要な計測結果を取得する。
                        if(!measureValueMap.TryGetValue(csvRow[2], out measureValues)) {
                            // Unlike scoring, there is no fallback here. A missing motion or label
                            // throws, and GetCompensatoryMovementTexts then returns null for all
                            // motions.
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        double measureValue;
                        // Column 3 must match a label kept for the motion named in column 2.
                        if(!measureValues.TryGetValue(csvRow[3], out measureValue)) {
                            throw new Exception("スコアが取得できません。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        int byAbsoluteValueNum;
                        // The absolute flag accepts only 0 or 1, the same rule as in the scoring
                        // settings.
                        if(!int.TryParse(csvRow[4], out byAbsoluteValueNum) || (byAbsoluteValueNum != 0 && byAbsoluteValueNum != 1)) {
                            throw new Exception("絶対値で評価するかどうかが無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        double boundaryValue0;
                        // Column 5 is the boundary between levels 0 and 1.
                        if(!double.TryParse(csvRow[5], out boundaryValue0)) {
                            throw new Exception("0-1境界値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        double boundaryValue1;
                        // Column 6 is the boundary between levels 1 and 2. Which boundary is
                        // larger decides the direction in CalculateCompensatoryMovementLevel.
                        if(!double.TryParse(csvRow[6], out boundaryValue1)) {
                            throw new Exception("1-2境界値が無効です。path=" + path + ", row=[" + string.Join(", ", csvRow.ToArray()) + "]");
                        }

                        // The level depends only on the value and the two boundaries, and the
                        // absolute flag is passed as a bool.
                        int level = CalculateCompensatoryMovementLevel(measureValue, byAbsoluteValueNum == 1, boundaryValue0, boundaryValue1);
                        // Level 0 rows add nothing. Several rows may name the same part, and the
                        // part keeps the highest level seen. Example: rows for one part giving 1
                        // and then 2 leave level 2.
                        if(0 < level) {
                            CompensatoryDto compensatoryMovement = null;
                            // A linear search by part name keeps first-seen order in the list, and
                            // that order becomes the display order.
                            foreach(CompensatoryDto item in compensatoryMovementList) {
                                if(item.part == part) {
                                    compensatoryMovement = item;
                                    break;
                                }
                            }
                            // The first detection of a part appends it together with this row's
                            // level.
                            if(compensatoryMovement == null) {
                                compensatoryMovement = new CompensatoryDto();
                                compensatoryMovement.part = part;
                                compensatoryMovement.level = level;
                                compensatoryMovementList.Add(compensatoryMovement);
                            } else {
                                // Later detections only raise the level and never lower it, so row
                                // order does not affect the final level.
                                compensatoryMovement.level = Math.Max(compensatoryMovement.level, level);
                            }
                        }
                    }
                }
            }
            // Each part appears at most once, with level 1 or 2.
            return compensatoryMovementList;
        }

        /// <summary>
        /// 未熟レベルを計算する。
        /// </summary>
        /// <param name="rawValue">紐づけられた生値。</param>
        /// <param name="byAbsolute">生値が絶対値かどうか。</param>
        /// <param name="boundaryValue0">判定基準値0-1。</param>
        /// <param name="boundaryValue1">判定基準値1-2。</param>
        /// <returns>未熟レベル。0、1、または2。</returns>
        private static int CalculateCompensatoryMovementLevel(double rawValue, bool byAbsolute, double boundaryValue0, double boundaryValue1) {
            // The absolute flag is applied before any comparison, so −12 is tested as 12.
            if(byAbsolute) {
                rawValue = Math.Abs(rawValue);
            }

            // boundaryValue0がboundaryValue1より小さい場合は正の相関
            if(boundaryValue0 < boundaryValue1) {
                // Rising case, with boundaries 5 and 10: 3 gives 0, 7 gives 1, and 10 or above
                // gives 2. Each boundary value belongs to the higher level.
                if(rawValue < boundaryValue0) {
                    return 0;
                } else if(rawValue < boundaryValue1) {
                    return 1;
                } else {
                    return 2;
                }
            } else {
                // Falling case, with boundaries 10 and 5: below 5 gives 2, from 5 up to below 10
                // gives 1, and 10 or above gives 0. Equal boundaries also land here, so they can
                // only give levels 0 and 2.
                if(rawValue < boundaryValue1) {
                    return 2;
                } else if(rawValue < boundaryValue0) {
                    return 1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 代償動作のリストを表示用の文字列にフォーマットします。
        /// </summary>
        /// <param name="compensatoryMovementList">代償動作のリスト。</param>
        /// <returns>部位を改行区切りで並べた文字列。レベル1の部位は括弧で囲む。</returns>
        public static string FormatCompensatoryMovement(IList<CompensatoryDto> compensatoryMovementList) {
            // GetCompensatoryMovementList never returns null, so the empty string arises only when
            // null is passed in directly.
            if(compensatoryMovementList == null) {
                return "";
            } else if(compensatoryMovementList.Count <= 0) {
                // An empty list, meaning nothing was detected or the settings file was missing,
                // becomes 検知外.
                return "検知外";
            }

            // The parts are joined in list order, which is the order of first detection.
            StringBuilder stringBuilder = new StringBuilder();
            foreach(CompensatoryDto item in compensatoryMovementList) {
                // A newline goes only between entries, so the text has no trailing line break.
                // Example: part A at level 2 and part B at level 1 give A, a newline, then (B).
                if(0 < stringBuilder.Length) {
                    stringBuilder.Append(Environment.NewLine);
                }
                // Level 1 parts are bracketed and level 2 parts are shown plain. Level 0 never
                // reaches the list.
                if(item.level == 1) {
                    stringBuilder.Append("(").Append(item.part).Append(")");
                } else {
                    stringBuilder.Append(item.part);
                }
            }
            // The result holds one part per line, and a single detected part gives one line with
            // no newline.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Number of grades every scoring row uses. Grades run from 0 to 99, each row's best
        /// weighted grade is 99 × weight, and the fallback grade 2 is on this scale. The field is
        /// static and not readonly, and every scoring method reads it.
        /// </summary>
        private static int scoreGradeNum = 100;

        /// <summary>
        /// Holds a part name and its highest compensatory level, 1 or 2 as built by
        /// GetCompensatoryMovementList, and FormatCompensatoryMovement turns a list of these into
        /// text.
        /// </summary>
        public class CompensatoryDto {
            public string part;
            public int level;
        }
    }
}
