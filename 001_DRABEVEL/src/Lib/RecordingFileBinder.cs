using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace DRABEVEL.Lib
{
    /// <summary>
    /// A take's folder may come from another machine, so its BinaryFormatter files (body, colour,
    /// depth, IR, marker and mapping) are read through this binder. The formatter asks it for
    /// each type in the stream; a name made only of the types below is left to the formatter to
    /// resolve as before, and any other name throws before an object of that type is built.
    /// </summary>
    sealed class RecordingFileBinder : SerializationBinder
    {
        /// <summary>
        /// What BodyFile and File_Mapping write into those files: boxed numbers, the camera's value
        /// types, marker points and lines, and the collections that hold them (a Dictionary also
        /// stores its key comparer). Arrays need no entry.
        /// </summary>
        static readonly string[] allowedTypes =
        {
            "System.Byte", "System.Int32", "System.UInt16", "System.Int64", "System.TimeSpan",
            "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.EnumEqualityComparer`1",
            "Microsoft.Kinect.JointType", "Microsoft.Kinect.Joint", "Microsoft.Kinect.CameraSpacePoint",
            "Microsoft.Kinect.TrackingState", "Microsoft.Kinect.JointOrientation", "Microsoft.Kinect.Vector4",
            "Microsoft.Kinect.HandState", "Microsoft.Kinect.ColorSpacePoint", "Microsoft.Kinect.DepthSpacePoint",
            "Microsoft.Kinect.PointF", "DRABEVEL.HpgPoint", "DRABEVEL.HpgLine",
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Each assembly name runs from a comma to the next bracket. Without them, the brackets
            // split the name into the type's own name and those of its generic arguments, and an
            // array's [] leaves only empty parts.
            if (Regex.Replace(typeName, @",[^\[\]]*", "").Split('[', ']').All(n => n.Length == 0 || allowedTypes.Contains(n)))
            {
                return null;
            }
            throw new SerializationException("Unexpected type in a recording file: " + typeName);
        }
    }
}
