/*
 * Turns recorded body frames into a JSON array of per-frame angle sets. For every pair of joints,
 * the vector from the lower-numbered joint to the higher one is compared with the same vector in
 * the previous frame through SphericalAngles.GetSphericalAngles, giving two floats per pair. One
 * ProcessBodyData overload reads frames from a body recording at stored byte offsets and picks one
 * body per frame; the other reads 25 joints per row from a CSV file. Both keep a copy of the last
 * frame in previousFrame. A frame written with no predecessor gets zero-filled pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.IO;
using Microsoft.Kinect;
using OpenTK;
using Newtonsoft.Json;

namespace DRABEVEL
{
    /// <summary>
    /// One JSON array element: the frame number and, for each first joint, the two angle values
    /// paired with each later joint.
    /// </summary>
    public class DeltaAngleInfo
    {
        public int Frame { get; set; }
        public List<List<float[]>> AngleList { get; set; }
    }
    class JSONHandler
    {
        #region Methods

        private static void SerializeObjectToFile(Object data, ref System.IO.StreamWriter jsonWriter)
        {
            String json = JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Writes one element per frame from startFrame to endFrame inclusive. numSide chooses
        /// whether ActiveBody1 or ActiveBody2 names the body, and listFilePosition_body_data holds
        /// each frame's byte offset in fs_body_data.
        /// </summary>
        public static void ProcessBodyData(string fileName, ref FileStream fs_body_data, ref List<Int64> listFilePosition_body_data, byte version_Play, Int64 startFrame, Int64 endFrame, byte numSide)
        {
            StreamWriter writer = new StreamWriter(fileName);

            List<IReadOnlyDictionary<JointType, Joint>> bodyJoints = new List<IReadOnlyDictionary<JointType, Joint>>();
            Dictionary<JointType, Vector3> currentFrame = new Dictionary<JointType, Vector3>();
            Dictionary<JointType, Vector3> previousFrame = null;

            // The range starts one frame early so that the earlier frame fills previousFrame. At
            // that index, which is not 0 and has no previous frame, CreateDeltaAngleInfo returns
            // null and nothing is written. Example: startFrame 10 reads frame 9 silently and
            // writes from 10 on; startFrame 0 writes frame 0 with zero pairs.
            if (startFrame > 0) startFrame--;

            writer.WriteLine("[");
            bool entryWritten = false;

            for (Int64 i = startFrame; i <= endFrame; i++)
            {
                currentFrame.Clear();

                Int64 colorFrameNumber = 0;
                Int64 irFrameNumber = 0;
                TimeSpan bodyLogTime = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 floorClipPlane;
                floorClipPlane = new Microsoft.Kinect.Vector4();
                UInt16 headerStreaming = 0;
                List<HandState> leftHandStates = new List<HandState>();
                List<HandState> rightHandStates = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> bodyOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                // An out-of-range index skips the seek, so that frame is read from wherever the
                // stream stands after the previous read.
                if ((i < listFilePosition_body_data.Count) && (i >= 0))
                {
                    fs_body_data.Seek(listFilePosition_body_data[(Int32)i], System.IO.SeekOrigin.Begin);
                }

                BodyFile.PlayFileGeneric_GetFrame(version_Play, fs_body_data, ref colorFrameNumber, ref irFrameNumber, ref bodyLogTime, ref floorClipPlane, ref headerStreaming, bodyJoints, leftHandStates, rightHandStates, bodyOrientations);

                short iBody = 0;
                if (numSide == (byte)1)
                {
                    // -2 (Distance in the context menu) asks findBodyMostClose for a body on each
                    // frame; any other value is used as an index.
                    if (MainWindow.ActiveBody1 == -2)
                    {
                        iBody = KinectDrive.findBodyMostClose(bodyJoints);
                    }
                    else
                    {
                        iBody = MainWindow.ActiveBody1;
                    }
                }
                else
                {
                    if (MainWindow.ActiveBody2 == -2)
                    {
                        iBody = KinectDrive.findBodyMostClose(bodyJoints);
                    }
                    else
                    {
                        iBody = MainWindow.ActiveBody2;
                    }
                }
                if (bodyJoints != null)
                {
                    // Negative selections such as -1 or -3, and indices past this frame's body
                    // count, both fall back to body 0.
                    if (iBody < 0) iBody = 0;
                    if (bodyJoints.Count <= iBody) iBody = 0;

                    // A frame with no bodies writes nothing and leaves previousFrame unchanged, so
                    // the next frame is compared with the last frame that had a body.
                    if (bodyJoints.Count > 0)
                    {
                        IReadOnlyDictionary < JointType, Joint> joints = bodyJoints[iBody];

                        DeltaAngleInfo deltaAngles = CreateDeltaAngleInfo(joints, i, currentFrame, previousFrame);

                        if (deltaAngles != null)
                        {
                            string json = JsonConvert.SerializeObject(deltaAngles, Formatting.Indented);

                            // A comma is written before every entry except the first one written,
                            // so skipped frames never leave a trailing comma.
                            if (entryWritten) writer.WriteLine(",");
                            writer.WriteLine(json);
                            entryWritten = true;
                        }
                        // A copy is needed because currentFrame is cleared and refilled on every
                        // iteration.
                        previousFrame = new Dictionary<JointType, Vector3>(currentFrame);
                    }
                }
            }
            writer.WriteLine("]");
            writer.Close();
            writer.Dispose();
            writer = null;
        }

        /// <summary>
        /// CSV overload: each nonempty row becomes one element, numbered by a counter that counts
        /// only nonempty rows, and a comma goes before every element but the first.
        /// </summary>
        public static void ProcessBodyData(string csvFileName, string jsonFileName)
        {
            StreamWriter streamWriter = new StreamWriter(jsonFileName);

            Dictionary<JointType, Vector3> currentFrame = new Dictionary<JointType, Vector3>();
            Dictionary<JointType, Vector3> previousFrame = null;

            streamWriter.WriteLine("[");

            using (CsvFileReader reader = new CsvFileReader(csvFileName))
            {
                CsvRow row = new CsvRow();
                // Column 0 is skipped. Joint k occupies columns 1 + 5k to 5 + 5k as name, tracking
                // state, x, y and z, so each row needs at least 126 columns for its 25 joints.
                int rowOffset = 1;
                int frameCounter = 0;
                while (reader.ReadRow(row))
                {
                    if (row.Count == 0)
                        continue;

                    if (frameCounter > 0)
                    {
                        streamWriter.WriteLine(",");
                    }

                    currentFrame.Clear();

                    for (int jointOffset = 0; jointOffset <= 24; ++jointOffset)
                    {
                        JointType jointType;

                        // If a name fails to parse, jointType keeps its default value, and the Add
                        // below throws once that key repeats.
                        Enum.TryParse(row[(jointOffset * 5) + rowOffset], out jointType);

                        bool isTracked = row[(jointOffset * 5) + 1 + rowOffset].Equals("Tracked");
                        // Single.Parse uses the current culture and throws on text that is not a
                        // number, which ends the conversion.
                        float x = Single.Parse(row[(jointOffset * 5) + 2 + rowOffset]);
                        float y = Single.Parse(row[(jointOffset * 5) + 3 + rowOffset]);
                        float z = Single.Parse(row[(jointOffset * 5) + 4 + rowOffset]);

                        currentFrame.Add(jointType, new Vector3(x, y, z));
                    }

                    // On the first row previousFrame is null, so every pair is written as two
                    // zeros.
                    List<List<float[]>> angleList = CreateCovarianceMatrixList(currentFrame, previousFrame);
                    DeltaAngleInfo deltaAngles = new DeltaAngleInfo { Frame = frameCounter, AngleList = angleList };

                    String json = JsonConvert.SerializeObject(deltaAngles, Formatting.Indented);

                    streamWriter.WriteLine(json);

                    previousFrame = new Dictionary<JointType, Vector3>(currentFrame);
                    frameCounter++;
                }

            }
            streamWriter.WriteLine("]");
            streamWriter.Close();
            streamWriter.Dispose();
            streamWriter = null;
        }

        /// <summary>
        /// Copies every joint position into currentFrame, which the caller must have cleared
        /// because Add throws on a key that is already present. Returns null only when there is no
        /// previous frame and numFrame is not 0.
        /// </summary>
        public static DeltaAngleInfo CreateDeltaAngleInfo(IReadOnlyDictionary<JointType, Microsoft.Kinect.Joint> joints, long numFrame, Dictionary<JointType, Vector3> currentFrame,  Dictionary<JointType, Vector3>  previousFrame)
        {
            for (int i = 0; i < joints.Count; i++)
            {
                JointType j = joints.Keys.ElementAt(i);
                Joint joint = joints.Values.ElementAt(i);
                
                currentFrame.Add(j, new Vector3(joint.Position.X, joint.Position.Y, joint.Position.Z));
            }

            // With no previous frame, only frame 0 is let through; it gets the zero-filled shape.
            if ((previousFrame != null) || ((previousFrame == null) && (numFrame == 0)))
            {
                List<List<float[]>> angleList = CreateCovarianceMatrixList(currentFrame, previousFrame);

                DeltaAngleInfo deltaAngles = new DeltaAngleInfo();

                deltaAngles.Frame = (int)numFrame;
                deltaAngles.AngleList = angleList;
                return deltaAngles;
            }
            return null;
        }

        /// <summary>
        /// Builds a triangle: row i lists the pairs (i, j) for j from size - 1 down to i + 1, so
        /// row i has size - 1 - i entries. Example: size 3 gives row 0 = (0,2), (0,1) and row 1 =
        /// (1,2). With 25 joints that is 24 rows and 300 pairs.
        /// </summary>
        public static List<List<float[]>> CreateCovarianceMatrixList(Dictionary<JointType, Vector3> currentFrame, Dictionary<JointType, Vector3> previousFrame)
        {
            int size = currentFrame.Count;

            List<List<float[]>> angleList = new List<List<float[]>>();

            int startIndex = 0;

            for (int i = 0; i < size - 1; i++)
            {
                List<float[]> newList = new List<float[]>();

                // The last value of j equals i and is skipped by the test below, so each row
                // actually ends at i + 1.
                for (int j = (size - 1); j >= startIndex; j--)
                {
                    if (i != j)
                    {
                        // Without a previous frame each pair gets two zeros, which keeps this
                        // frame's shape the same as that of later frames.
                        if (previousFrame == null)
                        {
                            newList.Add(new float[2]);
                        }
                        else
                        {
                            // Joints are looked up by casting the index to JointType, so both
                            // frames need keys 0 to size - 1; a missing key throws
                            // KeyNotFoundException.
                            Vector3 newFirstPoint = currentFrame[(JointType)i];
                            Vector3 newSecondPoint = currentFrame[(JointType)j];

                            Vector3 oldFirstPoint = previousFrame[(JointType)i];
                            Vector3 oldSecondPoint = previousFrame[(JointType)j];

                            // Each bone vector runs from joint i to joint j in its own frame, and
                            // the pair's two values come from comparing the current vector with
                            // the previous one.
                            Vector3 currentBone = new Vector3(newSecondPoint.X, newSecondPoint.Y, newSecondPoint.Z) -
                                                    new Vector3(newFirstPoint.X, newFirstPoint.Y, newFirstPoint.Z);

                            Vector3 previousBone = new Vector3(oldSecondPoint.X, oldSecondPoint.Y, oldSecondPoint.Z) -
                                                    new Vector3(oldFirstPoint.X, oldFirstPoint.Y, oldFirstPoint.Z);

                            Vector2 angleObject = SphericalAngles.GetSphericalAngles(currentBone, previousBone);
                            newList.Add(new float[] { angleObject.X, angleObject.Y });
                        }
                    }
                }

                angleList.Add(newList);

                startIndex += 1;
            }
            return angleList;
        }
        #endregion

    }
}
