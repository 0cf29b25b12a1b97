/*
 * Validates a recorded training session by replaying the Kinect body file kept in the session
 * folder and then checking the score CSV beside it. Check dispatches on the exercise number to one
 * private routine and logs the folder and number when that routine fails. Each working routine
 * reads the frame range from FileState.info and replays each frame in it against a posture rule
 * for that exercise. It then requires the expected CSV row titles in a fixed order, each with a
 * numeric value. The static StandUp_SpineBase_Y is written by exercise 2 and read by exercise 5,
 * so exercise 2 must be checked first.
 */
using DRABEVEL.Measure;
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DRABEVEL.CourseResult.CheckRecordedTraining
{
    /// <summary>
    /// All members are static, so the standing hip height stored below survives from one Check call
    /// to the next for the life of the process.
    /// </summary>
    internal static class ShosabiCheckResult
    {
        /// <summary>
        /// SpineBase height taken from the last frame that passed the exercise 2 check. Exercise 5
        /// requires its first frame's SpineBase height to lie within 1.0 of this value. Until
        /// exercise 2 has read a frame it keeps the float default 0. A failed exercise 2 run still
        /// leaves whatever its last passing frame wrote.
        /// </summary>
        private static float StandUp_SpineBase_Y;

        /// <summary>
        /// Returns true when the recording in path passes the check for numExercise. Numbers 1, 9
        /// and 10 map to routines that always pass. Any number outside 1 to 10 matches no case,
        /// leaves ret at its initial true and passes as well. Example: numExercise 11 returns true
        /// without opening any file.
        /// </summary>
        public static bool Check(string path, int numExercise)
        {
            bool ret = true;
            switch (numExercise)
            {
                case 1: ret = CheckRecordedTraing_01(path); break;
                case 2: ret = CheckRecordedTraing_02(path); break;
                case 3: ret = CheckRecordedTraing_03(path); break;
                case 4: ret = CheckRecordedTraing_04(path); break;
                case 5: ret = CheckRecordedTraing_05(path); break;
                case 6: ret = CheckRecordedTraing_06(path); break;
                case 7: ret = CheckRecordedTraing_07(path); break;
                case 8: ret = CheckRecordedTraing_08(path); break;
                case 9: ret = CheckRecordedTraing_09(path); break;
                case 10: ret = CheckRecordedTraing_10(path); break;
            }

            // Only failures are logged, with the folder and exercise number. When a CSV row is
            // wrong, the routine itself has already logged the title or value that failed.
            if (ret == false)
            {
                LogOut.WriteLine("path=" + path + ", numExercise=" + numExercise.ToString(), LogOut.LogLevel.Normal);
            }

            return ret;
        }

        /// <summary>
        /// Exercise 1 has no recording check: it passes without reading the folder.
        /// </summary>
        private static bool CheckRecordedTraing_01(string folder_path)
        {
            return true;
        }

        /// <summary>
        /// Checks the exercise 2 recording: every frame in the range must show a body whose
        /// SpineShoulder yaw is within 20 degrees of ±180, and each such frame overwrites
        /// StandUp_SpineBase_Y with its SpineBase height. A missing score CSV fails this exercise.
        /// If the range selects no readable frame, the loop checks nothing and only the CSV decides
        /// the result.
        /// </summary>
        private static bool CheckRecordedTraing_02(string folder_path)
        {
            //前額面静止立位
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            // Opened by PlayFileGeneric_Open through its ref parameter and null until then, which
            // is why every close below tests it first. The finally block closes it on every way
            // out of the try, including the early returns inside the loop.
            FileStream streamBodyFile = null;
            // Filled by PlayFileGeneric_Open with one stream offset per frame. The index into this
            // list is the frame number used by the loop, and its Count bounds which frames can be
            // read.
            List<long> framesBodyFile = new List<long>();
            // Index of the tracked body to analyse, chosen again on each frame. It indexes
            // jointOrientations and is passed to Charge_NewJointsValues.
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                // These locals receive each frame's header values from PlayFileGeneric_GetFrame by
                // reference. FloorClipPlane feeds the joint calculation and numBodies gates
                // whether the frame is analysed at all.
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                // Buffers handed to PlayFileGeneric_GetFrame for each frame. They are created once
                // and reused across the whole loop. joints and jointOrientations are both indexed
                // by the body number chosen for the frame.
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                // Receives the joint positions of the chosen body on each frame. Every height or
                // depth test in this class reads positions from such a list, casting a JointType
                // to its int index.
                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash as the session part of the body
                // file name. The folder name must have at least that many characters after the
                // separator, or Substring throws. That exception is caught below and fails the
                // exercise.
                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                // Example: a folder ending in \ABCDEFGHIJKLMNOPQRSTU gives
                // Kinect-Body-ABCDEFGHIJKLMNOPQRSTU.kb inside that same folder. A longer folder
                // name contributes only its first 21 characters after the backslash, so two
                // folders sharing those characters look for differently placed files with the same
                // name.
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                // KindOfSelectBody is passed by reference, so each later GetFrame call receives
                // whatever value Open leaves in it. The returned length becomes the last frame
                // number when FileState.info gives no range.
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                // A missing or unreadable recording leaves no frame to check: the exercise fails.
                if (fileLength_Current < 0) { return false; }
                // FileState.info supplies the trimmed frame range and the body-selection mode for
                // this session. A negative Start_Frame or End_Frame means no saved range, and both
                // must be 0 or more to be used. Example: 30 and 120 replay frames 30 to 120
                // inclusive, while 30 and -1 replay from 0 to fileLength_Current.
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // The range is inclusive at both ends. The guard below skips any index below 0, or
                // at or past the frame count, rather than failing. A range larger than the
                // recording therefore reads only the frames that exist.
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        // Each frame is read by seeking to its stored offset, so the loop does not
                        // depend on the stream's current position. The Count guard keeps the int
                        // cast within the list.
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        // A frame in the range with no tracked body fails the whole exercise at
                        // once. No number of dropped frames is tolerated.
                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            // The body is chosen afresh on each frame from the selection mode
                            // saved in FileState.info. An index past the end of jointOrientations
                            // throws, and the catch below turns that into a failure.
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            // Converts the chosen body's SpineShoulder orientation to Euler angles
                            // in degrees, of which only Yaw is tested. Example: Yaw 170 or -175
                            // passes, while Yaw 150 or -100 fails the exercise at that frame.
                            Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                            // Yaw must exceed 160 in magnitude, that is, lie within 20 degrees of
                            // ±180 on either side. Exactly 160 or -160 fails.
                            if (((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160)))
                            {
                                //直立姿勢の腰の高さを記録する
                                StandUp_SpineBase_Y = JoinSpheres.GetPositionSphere((int)JointType.SpineBase).Y;
                            }
                            else
                            {
                                // Closes the stream before returning. The finally block still runs
                                // afterwards and repeats the close on the same object.
                                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                return false;
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }
            }
            catch
            {
                // Any exception while opening, seeking, reading or indexing the recording fails
                // the exercise. The exception itself is not logged here; Check then logs the
                // folder and number.
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including returns from inside the loop. The
                // body file is therefore released whether the check passes, fails or throws.
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_前額面静止立位_score.csv"))
            {
                // The using block disposes the reader on every return inside it, including the
                // failure returns.
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_前額面静止立位_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            // The first row is read and discarded as a header; its contents are
                            // never compared.
                            reader.ReadRow(row_next);

                            // Expected titles of the data rows, in file order. One group of names
                            // is followed by a second group repeating them with suffix 2, with the
                            // single row 成長 between them. The match is exact, so a change of
                            // spelling, width or punctuation on either side fails the check.
                            string[] title = new string[]
                            {
                            "首左右傾き",
                            "首前に出ている",
                            "体幹左右の傾き",
                            "肩の全額面での角度",
                            "肩の水平面での角度",
                            "腰の全額面での角度",
                            "腰の水平面での角度",
                            "体幹前後の傾き",
                            "大腿部の角度_左",
                            "大腿部の角度_右",
                            "大転子_前方",
                            "肩が前に出ている_左",
                            "肩が前に出ている_右",
                            "手が前に出ている_左",
                            "手が前に出ている_右",
                            "脛が平行か_左",
                            "脛が平行か_右",
                            "膝の角度",
                            "膝の全額面での角度",
                            "成長",
                            "首左右傾き2",
                            "首前に出ている2",
                            "体幹左右の傾き2",
                            "肩の全額面での角度2",
                            "肩の水平面での角度2",
                            "腰の全額面での角度2",
                            "腰の水平面での角度2",
                            "体幹前後の傾き2",
                            "大腿部の角度_左2",
                            "大腿部の角度_右2",
                            "大転子_前方2",
                            "肩が前に出ている_左2",
                            "肩が前に出ている_右2",
                            "手が前に出ている_左2",
                            "手が前に出ている_右2",
                            "脛が平行か_左2",
                            "脛が平行か_右2",
                            "膝の角度2",
                            "膝の全額面での角度2",
                            };

                            // Walks the titles in order and reads one row per title, so the CSV
                            // must list the rows in exactly this order with nothing in between.
                            // Rows after the last title are never read and cannot fail the check.
                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                // Column 0 holds the title. A mismatch logs the expected title,
                                // not the one found in the file.
                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                // Column 1 must parse both as double and as decimal, using the
                                // current culture and each type's default styles, which is
                                // stricter than either test alone. Example: 1.25 passes both.
                                // 1E-05 parses as a double but not as a decimal, whose default
                                // style allows no exponent, so that row fails and its title and
                                // value are logged.
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }
                    }
                    catch
                    {
                        // Any exception while reading rows or indexing a column fails the
                        // exercise, and the using still disposes the reader.
                        return false;
                    }
                }
            }
            else
            {
                // Without its score CSV this exercise fails. Exercises 5 to 8 treat a missing CSV
                // as a pass instead.
                return false;
            }

            // Reached only when the recording check passed and every expected row matched its
            // title and held a numeric value.
            return true;
        }

        /// <summary>
        /// Checks the exercise 3 recording. The first frame read must show the chest within 20
        /// degrees of ±180 yaw, with both ankles at nearly the same height. After that, the left
        /// ankle must stay near its starting height while, in at least one later frame, the right
        /// ankle rises clear of that height. A missing score CSV fails this exercise.
        /// </summary>
        private static bool CheckRecordedTraing_03(string folder_path)
        {
            //片足立ち・右
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            FileStream streamBodyFile = null;
            List<long> framesBodyFile = new List<long>();
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                // A negative result is not tested here. With no saved range, the loop then runs
                // from 0 to a negative end, reads nothing, and the exercise fails because
                // IsKeepPose stays false.
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // Height of the left ankle on the first frame read. Every later frame measures
                // both ankles against this one value.
                float first_left = 0;
                // Set once any later frame shows the right ankle raised far enough, and never
                // reset. One such frame is sufficient.
                bool IsKeepPose = false;
                // True until the first frame with a body has been checked. Only that frame gets
                // the start-posture test, whatever index the range starts at.
                bool first_keep = true;
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        // As in every check here, a frame inside the range with no tracked body
                        // ends the check with failure.
                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            // The start test uses only this first frame. If the chest is turned,
                            // or the ankles start 1.0 or more apart in height, the exercise fails
                            // immediately.
                            if (first_keep)
                            {
                                Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                                first_left = JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y;

                                // Height gap between the two ankles, which must be below 1.0 for
                                // the start to count as level. Example: ankles at 10.3 and 10.9
                                // give 0.6 and pass, while 10.0 and 11.2 give 1.2 and fail.
                                float num = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y);
                                if ((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160) && num < 1.0f)
                                {
                                    first_keep = false;
                                }
                                else
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                            else
                            {
                                //軸足が動いていない事
                                if (Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y - first_left) > 1.0f)
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }

                                //遊脚が上がっている事
                                if (Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y - first_left) > 2.0f)
                                {
                                    IsKeepPose = true;
                                }
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }

                // Fails when no frame after the first raised the right ankle far enough. This
                // includes a range with one readable frame or none.
                if (IsKeepPose == false)
                {
                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                    return false;
                }
            }
            catch
            {
                // Exceptions from any step of the replay fail the exercise; the finally block
                // still releases the stream.
                return false;
            }
            finally
            {
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_片足立ち_右_score.csv"))
            {
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_片足立ち_右_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            reader.ReadRow(row_next);

                            // Exercises 3 and 4 expect this same title list in three groups: the
                            // base names, the same names suffixed 2, then the same names suffixed
                            // 3. Order and spelling must match exactly, since each title is
                            // compared with the next row.
                            string[] title = new string[]
                            {
                            "体幹左右の傾き_遊脚側への傾き",
                            "体幹左右の傾き_立脚側への傾き",
                            "体幹前後の傾き",
                            "肩の立脚側へのスウェイ",
                            "腰の立脚側へのスウェイ" ,
                            "膝の立脚側へのスウェイ" ,
                            "肩の前後の動き",
                            "腰の前後の動き",
                            "立脚大腿部水平面の角度が遊脚側に開く",
                            "水平面での骨盤角度" ,
                            "前額面での骨盤角度",
                            "水平面での左右肩間の角度",
                            "前額面での左右肩間の角度",
                            "ニーアウト",
                            "ニーイン",
                            "トゥーアウト",
                            "トゥーイン",
                            "遊脚大腿部の最大角度",
                            "立脚側の手が前後_左",
                            "立脚側の手が前後_右",
                            "肩の最大移動距離_左",
                            "肩の最大移動距離_右",
                            "頭の後退距離",

                            "体幹左右の傾き_遊脚側への傾き2",
                            "体幹左右の傾き_立脚側への傾き2",
                            "体幹前後の傾き2",
                            "肩の立脚側へのスウェイ2",
                            "腰の立脚側へのスウェイ2" ,
                            "膝の立脚側へのスウェイ2" ,
                            "肩の前後の動き2",
                            "腰の前後の動き2",
                            "立脚大腿部水平面の角度が遊脚側に開く2",
                            "水平面での骨盤角度2" ,
                            "前額面での骨盤角度2",
                            "水平面での左右肩間の角度2",
                            "前額面での左右肩間の角度2",
                            "ニーアウト2",
                            "ニーイン2",
                            "トゥーアウト2",
                            "トゥーイン2",
                            "遊脚大腿部の最大角度2",
                            "立脚側の手が前後_左2",
                            "立脚側の手が前後_右2",
                            "肩の最大移動距離_左2",
                            "肩の最大移動距離_右2",
                            "頭の後退距離2",

                            "体幹左右の傾き_遊脚側への傾き3",
                            "体幹左右の傾き_立脚側への傾き3",
                            "体幹前後の傾き3",
                            "肩の立脚側へのスウェイ3",
                            "腰の立脚側へのスウェイ3" ,
                            "膝の立脚側へのスウェイ3" ,
                            "肩の前後の動き3",
                            "腰の前後の動き3",
                            "立脚大腿部水平面の角度が遊脚側に開く3",
                            "水平面での骨盤角度3" ,
                            "前額面での骨盤角度3",
                            "水平面での左右肩間の角度3",
                            "前額面での左右肩間の角度3",
                            "ニーアウト3",
                            "ニーイン3",
                            "トゥーアウト3",
                            "トゥーイン3",
                            "遊脚大腿部の最大角度3",
                            "立脚側の手が前後_左3",
                            "立脚側の手が前後_右3",
                            "肩の最大移動距離_左3",
                            "肩の最大移動距離_右3",
                            "頭の後退距離3",
                            };

                            // Same row-by-row rule as the exercise 2 check: one row per title, in
                            // order, with a value that parses as both double and decimal.
                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }

                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A missing score CSV fails exercise 3, as it does exercises 2 and 4.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Mirror of the exercise 3 check with the sides swapped. The right ankle is the standing
        /// foot whose first height is kept, and the left ankle must rise more than 2.0 from that
        /// height in some later frame. The start test, the thresholds, the failure on a missing CSV
        /// and the expected titles are the same as for exercise 3.
        /// </summary>
        private static bool CheckRecordedTraing_04(string folder_path)
        {
            //片足立ち・左
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            FileStream streamBodyFile = null;
            List<long> framesBodyFile = new List<long>();
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                // A negative result is not tested here either. With no saved range, nothing is
                // read and the missing raised-foot frame fails the exercise.
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // Height of the right ankle on the first frame read. It is the reference for both
                // ankles in all later frames.
                float first_right = 0;
                bool IsKeepPose = false;
                bool first_keep = true;
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            // The body index is re-derived on every frame, so each frame's tests
                            // apply to whichever body the selection mode picks there.
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            if (first_keep)
                            {
                                Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                                first_right = JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y;

                                // The start gap is absolute, so the same 1.0 limit applies
                                // whichever ankle is higher.
                                float num = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y);
                                if ((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160) && num < 1.0f)
                                {
                                    first_keep = false;
                                }
                                else
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                            else
                            {
                                //軸足が動いていない事
                                if (Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y - first_right) > 1.0f)
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }

                                //遊脚が上がっている事
                                if (Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y - first_right) > 2.0f)
                                {
                                    IsKeepPose = true;
                                }
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }

                // Fails when the left ankle never rose more than 2.0 from first_right in any frame
                // after the first.
                if (IsKeepPose == false)
                {
                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_片足立ち_左_score.csv"))
            {
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_片足立ち_左_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            reader.ReadRow(row_next);

                            // Identical list to the exercise 3 check, held separately. Changing
                            // one list changes only that side's check.
                            string[] title = new string[]
                            {
                            "体幹左右の傾き_遊脚側への傾き",
                            "体幹左右の傾き_立脚側への傾き",
                            "体幹前後の傾き",
                            "肩の立脚側へのスウェイ",
                            "腰の立脚側へのスウェイ" ,
                            "膝の立脚側へのスウェイ" ,
                            "肩の前後の動き",
                            "腰の前後の動き",
                            "立脚大腿部水平面の角度が遊脚側に開く",
                            "水平面での骨盤角度" ,
                            "前額面での骨盤角度",
                            "水平面での左右肩間の角度",
                            "前額面での左右肩間の角度",
                            "ニーアウト",
                            "ニーイン",
                            "トゥーアウト",
                            "トゥーイン",
                            "遊脚大腿部の最大角度",
                            "立脚側の手が前後_左",
                            "立脚側の手が前後_右",
                            "肩の最大移動距離_左",
                            "肩の最大移動距離_右",
                            "頭の後退距離",

                            "体幹左右の傾き_遊脚側への傾き2",
                            "体幹左右の傾き_立脚側への傾き2",
                            "体幹前後の傾き2",
                            "肩の立脚側へのスウェイ2",
                            "腰の立脚側へのスウェイ2" ,
                            "膝の立脚側へのスウェイ2" ,
                            "肩の前後の動き2",
                            "腰の前後の動き2",
                            "立脚大腿部水平面の角度が遊脚側に開く2",
                            "水平面での骨盤角度2" ,
                            "前額面での骨盤角度2",
                            "水平面での左右肩間の角度2",
                            "前額面での左右肩間の角度2",
                            "ニーアウト2",
                            "ニーイン2",
                            "トゥーアウト2",
                            "トゥーイン2",
                            "遊脚大腿部の最大角度2",
                            "立脚側の手が前後_左2",
                            "立脚側の手が前後_右2",
                            "肩の最大移動距離_左2",
                            "肩の最大移動距離_右2",
                            "頭の後退距離2",

                            "体幹左右の傾き_遊脚側への傾き3",
                            "体幹左右の傾き_立脚側への傾き3",
                            "体幹前後の傾き3",
                            "肩の立脚側へのスウェイ3",
                            "腰の立脚側へのスウェイ3" ,
                            "膝の立脚側へのスウェイ3" ,
                            "肩の前後の動き3",
                            "腰の前後の動き3",
                            "立脚大腿部水平面の角度が遊脚側に開く3",
                            "水平面での骨盤角度3" ,
                            "前額面での骨盤角度3",
                            "水平面での左右肩間の角度3",
                            "前額面での左右肩間の角度3",
                            "ニーアウト3",
                            "ニーイン3",
                            "トゥーアウト3",
                            "トゥーイン3",
                            "遊脚大腿部の最大角度3",
                            "立脚側の手が前後_左3",
                            "立脚側の手が前後_右3",
                            "肩の最大移動距離_左3",
                            "肩の最大移動距離_右3",
                            "頭の後退距離3",
                            };

                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }

                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A missing score CSV fails exercise 4.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the exercise 5 recording against the standing hip height saved by the exercise 2
        /// check. The first frame read must show the chest within 20 degrees of ±180 yaw and
        /// SpineBase within 1.0 of StandUp_SpineBase_Y. Some later frame other than the last must
        /// then show SpineBase more than 2.0 away from it. A missing score CSV passes this
        /// exercise.
        /// </summary>
        private static bool CheckRecordedTraing_05(string folder_path)
        {
            //しゃがみ姿勢
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            FileStream streamBodyFile = null;
            List<long> framesBodyFile = new List<long>();
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                // A negative result is not tested here. With no saved range, nothing is read,
                // IsKeepPose stays false and the exercise fails.
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // Set by any qualifying frame that is neither the first nor the last, and never
                // cleared. The hips only need to move away from the standing height once.
                bool IsKeepPose = false;
                bool first_keep = true;
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            if (first_keep)
                            {
                                Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                                // Example with StandUp_SpineBase_Y 90.0: a first frame at 90.7
                                // passes, while 91.2 fails. If the exercise 2 check has not run in
                                // this process, the field is still 0, and the first frame passes
                                // only with a SpineBase height within 1.0 of 0.
                                if (((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160) && 
                                    Math.Abs(StandUp_SpineBase_Y - JoinSpheres.GetPositionSphere((int)JointType.SpineBase).Y) < 1.0f))
                                {
                                    //1始め直立姿勢を求める
                                    first_keep = false;
                                }
                                else
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                            else
                            {
                                //ずっと立ち続けていないか
                                if (i != end_frame && Math.Abs(StandUp_SpineBase_Y - JoinSpheres.GetPositionSphere((int)JointType.SpineBase).Y) > 2.0f)
                                {
                                    IsKeepPose = true;
                                }
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }

                // Fails when no frame after the first, other than the one at end_frame, moved the
                // hips more than 2.0 from the saved height.
                if (IsKeepPose == false)
                {
                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_しゃがみ_score.csv"))
            {
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_しゃがみ_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            reader.ReadRow(row_next);

                            // Two full groups of names, the second suffixed 2, followed by only
                            // two rows suffixed 3. Each must match character for character,
                            // including the full-width ＜ in the first title.
                            string[] title = new string[]
                            {
                            "脛角度＜体幹の角度",
                            "お尻の最大深度",
                            "左右傾き",
                            "前後傾き",
                            "体幹左右の傾き",
                            "体幹前後の傾き",
                            "脛の前額面角度_左",
                            "脛の前額面角度_右",
                            "脛の矢状面角度_左" ,
                            "脛の矢状面角度_右" ,
                            "肩の全額面での角度",
                            "肩の水平面での角度",
                            "肩が前に出ている_左",
                            "肩が前に出ている_右",
                            "肩が上に出ている_左",
                            "肩が上に出ている_右",
                            "上腕矢状面角度_左",
                            "上腕矢状面角度_右",
                            "上腕前額面角度_左" ,
                            "上腕前額面角度_右",
                            "肩の最大移動距離" ,
                            "膝の最大移動距離_左",
                            "膝の最大移動距離_右",

                            "脛角度＜体幹の角度2",
                            "お尻の最大深度2",
                            "左右傾き2",
                            "前後傾き2",
                            "体幹左右の傾き2",
                            "体幹前後の傾き2",
                            "脛の前額面角度_左2",
                            "脛の前額面角度_右2",
                            "脛の矢状面角度_左2" ,
                            "脛の矢状面角度_右2" ,
                            "肩の全額面での角度2",
                            "肩の水平面での角度2",
                            "肩が前に出ている_左2",
                            "肩が前に出ている_右2",
                            "肩が上に出ている_左2",
                            "肩が上に出ている_右2",
                            "上腕矢状面角度_左2",
                            "上腕矢状面角度_右2",
                            "上腕前額面角度_左2" ,
                            "上腕前額面角度_右2",
                            "肩の最大移動距離2" ,
                            "膝の最大移動距離_左2",
                            "膝の最大移動距離_右2",

                            "肩が前に出ている_左3",
                            "肩が前に出ている_右3",
                            };

                            // One row is read per title, so this list fixes how many rows are
                            // checked; any rows after the last title are ignored.
                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }

                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A missing score CSV passes exercise 5, so the result then depends only on the
                // recording.
                return true;
            }

            return true;
        }

        /// <summary>
        /// Checks the exercise 6 recording. The first frame read must show the chest within 20
        /// degrees of ±180 yaw, with both wrists giving a smaller Distant_Floor value than
        /// SpineMid. The frame numbered end_frame must show both wrists giving a larger value than
        /// SpineShoulder. Frames in between need only a body. A missing score CSV passes.
        /// </summary>
        private static bool CheckRecordedTraing_06(string folder_path)
        {
            //側方挙上
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            FileStream streamBodyFile = null;
            List<long> framesBodyFile = new List<long>();
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                // A missing or unreadable recording leaves no frame to check: the exercise fails.
                if (fileLength_Current < 0) { return false; }
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // True until the first frame with a body has passed the start test. It plays the
                // part that first_keep plays in the other checks.
                bool IsShoppo_Still_Standup = true;
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            // The chosen body index drives both the orientation lookup and the
                            // sphere positions, so all tests on a frame refer to the same body.
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            if (IsShoppo_Still_Standup)
                            {
                                Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                                // Distant_Floor measures each joint against this frame's
                                // FloorClipPlane, so the test compares joints with one another
                                // rather than with a fixed value. Example: SpineMid at 110 with
                                // wrists at 80 and 82 passes, while a wrist at 115 fails the
                                // exercise at the start.
                                float dis_Of_joint_SpineMid = _3D_geometric.Distant_Floor(JoinSpheres.GetPositionSphere((int)JointType.SpineMid), FloorClipPlane);
                                float dis_Of_joint_Wristleft = _3D_geometric.Distant_Floor(JoinSpheres.GetPositionSphere((int)JointType.WristLeft), FloorClipPlane);
                                float dis_Of_joint_Wristright = _3D_geometric.Distant_Floor(JoinSpheres.GetPositionSphere((int)JointType.WristRight), FloorClipPlane);

                                // Both comparisons are strict, so a wrist value equal to
                                // SpineMid's fails.
                                if ((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160) &&
                                    (dis_Of_joint_SpineMid > dis_Of_joint_Wristleft && dis_Of_joint_SpineMid > dis_Of_joint_Wristright))
                                {
                                    //1始め直立姿勢を求める
                                    IsShoppo_Still_Standup = false;
                                }
                                else
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                            else
                            {
                                //側方挙上をしているか
                                if (i == end_frame)
                                {
                                    //最終フレームでは手が高い位置にあるべし
                                    float num1 = _3D_geometric.Distant_Floor(JoinSpheres.GetPositionSphere((int)JointType.SpineShoulder), FloorClipPlane);
                                    float num2 = _3D_geometric.Distant_Floor(JoinSpheres.GetPositionSphere((int)JointType.WristLeft), FloorClipPlane);
                                    float num3 = _3D_geometric.Distant_Floor(JoinSpheres.GetPositionSphere((int)JointType.WristRight), FloorClipPlane);
                                    // Both wrists must exceed SpineShoulder's value, so one wrist
                                    // equal to or below it fails. Example: SpineShoulder at 140
                                    // with wrists at 165 and 160 passes, but 165 and 138 fails.
                                    // The test runs only when end_frame is a readable index that
                                    // is not also the first frame checked; otherwise no
                                    // final-position rule is applied.
                                    if (num1 >= num2 || num1 >= num3)
                                    {
                                        if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                        return false;
                                    }

                                }
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }
            }
            catch
            {
                // Exceptions during the replay fail the exercise after the finally block has
                // closed the stream.
                return false;
            }
            finally
            {
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_側方挙上_score.csv"))
            {
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_側方挙上_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            reader.ReadRow(row_next);

                            // Six groups of titles: the base names and groups suffixed 2 to 6,
                            // with the two 最終姿勢フレーム rows between groups 2 and 3. The suffix sits
                            // before _平均 and _最大 in 左右_鎖骨上腕角度2_平均 but at the end in 左右_鎖骨水平角度_平均2.
                            // Only the base group has the 肩関節上昇角度 rows, and groups 4 to 6 use
                            // お腹が前に出る (C) to (F) and the 体幹と比較した角度 rows. Full-width parentheses
                            // must match too.
                            string[] title = new string[]
                            {
                            "首左右傾き_最終姿勢",
                            "首前に出ている_最終姿勢",
                            "首前に出ている_最終姿勢フレームと初期フレームの差",
                            "体幹_左右の傾き_最終姿勢",
                            "体幹_前後の傾き_最終姿勢",
                            "お腹が前に出る（A）" ,
                            "お腹が前に出る（B）" ,
                            "お腹が前に出る（C）" ,
                            "お腹が前に出る（D）" ,
                            "肩の全額面での角度_最終姿勢",
                            "肩の水平面での角度_最終姿勢",
                            "ElbowL（Z）とElbowR（Z）の差" ,
                            "左肩関節上昇距離",
                            "右肩関節上昇距離",
                            "左_鎖骨上腕角度",
                            "右_鎖骨上腕角度",
                            "左右_鎖骨上腕角度_平均",
                            "左右_鎖骨上腕角度_最大",
                            "左_上腕矢状面角度",
                            "ElbowL（Z）とSpineshoulder（Z）の差",
                            "右_上腕矢状面角度",
                            "ElbowR（Z）とSpineshoulder（Z）の差",
                            "左_上腕前額面角度",
                            "右_上腕前額面角度",
                            "左_肘の角度" ,
                            "右_肘の角度" ,
                            "左肩関節上昇角度" ,
                            "右肩関節上昇角度" ,
                            "左_鎖骨水平角度" ,
                            "右_鎖骨水平角度" ,
                            "左右_鎖骨水平角度_平均",
                            "左右_鎖骨水平角度_最大",

                            "首左右傾き_最終姿勢2",
                            "首前に出ている_最終姿勢2",
                            "首前に出ている_最終姿勢フレームと初期フレームの差2",
                            "体幹_左右の傾き_最終姿勢2",
                            "体幹_前後の傾き_最終姿勢2",
                            "お腹が前に出る（A）2" ,
                            "お腹が前に出る（B）2" ,
                            "お腹が前に出る（C）2" ,
                            "お腹が前に出る（D）2" ,
                            "肩の全額面での角度_最終姿勢2",
                            "肩の水平面での角度_最終姿勢2",
                            "ElbowL（Z）とElbowR（Z）の差2" ,
                            "左肩関節上昇距離2",
                            "右肩関節上昇距離2",
                            "左_鎖骨上腕角度2",
                            "右_鎖骨上腕角度2",
                            "左右_鎖骨上腕角度2_平均",
                            "左右_鎖骨上腕角度2_最大",
                            "左_上腕矢状面角度2",
                            "ElbowL（Z）とSpineshoulder（Z）の差2",
                            "右_上腕矢状面角度2",
                            "ElbowR（Z）とSpineshoulder（Z）の差2",
                            "左_上腕前額面角度2",
                            "右_上腕前額面角度2",
                            "左_肘の角度2" ,
                            "右_肘の角度2" ,
                            "左_鎖骨水平角度2" ,
                            "右_鎖骨水平角度2" ,
                            "左右_鎖骨水平角度_平均2",
                            "左右_鎖骨水平角度_最大2",
                            "最終姿勢フレーム",
                            "最終姿勢フレーム2",

                            "首左右傾き_最終姿勢3",
                            "首前に出ている_最終姿勢3",
                            "首前に出ている_最終姿勢フレームと初期フレームの差3",
                            "体幹_左右の傾き_最終姿勢3",
                            "体幹_前後の傾き_最終姿勢3",
                            "お腹が前に出る（A）3" ,
                            "お腹が前に出る（B）3" ,
                            "お腹が前に出る（C）3" ,
                            "お腹が前に出る（D）3" ,
                            "肩の全額面での角度_最終姿勢3",
                            "肩の水平面での角度_最終姿勢3",
                            "ElbowL（Z）とElbowR（Z）の差3" ,
                            "左肩関節上昇距離3",
                            "右肩関節上昇距離3",
                            "左_鎖骨上腕角度3",
                            "右_鎖骨上腕角度3",
                            "左右_鎖骨上腕角度3_平均",
                            "左右_鎖骨上腕角度3_最大",
                            "左_上腕矢状面角度3",
                            "ElbowL（Z）とSpineshoulder（Z）の差3",
                            "右_上腕矢状面角度3",
                            "ElbowR（Z）とSpineshoulder（Z）の差3",
                            "左_上腕前額面角度3",
                            "右_上腕前額面角度3",
                            "左_肘の角度3" ,
                            "右_肘の角度3" ,
                            "左_鎖骨水平角度3" ,
                            "右_鎖骨水平角度3" ,
                            "左右_鎖骨水平角度_平均3",
                            "左右_鎖骨水平角度_最大3",

                            "首左右傾き_最終姿勢4",
                            "首前に出ている_最終姿勢4",
                            "首前に出ている_最終姿勢フレームと初期フレームの差4",
                            "体幹_左右の傾き_最終姿勢4",
                            "体幹_前後の傾き_最終姿勢4",
                            "お腹が前に出る（C）4" ,
                            "お腹が前に出る（D）4" ,
                            "お腹が前に出る（E）4" ,
                            "お腹が前に出る（F）4" ,
                            "肩の全額面での角度_最終姿勢4",
                            "肩の水平面での角度_最終姿勢4",
                            "ElbowL（Z）とElbowR（Z）の差4" ,
                            "左肩関節上昇距離4",
                            "右肩関節上昇距離4",
                            "左_鎖骨上腕角度4",
                            "右_鎖骨上腕角度4",
                            "左右_鎖骨上腕角度4_平均",
                            "左右_鎖骨上腕角度4_最大",
                            "左_上腕矢状面角度4",
                            "左_上腕矢状面体幹と比較した角度4",
                            "右_上腕矢状面角度4",
                            "右_上腕矢状面体幹と比較した角度4",
                            "左_上腕前額面角度4",
                            "右_上腕前額面角度4",
                            "左_肘の角度4" ,
                            "右_肘の角度4" ,
                            "左_鎖骨水平角度4" ,
                            "右_鎖骨水平角度4" ,
                            "左右_鎖骨水平角度_平均4",
                            "左右_鎖骨水平角度_最大4",

                            "首左右傾き_最終姿勢5",
                            "首前に出ている_最終姿勢5",
                            "首前に出ている_最終姿勢フレームと初期フレームの差5",
                            "体幹_左右の傾き_最終姿勢5",
                            "体幹_前後の傾き_最終姿勢5",
                            "お腹が前に出る（C）5" ,
                            "お腹が前に出る（D）5" ,
                            "お腹が前に出る（E）5" ,
                            "お腹が前に出る（F）5" ,
                            "肩の全額面での角度_最終姿勢5",
                            "肩の水平面での角度_最終姿勢5",
                            "ElbowL（Z）とElbowR（Z）の差5" ,
                            "左肩関節上昇距離5",
                            "右肩関節上昇距離5",
                            "左_鎖骨上腕角度5",
                            "右_鎖骨上腕角度5",
                            "左右_鎖骨上腕角度5_平均",
                            "左右_鎖骨上腕角度5_最大",
                            "左_上腕矢状面角度5",
                            "左_上腕矢状面体幹と比較した角度5",
                            "右_上腕矢状面角度5",
                            "右_上腕矢状面体幹と比較した角度5",
                            "左_上腕前額面角度5",
                            "右_上腕前額面角度5",
                            "左_肘の角度5" ,
                            "右_肘の角度5" ,
                            "左_鎖骨水平角度5" ,
                            "右_鎖骨水平角度5" ,
                            "左右_鎖骨水平角度_平均5",
                            "左右_鎖骨水平角度_最大5",

                            "首左右傾き_最終姿勢6",
                            "首前に出ている_最終姿勢6",
                            "首前に出ている_最終姿勢フレームと初期フレームの差6",
                            "体幹_左右の傾き_最終姿勢6",
                            "体幹_前後の傾き_最終姿勢6",
                            "お腹が前に出る（C）6" ,
                            "お腹が前に出る（D）6" ,
                            "お腹が前に出る（E）6" ,
                            "お腹が前に出る（F）6" ,
                            "肩の全額面での角度_最終姿勢6",
                            "肩の水平面での角度_最終姿勢6",
                            "ElbowL（Z）とElbowR（Z）の差6" ,
                            "左肩関節上昇距離6",
                            "右肩関節上昇距離6",
                            "左_鎖骨上腕角度6",
                            "右_鎖骨上腕角度6",
                            "左右_鎖骨上腕角度6_平均",
                            "左右_鎖骨上腕角度6_最大",
                            "左_上腕矢状面角度6",
                            "左_上腕矢状面体幹と比較した角度6",
                            "右_上腕矢状面角度6",
                            "右_上腕矢状面体幹と比較した角度6",
                            "左_上腕前額面角度6",
                            "右_上腕前額面角度6",
                            "左_肘の角度6" ,
                            "右_肘の角度6" ,
                            "左_鎖骨水平角度6" ,
                            "右_鎖骨水平角度6" ,
                            "左右_鎖骨水平角度_平均6",
                            "左右_鎖骨水平角度_最大6"
                            };

                            // Each title consumes exactly one row, so the CSV rows must follow
                            // this irregular order without gaps or extra rows in between.
                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }

                    }
                    catch
                    {
                        return false;
                    }
                    // This return sits inside the using, so the reader is disposed here as it is
                    // on the failure returns above.
                    return true;
                }
            }
            else
            {
                // A missing score CSV passes exercise 6.
                return true;
            }
        }

        /// <summary>
        /// Checks the exercise 7 recording. The first frame read must show the chest within 20
        /// degrees of ±180 yaw, with the ankles level in Y and close together in Z. The frame
        /// numbered end_frame must show the left ankle still near its starting Z while the two
        /// ankles are spread apart in Z. Frames in between need only a body. A missing score CSV
        /// passes.
        /// </summary>
        private static bool CheckRecordedTraing_07(string folder_path)
        {
            //ストライド・右
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            FileStream streamBodyFile = null;
            List<long> framesBodyFile = new List<long>();
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                // A missing or unreadable recording leaves no frame to check: the exercise fails.
                if (fileLength_Current < 0) { return false; }
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // Z of the left ankle on the first frame read. The final frame measures the left
                // ankle's movement from this value.
                float first_left = 0;
                bool first_keep = true;
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            if (first_keep)
                            {
                                Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                                first_left = JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Z;

                                // Both ankle gaps must be under 1.0 at the start. Example: Z
                                // values 200.2 and 200.9 with heights 10.1 and 10.4 pass, while a
                                // Z gap of 1.5 fails the exercise at once.
                                float num = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Z - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Z);
                                float num2 = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y);
                                if ((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160) && num < 1.0f && num2 < 1.0f)
                                {
                                    first_keep = false;
                                }
                                else
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                            else if (i == end_frame)
                            {
                                //最終フレームでは軸足が動かず、足が前後に開いているべし
                                float num = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Z - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Z);
                                float num2 = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Z - first_left);
                                // Fails if the left ankle moved more than 2 in Z from first_left,
                                // or if the ankles end less than 2 apart in Z; exactly 2 passes
                                // both tests. Example with first_left 200: left at 201.5 and right
                                // at 196 give 1.5 and 5.5 and pass, while a right ankle at 200.5
                                // leaves them 1.0 apart and fails. If end_frame is not readable,
                                // or is the first frame checked, this test never runs.
                                if (num2 > 2 || num < 2)
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_ストライド_右_score.csv"))
            {
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_ストライド_右_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            reader.ReadRow(row_next);

                            // Three groups: the base names, the same names suffixed 2, and a third
                            // group. The third group adds, in their listed places, three スウェイ rows
                            // qualified by the SpineBase note, the 矢状面での進展側脛 row and the 前後足首 row.
                            // Order and spelling must match exactly, including the full-width
                            // parentheses.
                            string[] title = new string[]
                            {
                            "体幹前後の傾き",
                            "体幹左右の傾き",
                            "水平面での骨盤角度",
                            "水平面での左右肩間の角度",
                            "前額面での左右肩間の角度" ,
                            "手が左右に動く_左" ,
                            "手が左右に動く_右" ,
                            "肩の立脚側へのスウェイ",
                            "腰の立脚側へのスウェイ",
                            "膝の立脚側へのスウェイ" ,
                            "進展側膝の角度" ,
                            "屈曲側膝の角度" ,
                            "矢状面での軸足伸展角度" ,
                            "つま先が外に向く",

                            "体幹前後の傾き2",
                            "体幹左右の傾き2",
                            "水平面での骨盤角度2",
                            "水平面での左右肩間の角度2",
                            "前額面での左右肩間の角度2" ,
                            "手が左右に動く_左2" ,
                            "手が左右に動く_右2" ,
                            "肩の立脚側へのスウェイ2",
                            "腰の立脚側へのスウェイ2",
                            "膝の立脚側へのスウェイ2" ,
                            "進展側膝の角度2" ,
                            "屈曲側膝の角度2" ,
                            "矢状面での軸足伸展角度2" ,
                            "つま先が外に向く2",

                            "体幹前後の傾き3",
                            "体幹左右の傾き3",
                            "水平面での骨盤角度3",
                            "水平面での左右肩間の角度3",
                            "前額面での左右肩間の角度3" ,
                            "手が左右に動く_左3" ,
                            "手が左右に動く_右3" ,
                            "肩の立脚側へのスウェイ3",
                            "腰の立脚側へのスウェイ3",
                            "膝の立脚側へのスウェイ3" ,
                            "肩の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3",
                            "腰の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3",
                            "膝の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3",
                            "進展側膝の角度3" ,
                            "矢状面での進展側脛とZ軸が成す角度3" ,
                            "屈曲側膝の角度3" ,
                            "矢状面での軸足伸展角度3" ,
                            "前後足首のZ座標差におけるSpineBaseZ座標の位置3" ,
                            "つま先が外に向く3",
                            };

                            // The titles are matched in sequence, so inserting or reordering a row
                            // in the CSV fails the check at the first row out of place.
                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }

                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A missing score CSV passes exercise 7.
                return true;
            }

            return true;
        }

        /// <summary>
        /// Mirror of the exercise 7 check, with the right ankle as the foot that must stay put: its
        /// first Z is kept in first_right and compared on the final frame. The ankle spread is
        /// tested the same way. The thresholds, the handling of a missing CSV and the expected
        /// titles match exercise 7.
        /// </summary>
        private static bool CheckRecordedTraing_08(string folder_path)
        {
            //ストライド・左
            #region
            byte KindOfSelectBody = 3;
            string path_bodyfile = "";
            FileStream streamBodyFile = null;
            List<long> framesBodyFile = new List<long>();
            short numbody_By_user = 0;
            long start_frame = 0;
            long end_frame = 0;

            path_bodyfile = folder_path;

            try
            {
                //再生準備
                long RelativeTime = 0, FrameNum = 0;
                TimeSpan AbsoluteTime = TimeSpan.Zero;
                Vector4 FloorClipPlane = new Vector4();
                UInt16 numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> joints = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> rightHandStates = new List<HandState>();
                List<HandState> leftHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jointOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                HpgHough hpghough = new HpgHough(MainWindow.MyKinectDrive);

                SpheresList JoinSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                string session_data = path_bodyfile.Substring(path_bodyfile.LastIndexOf('\\') + 1, 21);
                string filepath = "";
                filepath = Path.Combine(path_bodyfile, "Kinect-Body-" + session_data + ".kb");
                long fileLength_Current = BodyFile.PlayFileGeneric_Open(filepath, ref streamBodyFile, ref framesBodyFile, ref KindOfSelectBody);
                // A missing or unreadable recording leaves no frame to check: the exercise fails.
                if (fileLength_Current < 0) { return false; }
                FileStateSave fileStateSave = new FileStateSave(path_bodyfile + "\\FileState.info");
                if (fileStateSave.fileStateInfo.Start_Frame >= 0 && fileStateSave.fileStateInfo.End_Frame >= 0)
                {
                    start_frame = fileStateSave.fileStateInfo.Start_Frame;
                    end_frame = fileStateSave.fileStateInfo.End_Frame;
                }
                else
                {
                    start_frame = 0;
                    end_frame = fileLength_Current;
                }

                // Z of the right ankle on the first frame read, against which the right ankle's
                // final Z is measured.
                float first_right = 0;
                bool first_keep = true;
                for (long i = start_frame; i <= end_frame; i++)
                {
                    if (i < framesBodyFile.Count && i >= 0)
                    {
                        streamBodyFile.Seek(framesBodyFile[(int)i], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(
                                KindOfSelectBody, streamBodyFile,
                                ref RelativeTime, ref FrameNum, ref AbsoluteTime, ref FloorClipPlane, ref numBodies,
                                joints, rightHandStates,
                                leftHandStates, jointOrientations);

                        if (joints.Count >= 1 && numBodies > 0)
                        {
                            numbody_By_user = KinectDrive.CalculateBodyID_FromTypeSelected(fileStateSave.fileStateInfo.ID_SlectedModo, joints);

                            //ジョイントの姿勢計算
                            MeasureHelper.Charge_NewJointsValues(ref JoinSpheres, FloorClipPlane, joints, rightHandStates, leftHandStates, numbody_By_user);

                            if (first_keep)
                            {
                                Quaternion.EulerDegrees EulerChest_Q = Quaternion.ToEuler(jointOrientations[(int)numbody_By_user][JointType.SpineShoulder].Orientation).ToDegrees();

                                first_right = JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Z;

                                // The gap is taken right minus left here, but because it is
                                // absolute it equals the exercise 7 start test.
                                float num = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Z - JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Z);
                                float num2 = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Y - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Y);
                                if ((EulerChest_Q.Yaw > 160 || EulerChest_Q.Yaw < -160) && num < 1.0f && num2 < 1.0f)
                                {
                                    first_keep = false;
                                }
                                else
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                            else if (i == end_frame)
                            {
                                //最終フレームでは軸足が動かず、足が前後に開いているべし
                                float num3 = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleLeft).Z - JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Z);
                                float num4 = Math.Abs(JoinSpheres.GetPositionSphere((int)JointType.AnkleRight).Z - first_right);
                                // Example with first_right 150: a right ankle at 151 and a left
                                // ankle at 156 give 1 and 5 and pass. A right ankle at 152.5 fails
                                // however far apart the feet are.
                                if (num4 > 2 || num3 < 2)
                                {
                                    if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (streamBodyFile != null) { streamBodyFile.Close(); streamBodyFile.Dispose(); }
            }
            #endregion

            //所作美スコアの有無をチェック
            if (File.Exists(folder_path + "\\所作美RangeOfMotion_ストライド_左_score.csv"))
            {
                using (CsvFileReader reader = new CsvFileReader(folder_path + "\\所作美RangeOfMotion_ストライド_左_score.csv"))
                {
                    try
                    {
                        CsvRow row_next = new CsvRow();
                        //表題
                        {
                            reader.ReadRow(row_next);

                            // Same list as the exercise 7 check, held separately. Changing one
                            // list alters only that side's check.
                            string[] title = new string[]
                            {
                            "体幹前後の傾き",
                            "体幹左右の傾き",
                            "水平面での骨盤角度",
                            "水平面での左右肩間の角度",
                            "前額面での左右肩間の角度" ,
                            "手が左右に動く_左" ,
                            "手が左右に動く_右" ,
                            "肩の立脚側へのスウェイ",
                            "腰の立脚側へのスウェイ",
                            "膝の立脚側へのスウェイ" ,
                            "進展側膝の角度" ,
                            "屈曲側膝の角度" ,
                            "矢状面での軸足伸展角度" ,
                            "つま先が外に向く",

                            "体幹前後の傾き2",
                            "体幹左右の傾き2",
                            "水平面での骨盤角度2",
                            "水平面での左右肩間の角度2",
                            "前額面での左右肩間の角度2" ,
                            "手が左右に動く_左2" ,
                            "手が左右に動く_右2" ,
                            "肩の立脚側へのスウェイ2",
                            "腰の立脚側へのスウェイ2",
                            "膝の立脚側へのスウェイ2" ,
                            "進展側膝の角度2" ,
                            "屈曲側膝の角度2" ,
                            "矢状面での軸足伸展角度2" ,
                            "つま先が外に向く2",

                            "体幹前後の傾き3",
                            "体幹左右の傾き3",
                            "水平面での骨盤角度3",
                            "水平面での左右肩間の角度3",
                            "前額面での左右肩間の角度3" ,
                            "手が左右に動く_左3" ,
                            "手が左右に動く_右3" ,
                            "肩の立脚側へのスウェイ3",
                            "腰の立脚側へのスウェイ3",
                            "膝の立脚側へのスウェイ3" ,
                            "肩の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3",
                            "腰の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3",
                            "膝の立脚側へのスウェイ（SpineBaseのZ座標最小値を最終フレームから採用）3",
                            "進展側膝の角度3" ,
                            "矢状面での進展側脛とZ軸が成す角度3" ,
                            "屈曲側膝の角度3" ,
                            "矢状面での軸足伸展角度3" ,
                            "前後足首のZ座標差におけるSpineBaseZ座標の位置3" ,
                            "つま先が外に向く3",
                            };

                            foreach(string title_one in title)
                            {
                                reader.ReadRow(row_next);

                                if (row_next[0] != title_one)
                                {
                                    LogOut.WriteLine(title_one, LogOut.LogLevel.Normal);
                                    return false;
                                }

                                double num_double;
                                decimal num_dec;
                                if (double.TryParse(row_next[1], out num_double) == false ||
                                    decimal.TryParse(row_next[1], out num_dec) == false)
                                {
                                    LogOut.WriteLine(title_one + "=" + row_next[1], LogOut.LogLevel.Normal);
                                    return false;
                                }

                            }
                        }

                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A missing score CSV passes exercise 8.
                return true;
            }

            return true;
        }

        /// <summary>
        /// Exercise 9 has no recording check and always passes.
        /// </summary>
        private static bool CheckRecordedTraing_09(string folder_path)
        {
            return true;
        }

        /// <summary>
        /// Exercise 10 likewise always passes without reading the folder.
        /// </summary>
        private static bool CheckRecordedTraing_10(string folder_path)
        {
            return true;
        }
    }
}
