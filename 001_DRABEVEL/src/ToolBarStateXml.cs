/*
 * Keeps a set of on/off flags and two byte values, grouped into color, 3D and depth families, and
 * saves them to an XML file or loads them from one. XmlSerializer reads and writes only through
 * the public properties, and each property just wraps one private field. Deserialize creates a new
 * instance first, so any element missing from the file keeps that field's initializer value.
 */
using System;

namespace DRABEVEL {
    [Serializable]
    public class ToolBarStateXml {
        /// <summary>
        /// Initializers set the defaults for new instances and for loaded files that lack the
        /// element: Bone and Kagami start true in every family, and the others start false.
        /// </summary>
        private bool color_Bone = true;
        private bool color_Kagami = true;
        /// <summary>
        /// This is a byte rather than a flag and starts at 1, so it can hold any value from 0 to
        /// 255.
        /// </summary>
        private byte _3D_Bone = 1;
        private bool _3D_Kagami = true;
        private bool color_Guide_line;
        private bool color_Protractor;
        private bool color_Marker;
        private bool color_PrivacyModo;
        private bool _3D_Guide_line;
        private bool _3D_Protractor;
        private bool _3D_Marker;
        /// <summary>
        /// Starts at 0, the byte default, because it has no initializer.
        /// </summary>
        private byte _3DDepth3D;
        private bool depth_Bone = true;
        private bool depth_Kagami = true;
        private bool depth_Guide_line;
        private bool depth_Protractor;
        private bool depth_Marker;
        /// <summary>
        /// Writes c as XML to file, creating the file or overwriting it. The serializer is built
        /// from c's runtime type, so a null c throws before the file is touched.
        /// </summary>
        public static void Serialize(string file, ToolBarStateXml c) {
            var s = new System.Xml.Serialization.XmlSerializer(c.GetType());
            var sw = System.IO.File.CreateText(file);
            s.Serialize(sw, c);
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Returns a new instance filled from the XML in file. The cast assumes the root element
        /// matches this type, otherwise XmlSerializer throws.
        /// </summary>
        public static ToolBarStateXml Deserialize(string file) {
            var s = new System.Xml.Serialization.XmlSerializer(typeof(ToolBarStateXml));
            var sr = System.IO.File.OpenText(file);
            var ret = (ToolBarStateXml)s.Deserialize(sr);
            sr.Close();
            return ret;
        }
        public bool Color_Bone {
            get {
                return color_Bone;
            }

            set {
                color_Bone = value;
            }
        }
        
        public bool Color_Kagami {
            get {
                return color_Kagami;
            }

            set {
                color_Kagami = value;
            }
        }
        
        public bool Color_Guide_line {
            get {
                return color_Guide_line;
            }

            set {
                color_Guide_line = value;
            }
        }
        
        public bool Color_Protractor {
            get {
                return color_Protractor;
            }

            set {
                color_Protractor = value;
            }
        }
        
        public bool Color_Marker {
            get {
                return color_Marker;
            }

            set {
                color_Marker = value;
            }
        }

        public bool Color_PrivacyModo {
            get {
                return color_PrivacyModo;
            }

            set {
                color_PrivacyModo = value;
            }
        }
        /// <summary>
        /// Exposed as a byte, so the XML holds a number here, not true or false.
        /// </summary>
        public byte P3D_Bone {
            get {
                return _3D_Bone;
            }

            set {
                _3D_Bone = value;
            }
        }
        
        public bool P3D_Kagami {
            get {
                return _3D_Kagami;
            }

            set {
                _3D_Kagami = value;
            }
        }

        public bool P3D_Guide_line {
            get {
                return _3D_Guide_line;
            }

            set {
                _3D_Guide_line = value;
            }
        }

        public bool P3D_Protractor {
            get {
                return _3D_Protractor;
            }

            set {
                _3D_Protractor = value;
            }
        }
        public bool P3D_Marker {
            get {
                return _3D_Marker;
            }

            set {
                _3D_Marker = value;
            }
        }

        /// <summary>
        /// Carries the second byte value, which has no initializer and so defaults to 0.
        /// </summary>
        public byte P3DDepth3D {
            get {
                return _3DDepth3D;
            }

            set {
                _3DDepth3D = value;
            }
        }
        public bool Depth_Bone {
            get {
                return depth_Bone;
            }

            set {
                depth_Bone = value;
            }
        }

        public bool Depth_Kagami {
            get {
                return depth_Kagami;
            }

            set {
                depth_Kagami = value;
            }
        }

        public bool Depth_Guide_line {
            get {
                return depth_Guide_line;
            }

            set {
                depth_Guide_line = value;
            }
        }

        public bool Depth_Protractor {
            get {
                return depth_Protractor;
            }

            set {
                depth_Protractor = value;
            }
        }
        public bool Depth_Marker {
            get {
                return depth_Marker;
            }

            set {
                depth_Marker = value;
            }
        }
    }
}
