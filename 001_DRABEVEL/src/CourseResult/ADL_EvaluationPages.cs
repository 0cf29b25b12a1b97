using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// ADL運動機能計測の結果画面（全項目版・歩行のみ版）の評価ページ（患者情報・FIM・WHO-DAS）に、
    /// 評価入力ダイアログで保存したデータを書き込む。コントロールは画面の名前で探す。
    /// </summary>
    internal static class ADL_EvaluationPages
    {
        // 患者情報ダイアログのデータID と 結果画面のチェックボックス
        private static readonly string[,] InfoCheckBoxes =
        {
            { "基礎疾患_運動器疾患_1", "cbox_LocomotorDisorders_Spine" },
            { "基礎疾患_運動器疾患_2", "cbox_LocomotorDisorders_Hipe_L" },
            { "基礎疾患_運動器疾患_3", "cbox_LocomotorDisorders_Hipe_R" },
            { "基礎疾患_運動器疾患_4", "cbox_LocomotorDisorders_Knee_L" },
            { "基礎疾患_運動器疾患_5", "cbox_LocomotorDisorders_Knee_R" },
            { "基礎疾患_運動器疾患_6", "cbox_LocomotorDisorders_Shoulder_L" },
            { "基礎疾患_運動器疾患_7", "cbox_LocomotorDisorders_Shoulder_R" },
            { "基礎疾患_脳神経疾患_1", "cbox_Disease_Cerebrovascular_L" },
            { "基礎疾患_脳神経疾患_2", "cbox_Disease_Cerebrovascular_R" },
            { "基礎疾患_脳神経疾患_3", "cbox_Disease_Neuromuscular_L" },
            { "基礎疾患_脳神経疾患_4", "cbox_Disease_Neuromuscular_R" },
            { "基礎疾患_その他疾患_1", "cbox_OtherDisease_Heart" },
            { "基礎疾患_その他疾患_2", "cbox_OtherDisease_Respiratory" },
            { "基礎疾患_その他疾患_3", "cbox_OtherDisease_Dementia" },
            { "基礎疾患_その他疾患_4", "cbox_OtherDisease_CaneUse" },
            { "基礎疾患_その他疾患_5", "cbox_OtherDisease_WalkerUse" },
            { "基礎疾患_その他疾患_6", "cbox_OtherDisease_WheelchairUse" },
        };

        /// <summary>患者情報：性別・年齢・コメントと基礎疾患のチェック。</summary>
        public static void WriteINFO(FrameworkElement page, Hashtable data)
        {
            // A missing key gives "", because Convert.ToString(null) returns an empty string.
            SetText(page, "txt_Patient_Gender", Convert.ToString(data["被験者情報_1"]));
            SetText(page, "txt_Patient_Years", Convert.ToString(data["被験者情報_2"]));
            SetText(page, "txt_Patient_Commnet", Convert.ToString(data["被験者情報_3"]));
            for (int i = 0; i < InfoCheckBoxes.GetLength(0); i++)
            {
                // Boxes not found on the page are skipped. A box is ticked only when its value
                // parses as the boolean true, so missing or odd values untick it.
                var box = page.FindName(InfoCheckBoxes[i, 1]) as CheckBox;
                bool isChecked;
                if (box != null) box.IsChecked = bool.TryParse(Convert.ToString(data[InfoCheckBoxes[i, 0]]), out isChecked) && isChecked;
            }
        }

        /// <summary>FIM：項目 A～M の点数（1～7）の欄に印を付け、合計を書く。</summary>
        public static void WriteFIM(FrameworkElement page, Hashtable data)
        {
            int total = 0;
            bool valid = true;
            foreach (DictionaryEntry entry in data)
            {
                // One entry per item: the key's last segment is a letter A to M.
                Match m = Regex.Match(Convert.ToString(entry.Key), @"^FIM_.+_([A-M])$");
                if (!m.Success) continue;
                string value = Convert.ToString(entry.Value);
                // Marks are written before the value is checked. A blank or non-numeric value
                // therefore clears all seven cells.
                MarkLevel(page, "txt_FIM_" + m.Groups[1].Value + "_", 7, value);
                decimal score;
                // Blank items add nothing and still leave the total valid. Any non-numeric value
                // turns the total into "ー". Decimals are truncated: A=7, B=5.5, C blank gives 12.
                if (value == "") continue;
                if (decimal.TryParse(value, out score)) total += (int)score; else valid = false;
            }
            SetText(page, "txt_Score_Fim_Total", valid ? total.ToString("N0") : "ー");
        }

        /// <summary>WHO-DAS：質問 Dd.q の回答（1～5）の欄に印を付ける。</summary>
        public static void WriteWHODAS(FrameworkElement page, Hashtable data)
        {
            foreach (DictionaryEntry entry in data)
            {
                // A key ending in "_D2.3" fills the cells "txt_WhoDas_D2_3_1" to "_5".
                Match m = Regex.Match(Convert.ToString(entry.Key), @"^WHO-DAS_.+_D(\d+)\.(\d+)$");
                if (!m.Success) continue;
                MarkLevel(page, "txt_WhoDas_D" + m.Groups[1].Value + "_" + m.Groups[2].Value + "_", 5, Convert.ToString(entry.Value));
            }
        }

        private static void MarkLevel(FrameworkElement page, string namePrefix, int levels, string value)
        {
            for (int level = 1; level <= levels; level++)
                SetText(page, namePrefix + level, value == level.ToString() ? "✔" : "");
        }

        private static void SetText(FrameworkElement page, string name, string text)
        {
            // Names that are absent, or belong to another control type, are silently ignored.
            object element = page.FindName(name);
            if (element is TextBlock) ((TextBlock)element).Text = text;
            else if (element is TextBox) ((TextBox)element).Text = text;
        }
    }
}
