/*
 * Scores one measurement session for the 所作美ROM result window and shows the results.
 * CalculateScore resets scoreMap, has the helper fill it from the measured values and a settings
 * folder, and shows the fifteen item scores. From those scores it derives an overall rate and ten
 * SC programme rates, then sorts the programmes. The first three sorted programmes choose the
 * recommended exercises, the exercise comment and the muscle codes; the lowest single item chooses
 * the evaluation comment. CalculateCompensatoryMovement is a separate path that fills the
 * compensatory-movement boxes from its own helper, and every UI write goes through
 * Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_所作美ROM : Window
    {
        /// <summary>
        /// Runs the whole scoring pass in a fixed order: build scoreMap, show the item scores,
        /// compute the rates, sort list_SC, and only then read list_SC for exercises, comments and
        /// muscle codes, since those readers rely on the sorted order.
        /// </summary>
        public void CalculateScore(IDictionary<string, IDictionary<string, double>> measureValueMap)
        {
            // Starts each run from a fresh default map, so a failure in the helper call below
            // leaves this run working from these defaults rather than from an earlier run's
            // values.
            scoreMap = CourseResult_所作美ROM_Helper.GetDefaultScoreMap();
            try
            {
                // scoreMap is passed in and any return value is ignored, so scoring results reach
                // the rest of this method only through changes the helper makes to that map.
                CourseResult_所作美ROM_Helper.CalculateScore(scoreMap, measureValueMap, Path.Combine(HpgSettings.HpgExecuteFolder, "Setting_CalculateScore"), false);
            }
            catch (Exception e)
            {
                // The full exception text is logged at Normal level and not rethrown, so the
                // display below still runs with whatever scoreMap holds.
                LogOut.WriteLine(e.ToString(), LogOut.LogLevel.Normal);
            }

            {
                // These reads sit outside the try, so a key missing from scoreMap throws
                // KeyNotFoundException out of CalculateScore and nothing below runs.
                int dynamicoBalance = scoreMap["動作時のバランス"];
                int leftRightBalance = scoreMap["左右のバランス"];
                int torsion = scoreMap["ねじれ_回旋"];
                int cervicalAnteversion = scoreMap["頸部前傾"];
                int shoulderInternalRotation = scoreMap["肩内旋"];
                var shoulderFlexibility_old = scoreMap["肩関節柔軟性_old"];
                // Items measured per side have _右 and _左 entries that are shown on screen, while
                // the combined entry without a suffix is the one used in every sum below.
                var shoulderFlexibility_right = scoreMap["肩関節柔軟性_右"];
                var shoulderFlexibility_left = scoreMap["肩関節柔軟性_左"];
                var shoulderFlexibility = scoreMap["肩関節柔軟性"];
                int lowerAbdominalPressure = scoreMap["腹圧ヌケ傾向"];
                int pelvisAnteriorTilt = scoreMap["骨盤前傾傾向"];
                int pelvisPosteriorPull = scoreMap["骨盤後傾傾向"];
                int sideFlexibility = scoreMap["体側の柔軟性"];
                var hipFlexion_old = scoreMap["股関節屈曲_old"];
                var hipFlexion_right = scoreMap["股関節屈曲_右"];
                var hipFlexion_left = scoreMap["股関節屈曲_左"];
                var hipFlexion = scoreMap["股関節屈曲"];
                var hipExtension_old = scoreMap["股関節伸展_old"];
                var hipExtension_right = scoreMap["股関節伸展_右"];
                var hipExtension_left = scoreMap["股関節伸展_左"];
                var hipExtension = scoreMap["股関節伸展"];
                var pivotFootStability_old = scoreMap["軸足安定性_old"];
                var pivotFootStability_right = scoreMap["軸足安定性_右"];
                var pivotFootStability_left = scoreMap["軸足安定性_左"];
                var pivotFootStability = scoreMap["軸足安定性"];
                int kneeJoinRisk = scoreMap["膝関節リスク"];
                int ankleFlexibility = scoreMap["足関節柔軟性"];


                try
                {
                    // Dispatcher.Invoke runs the block on the window's UI thread and waits for it.
                    // The empty catch means a failure here can leave some boxes unset while
                    // scoring carries on.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        this.txt_score1.Text = dynamicoBalance.ToString();
                        this.txt_score2.Text = leftRightBalance.ToString();
                        this.txt_score3.Text = torsion.ToString();
                        this.txt_score4.Text = cervicalAnteversion.ToString();
                        this.txt_score5.Text = shoulderInternalRotation.ToString();
                        // Per-side items are shown as "left / right", for example 70 and 85 give
                        // "70 / 85".
                        this.txt_score6.Text = shoulderFlexibility_left.ToString() + " / " + shoulderFlexibility_right.ToString();
                        this.txt_score7.Text = lowerAbdominalPressure.ToString();
                        this.txt_score8.Text = pelvisAnteriorTilt.ToString();
                        this.txt_score9.Text = pelvisPosteriorPull.ToString();
                        this.txt_score10.Text = sideFlexibility.ToString();
                        this.txt_score11.Text = hipFlexion_left.ToString() + " / " + hipFlexion_right.ToString();
                        this.txt_score12.Text = hipExtension_left.ToString() + " / " + hipExtension_right.ToString();
                        this.txt_score13.Text = pivotFootStability_left.ToString() + " / " + pivotFootStability_right.ToString();
                        this.txt_score14.Text = kneeJoinRisk.ToString();
                        this.txt_score15.Text = ankleFlexibility.ToString();
                    }));
                }
                catch { }

                // Sums the fifteen combined item scores and divides by 1500, i.e. fifteen items of
                // up to 100 each. It rounds to three decimals and scales to a percentage: a sum of
                // 1125 gives 0.75, so 75. This rate picks the exercise set in
                // WriteRecomendedExercise and GetExerciseComment.
                double general_rate = Math.Round((dynamicoBalance + leftRightBalance + torsion + cervicalAnteversion + shoulderInternalRotation + shoulderFlexibility + lowerAbdominalPressure + pelvisAnteriorTilt + pelvisPosteriorPull + sideFlexibility + hipFlexion + hipExtension + pivotFootStability + kneeJoinRisk + ankleFlexibility) / 1500d, 3) * 100;

                list_SC.Clear();
                // Each SC rate averages its own subset of items the same way, with the divisor
                // equal to 100 times the number of items. SC1 with neck 60, shoulder rotation 80
                // and shoulder flexibility 70 gives 210/300 = 0.7, so 70.
                list_SC.Add(new SC_Item(Math.Round((cervicalAnteversion + shoulderInternalRotation + shoulderFlexibility) / 300d, 3) * 100, "SC1"));      // 所作美1
                list_SC.Add(new SC_Item(Math.Round((leftRightBalance + torsion + shoulderInternalRotation + shoulderFlexibility + sideFlexibility) / 500d, 3) * 100, "SC2"));       // 所作美2
                list_SC.Add(new SC_Item(Math.Round((cervicalAnteversion + shoulderInternalRotation) / 200d, 3) * 100, "SC3"));       // 所作美3
                list_SC.Add(new SC_Item(Math.Round((lowerAbdominalPressure + pelvisAnteriorTilt + pelvisPosteriorPull) / 300d, 3) * 100, "SC4"));        // 所作美4
                list_SC.Add(new SC_Item(Math.Round((dynamicoBalance + leftRightBalance + torsion + sideFlexibility) / 400d, 3) * 100, "SC5"));      // 所作美5
                list_SC.Add(new SC_Item(Math.Round((leftRightBalance + torsion + pelvisAnteriorTilt + pelvisPosteriorPull + hipFlexion + hipExtension) / 600d, 3) * 100, "SC6"));      // 所作美6
                list_SC.Add(new SC_Item(Math.Round((dynamicoBalance + leftRightBalance + pelvisAnteriorTilt + pelvisPosteriorPull + hipFlexion + hipExtension + pivotFootStability + kneeJoinRisk) / 800d, 3) * 100, "SC7"));      // 所作美7
                list_SC.Add(new SC_Item(Math.Round((lowerAbdominalPressure + pelvisAnteriorTilt + pelvisPosteriorPull + hipFlexion + hipExtension + kneeJoinRisk) / 600d, 3) * 100, "SC8"));      // 所作美8
                list_SC.Add(new SC_Item(Math.Round((lowerAbdominalPressure + pelvisAnteriorTilt + pelvisPosteriorPull + hipExtension + pivotFootStability + kneeJoinRisk) / 600d, 3) * 100, "SC9"));      // 所作美9
                list_SC.Add(new SC_Item(Math.Round((dynamicoBalance + hipFlexion + hipExtension + kneeJoinRisk + ankleFlexibility) / 500d, 3) * 100, "SC10"));       // 所作美10
                // Sort relies on SC_Item's ordering, and the code below reads the first three
                // entries as the most needed programmes. list_SC is cleared before the Adds, so
                // it holds only this run's ten items.
                list_SC.Sort();

                // The switch only routes each of the first three sorted programmes to its own text
                // block. list_SC always has ten items at this point, so indexes 0 to 2 exist.
                for (int score_number = 0; score_number < 3; score_number++)
                {
                    switch (score_number)
                    {
                        case 0:
                            // Slot 1 gets the programme that sorts first, which is also the one
                            // GetExerciseComment uses below.
                            WriteRecomendedExercise(general_rate, this.list_SC[score_number].sc_number, this.txt_recomendedExercise_1);
                            break;
                        case 1:
                            WriteRecomendedExercise(general_rate, this.list_SC[score_number].sc_number, this.txt_recomendedExercise_2);
                            break;
                        case 2:
                            WriteRecomendedExercise(general_rate, this.list_SC[score_number].sc_number, this.txt_recomendedExercise_3);
                            break;
                    }
                }

                // --- 評価結果コメント ---
                list_resultComments.Clear();
                // The evaluation comment comes from the single lowest item score, which is
                // independent of the SC sort, and is added first so it appears above the exercise
                // comment.
                string evaluationComment = this.GetEvaluationComment();
                if (evaluationComment != null)
                {
                    list_resultComments.Add(evaluationComment);
                }
                // Uses only list_SC[0], so the exercise comment always matches the exercise shown
                // in slot 1.
                string exerciseComment = this.GetExerciseComment(general_rate, this.list_SC[0].sc_number);
                if (exerciseComment != null)
                {
                    list_resultComments.Add(exerciseComment);
                }
                // Builds the comment text on the UI thread. Each comment is prefixed with "■ ",
                // and comments are separated by newlines, so two comments give two lines.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    var stringBuilder = new StringBuilder();
                    foreach (string comment in list_resultComments)
                    {
                        // The separator is added only before the second and later comments, so
                        // there is no leading or trailing newline, and the text is empty when both
                        // comments were null.
                        if (0 < stringBuilder.Length)
                        {
                            stringBuilder.Append(Environment.NewLine);
                        }
                        stringBuilder.Append("■ ");
                        stringBuilder.Append(comment);
                    }
                    this.txt_comment.Text = stringBuilder.ToString();
                }));

                // 筋肉リストの生成
                try
                {
                    // Reads the sorted list_SC, so it must run after the Sort. Any exception is
                    // swallowed, so a failure here leaves the screen text already written in
                    // place.
                    GenerateMuscleCodeList();
                }
                catch { }
            }
        }

        /// <summary>
        /// Writes one exercise label into the given text block on the UI thread. The set is picked
        /// by general_rate and the entry within it by sc_name.
        /// </summary>
        private void WriteRecomendedExercise(double general_rate, String sc_name, TextBlock text)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                // Below 50 percent the R-01 to R-10 set is used; 50 or above uses R-11 to R-20.
                // The same split is used in GetExerciseComment, so label and comment stay in the
                // same set.
                if (general_rate < 50d)
                {
                    // An sc_name outside SC1 to SC10 matches no case and leaves the text block's
                    // current text unchanged.
                    switch (sc_name)
                    {
                        case "SC1":
                            text.Text = "・R-01 バックアーチ";
                            break;
                        case "SC2":
                            text.Text = "・R-02 脇キュッキュ";
                            break;
                        case "SC3":
                            text.Text = "・R-03 ローイング";
                            break;
                        case "SC4":
                            text.Text = "・R-04 お腹呼吸";
                            break;
                        case "SC5":
                            text.Text = "・R-05 チェアツイスト";
                            break;
                        case "SC6":
                            text.Text = "・R-06 デスクキックバック";
                            break;
                        case "SC7":
                            text.Text = "・R-07 ヒップストレッチオンチェア";
                            break;
                        case "SC8":
                            text.Text = "・R-08 スタンディングクワド";
                            break;
                        case "SC9":
                            text.Text = "・R-09 ベントオーバーハムスト";
                            break;
                        case "SC10":
                            text.Text = "・R-10 スタンディングカーフ";
                            break;
                    }
                }
                else
                {
                    // Same SC-to-exercise pairing as above, offset by ten: SC1 maps to R-11 here
                    // instead of R-01.
                    switch (sc_name)
                    {
                        case "SC1":
                            text.Text = "・R-11 チェストオープン";
                            break;
                        case "SC2":
                            text.Text = "・R-12 タオルプルダウン";
                            break;
                        case "SC3":
                            text.Text = "・R-13 バンザイビハインドウォール";
                            break;
                        case "SC4":
                            text.Text = "・R-14 ストマックイン";
                            break;
                        case "SC5":
                            text.Text = "・R-15 ペルビックローテーション";
                            break;
                        case "SC6":
                            text.Text = "・R-16 ニーリングイリオソアス";
                            break;
                        case "SC7":
                            text.Text = "・R-17 ヒップリフト";
                            break;
                        case "SC8":
                            text.Text = "・R-18 ライイングクワド";
                            break;
                        case "SC9":
                            text.Text = "・R-19 シッティングハムスト";
                            break;
                        case "SC10":
                            text.Text = "・R-20 ウォールカーフストレッチ";
                            break;
                    }
                }
            }));
        }

        // 最もスコアの低い評価項目のコメントを取得（同点の場合は先の項目）
        private string GetEvaluationComment()
        {
            // The array order fixes the case numbers in the switch below: the item at index i maps
            // to case i+1. Reordering or inserting names here shifts which text is returned. These
            // are the combined keys, not the per-side ones.
            string[] itemNames =
            {
                "動作時のバランス",
                "左右のバランス",
                "ねじれ_回旋",
                "頸部前傾",
                "肩内旋",
                "肩関節柔軟性",
                "腹圧ヌケ傾向",
                "骨盤前傾傾向",
                "骨盤後傾傾向",
                "体側の柔軟性",
                "股関節屈曲",
                "股関節伸展",
                "軸足安定性",
                "膝関節リスク",
                "足関節柔軟性",
            };

            // Zero is the "nothing found" value; it falls through to the default case and yields
            // null.
            int lowestItemNumber = 0;
            // Starts above 100 so that any item scoring 100 or less replaces it on the first pass.
            // If every item scored 101 or more, none would, and the method would return null.
            int lowestScore = 101;
            for (int itemIndex = 0; itemIndex < itemNames.Length; itemIndex++)
            {
                int score = scoreMap[itemNames[itemIndex]];
                // Strict less-than keeps the earlier item on ties: with scores 80, 70, 70, … the
                // second item wins, not the third.
                if (score < lowestScore)
                {
                    lowestScore = score;
                    lowestItemNumber = itemIndex + 1;
                }
            }

            // Case numbers are 1-based positions in itemNames, so case 4 is the fourth name in the
            // array.
            switch (lowestItemNumber)
            {
                case 1:
                    return "あなたの主要な課題のひとつは、「動作時のバランス」です。「動作時のバランス」では動作中に起こる身体のブレを測定しています。これを改善すると転倒のリスクが軽減し、所作が美しく見えます。";
                case 2:
                    return "あなたの主要な課題のひとつは、「左右のバランス」です。「左右のバランス」では動作中に身体の中心が左右にずれがないかを測定しています。これを改善すると、身体の一部に局所的にかかっていた負担を分散できます。";
                case 3:
                    return "あなたの主要な課題のひとつは、「体のねじれのなさ」です。「体のねじれのなさ」では動作時や静止時に水平方向のねじれを計測しています。これを改善するとスポーツパフォーマンスが向上します。からだがよく回ると首の負担も軽減されます。";
                case 4:
                    return "あなたの主要な課題のひとつは、「首の位置」です。「首の位置」のスコアが低いと、顎が上がって見えることが多いです。これを改善するとストレートネックの改善や、首や肩への負担が軽減されます。";
                case 5:
                    return "あなたの主要な課題のひとつは、「肩の内旋の少なさ」です。「肩の内旋の少なさ」のスコアが低いと、肩の先が身体の中心軸より前方に出て、猫背になりやすくなります。これを改善すると、姿勢がよくなり肩関節の可動域が改善されます。";
                case 6:
                    return "あなたの主要な課題のひとつは、「肩の可動域」です。「肩の可動域」のスコアが低いと、手を挙げた際、肩がすくんだり、肘が曲がったりします。これを改善すると四十肩・五十肩のリスクが軽減され、肩が動かしやすくなります。";
                case 7:
                    return "あなたの主要な課題のひとつは、「スタビリティ」です。「スタビリティ」のスコアが低いと、動作中に骨盤の正しい位置を維持できません。これを改善すると、姿勢が良くなり、あらゆる動作の可動性と安定性が改善されます。";
                case 8:
                    return "あなたの主要な課題のひとつは、「腸腰筋の柔軟性」です。「腸腰筋の柔軟性」のスコアが低いと、反り腰になりがちです。これを改善すると、腰痛の予防になり姿勢が良くなります。";
                case 9:
                    return "あなたの主要な課題のひとつは、「臀筋の柔軟性」です。「臀筋の柔軟性」のスコアが低いと、円背になりがちです。これを改善すると、背中の緊張が緩和され、頸部前傾も改善しやすくなります。";
                case 10:
                    return "あなたの主要な課題のひとつは、「体側の柔軟性」です。「体側の柔軟性」は手を挙げたときの肘の動作などで測定します。これを改善すると四十肩・五十肩のリスクが軽減され、運動時の怪我予防にもなります。";
                case 11:
                    return "あなたの主要な課題のひとつは、「股関節の屈曲」です。「股関節の屈曲」は足を挙げる動作に関係します。これを改善すると転倒リスクが軽減され、腰痛のリスクも軽減されます。";
                case 12:
                    return "あなたの主要な課題のひとつは、「股関節の伸展」です。「股関節の伸展」は歩行時の後ろに蹴る動作に関係します。これを改善すると階段を下りる動作の安定性が良くなり、腰痛のリスクも軽減されます。";
                case 13:
                    return "あなたの主要な課題のひとつは、「軸足の安定」です。「軸足の安定」では片足立ちやストライドの際の支えている側の足を計測しています。これを改善すると転倒のリスクが軽減されます。";
                case 14:
                    return "あなたの主要な課題のひとつは、「膝への負担の少なさ」です。「膝への負担の少なさ」では静止立位時のO脚などを測定しています。これを改善すると座った状態から立ち上がる動作などの可動性と安定性が増します。";
                case 15:
                    return "あなたの主要な課題のひとつは、「足首の柔らかさ」です。「足首の柔らかさ」はしゃがむ動作などに影響があります。これを改善すると下肢の動作における可動性と安定性が増します。";
                // Reached only when no score was below 101, leaving lowestItemNumber at 0. The
                // caller then adds no evaluation comment.
                default:
                    return null;
            }
        }


        // 総合スコアが半分未満なら重症度、それ以上なら改善度
        private string GetExerciseComment(double general_rate, String sc_name)
        {
            // Uses the same 50 percent threshold as WriteRecomendedExercise, and the caller passes
            // it the top sorted programme.
            if (general_rate < 50d)
            {
                // Each case returns straight away, so a matched sc_name never reaches the null at
                // the end.
                switch (sc_name)
                {
                    case "SC1":
                        return "まず取り組んでいただきたいのは、「バックアーチ」です。「バックアーチ」はしなやかな上半身をつくることで首や肩の負担を軽減するエクササイズです。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC2":
                        return "まず取り組んでいただきたいのは、「脇キュッキュ」です。「脇キュッキュ」は上半身の安定化とシェイプのためのエクササイズです。脇を締めて背中を意識してください。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC3":
                        return "まず取り組んでいただきたいのは、「ローイング」です。「ローイング」は背筋を後ろ方向に寄せて姿勢改善するエクササイズです。胸を張って姿勢もきれいに！毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC4":
                        return "まず取り組んでいただきたいのは、「お腹呼吸」です。「お腹呼吸」は腹式呼吸でお腹の圧力を向上させます。内臓の位置を整えたり、リラックス効果もあります。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC5":
                        return "まず取り組んでいただきたいのは、「チェアツイスト」です。「チェアツイスト」でお腹の横や背中をねじり上半身のしなやかさを向上させましょう。中心軸を意識して姿勢をきれいに！毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC6":
                        return "まず取り組んでいただきたいのは、「デスクキックバック」です。「デスクキックバック」はお尻の筋肉をしっかり引き締めて腰にかかる負担を軽減します。お尻のシェイプにもよいです。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC7":
                        return "まず取り組んでいただきたいのは、「ヒップストレッチオンチェア」です。「ヒップストレッチオンチェア」はお尻の深層筋を伸ばして骨盤のねじれ改善します。バランス力の向上効果もあります。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC8":
                        return "まず取り組んでいただきたいのは、「スタンディングクワド」です。腿前の筋肉が固いと腰に大きな負担になります。「スタンディングクワド」でしっかり伸ばして腰の負担を軽減しましょう。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC9":
                        return "まず取り組んでいただきたいのは、「ベントオーバーハムスト」です。「ベントオーバーハムスト」はお尻と腿裏のばして猫背を改善します。背中を伸ばす感覚を大事にしましょう。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC10":
                        return "まず取り組んでいただきたいのは、「スタンディングカーフ」です。ふくらはぎは疲れや疲労がたまりやすい場所です。「スタンディングカーフ」で伸ばしましょう。むくみ改善やリラックス効果があります。毎日続けることによって、あなたの身体は必ず変化します！";
                }
            }
            else
            {
                switch (sc_name)
                {
                    case "SC1":
                        return "まず取り組んでいただきたいのは、「チェストオープン」です。「チェストオープン」は胸を開いて姿勢改善、呼吸をより深くします。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC2":
                        return "まず取り組んでいただきたいのは、「タオルプルダウン」です。「タオルプルダウン」で腕の上げ下げで肩甲骨をたくさん動かしましょう。肩の柔軟性が向上します。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC3":
                        return "まず取り組んでいただきたいのは、「バンザイビハインドウォール」です。「バンザイビハインドウォール」は肩甲骨を正しく大きく使う練習です。お腹や背中をかなり意識できます。体側の柔軟性も向上します。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC4":
                        return "まず取り組んでいただきたいのは、「ストマックイン」です。「ストマックイン」は腹式呼吸でお腹を締め、姿勢維持力の向上に役立ちます。腰痛予防効果もあります。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC5":
                        return "まず取り組んでいただきたいのは、「ペルビックローテーション」です。「ペルビックローテーション」は腰周辺の筋肉を左右に大きく動かして骨盤チューニングするエクササイズです。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC6":
                        return "まず取り組んでいただきたいのは、「ニーリングイリオソアス」です。「ニーリングイリオソアス」は腰痛に大きく関わる腸腰筋を左右ゆっくり伸ばして骨盤の位置を正しくキープするエクササイズです。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC7":
                        return "まず取り組んでいただきたいのは、「ヒップリフト」です。「ヒップリフト」で骨盤を正しい位置に保持するためお尻の筋力を向上しましょう。シェイプ効果あり！毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC8":
                        return "まず取り組んでいただきたいのは、「ライイングクワド」です。腿前の筋肉が固いと腰に大きな負担なります。「ライイングクワド」でしっかり伸ばして腰の負担を軽減しましょう。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC9":
                        return "まず取り組んでいただきたいのは、「シッティングハムスト」です。「シッティングハムスト」でじっくり腿裏とふくらはぎを伸ばしてカラダの背面をスッキリさせましょう。腰痛の方は必須です。毎日続けることによって、あなたの身体は必ず変化します！";
                    case "SC10":
                        return "まず取り組んでいただきたいのは、「ウォールカーフストレッチ」です。ふくらはぎは疲れや疲労がたまりやすい場所です。「ウォールカーフストレッチ」で伸ばしましょう。むくみ改善やリラックス効果ありあります。毎日続けることによって、あなたの身体は必ず変化します！";
                }
            }
            // Reached for any sc_name outside SC1 to SC10 in either branch. CalculateScore then
            // skips the exercise comment.
            return null;
        }

        // 先頭3種類の Exercise の筋肉コードを list_muscleCode に入れる
        private void GenerateMuscleCodeList()
        {
            // Walks the first three sorted programmes in order and appends their codes to
            // list_muscleCode. It only appends; it does not clear the list.
            for (int score_number = 0; score_number < 3; score_number++)
            {
                switch (this.list_SC[score_number].sc_number)
                {
                    case "SC1":
                        list_muscleCode.Add("m1");
                        break;
                    case "SC2":
                        list_muscleCode.Add("m2");
                        break;
                    // SC3 is the only programme that adds more than one code, so the list grows by
                    // three to five entries per call depending on which programmes sort first.
                    case "SC3":
                        list_muscleCode.Add("m3");
                        list_muscleCode.Add("m4");
                        list_muscleCode.Add("m5");
                        break;
                    case "SC4":
                        list_muscleCode.Add("m8");
                        break;
                    case "SC5":
                        list_muscleCode.Add("m9");
                        break;
                    case "SC6":
                        list_muscleCode.Add("m10");
                        break;
                    case "SC7":
                        list_muscleCode.Add("m11");
                        break;
                    case "SC8":
                        list_muscleCode.Add("m12");
                        break;
                    case "SC9":
                        list_muscleCode.Add("m14");
                        break;
                    case "SC10":
                        list_muscleCode.Add("m15");
                        break;
                }
            }
        }

        /// <summary>
        /// Re-runs the result screen and scoring through CourseResultHelper when the refresh button
        /// is clicked.
        /// </summary>
        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CourseResultHelper.Refresh_ResultScreenAndScore();
            }
            catch (Exception evt)
            {
                // Logs the message and stack trace at Debug level and swallows the exception, so a
                // failed refresh leaves the current screen as it is.
                LogOut.WriteLine(evt.Message + Environment.NewLine + evt.StackTrace, LogOut.LogLevel.Debug);
            }
        }


        // 代償動作計測のメソッド
        public void CalculateCompensatoryMovement(IDictionary<string, IDictionary<string, double>> measureValueMap)
        {
            // Builds a map from movement name to compensatory-movement text out of the measured
            // values and the Setting_CalculateCompensatoryMovement folder under the execute
            // folder.
            IDictionary<string, string> compensatoryMovementMap = CourseResult_所作美ROM_Helper.GetCompensatoryMovementTexts(measureValueMap, Path.Combine(HpgSettings.HpgExecuteFolder, "Setting_CalculateCompensatoryMovement"));

            // A null map means nothing is written, so the labels and boxes keep whatever they
            // showed before.
            if (compensatoryMovementMap != null)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // The four labels get the same fixed heading each time a map is returned.
                    txt_CompensatoryMovementLabel1.Text = "【代償動作】";
                    txt_CompensatoryMovementLabel2.Text = "【代償動作】";
                    txt_CompensatoryMovementLabel3.Text = "【代償動作】";
                    txt_CompensatoryMovementLabel4.Text = "【代償動作】";

                    // Each of the six boxes takes the text for its movement key. A missing key
                    // gives an empty string, which clears any earlier text instead of leaving it
                    // in place.
                    txt_CompensatoryMovement1.Text = compensatoryMovementMap.ContainsKey("しゃがみ") ? compensatoryMovementMap["しゃがみ"] : "";
                    txt_CompensatoryMovement2.Text = compensatoryMovementMap.ContainsKey("片足立ち右") ? compensatoryMovementMap["片足立ち右"] : "";
                    txt_CompensatoryMovement3.Text = compensatoryMovementMap.ContainsKey("片足立ち左") ? compensatoryMovementMap["片足立ち左"] : "";
                    txt_CompensatoryMovement4.Text = compensatoryMovementMap.ContainsKey("ストライド右") ? compensatoryMovementMap["ストライド右"] : "";
                    txt_CompensatoryMovement5.Text = compensatoryMovementMap.ContainsKey("ストライド左") ? compensatoryMovementMap["ストライド左"] : "";
                    txt_CompensatoryMovement6.Text = compensatoryMovementMap.ContainsKey("側方挙上") ? compensatoryMovementMap["側方挙上"] : "";
                }));
            }
        }
    }
}
