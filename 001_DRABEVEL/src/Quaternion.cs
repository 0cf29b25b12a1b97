/*
 * Converts rotation quaternions, taken as OpenTK or Kinect four-component vectors, into yaw, pitch
 * and roll in radians, and holds those angles in small classes that convert between radians and
 * degrees. ToEuler builds a 3×3 rotation matrix from the quaternion, reads the three angles out of
 * it with the formulas for the requested Euler order, and copies that order's angles into the
 * result. The Kinect overloads only copy X, Y, Z and W into an OpenTK vector and hand it to
 * ToEuler, with YawPichRoll as the default order. ToEuler_Relative takes two Kinect quaternions,
 * composes the second rotation with the inverse of the first, extracts angles from that relative
 * rotation in several ways and writes them to the console in degrees.
 */
namespace DRABEVEL {
    using System;

    using OpenTK;

    using static System.Math;


    /// <summary>
    /// My look at Quaternions
    /// http://stackoverflow.com/questions/12088610/conversion-between-euler-quaternion-like-in-unity3d-engine
    /// https://social.msdn.microsoft.com/Forums/windowsdesktop/en-US/7ba11a8a-87eb-4393-bbf2-dd9238e12083/conversion-of-kinects-system-walljoint-quaternion-to-eulerangles-and-vice-versa?forum=kinectv2sdk
    /// </summary>
    internal class Quaternion {

        /// <summary>
        /// Represents a rotation in Euler angles
        /// In degrees
        /// </summary>
        public class EulerDegrees {

            public double Yaw {
                get;
                set;
            }

            public double Pitch {
                get;
                set;
            }

            public double Roll {
                get;
                set;
            }


            /// <summary>
            /// Multiplies each angle by π/180 and returns a new object, leaving this one unchanged;
            /// for example, a yaw of 90 degrees becomes about 1.5708 radians.
            /// </summary>
            public EulerRadians ToRadians() {
                EulerRadians r = new EulerRadians();
                double f = (Math.PI / 180.0);
                r.Yaw = this.Yaw * f;
                r.Pitch = this.Pitch * f;
                r.Roll = this.Roll * f;
                return r;
            }
        }

        /// <summary>
        /// Represents a rotation in Euler angles
        /// In radians
        /// </summary>
        public class EulerRadians {

            public double Yaw {
                get;
                set;
            }

            public double Pitch {
                get;
                set;
            }

            public double Roll {
                get;
                set;
            }

            /// <summary>
            /// Multiplies each angle by 180/π into a new object; for example, a roll of π radians
            /// becomes 180 degrees.
            /// </summary>
            public EulerDegrees ToDegrees() {
                EulerDegrees r = new EulerDegrees();
                double f = (180.0 / Math.PI);
                r.Yaw = this.Yaw * f;
                r.Pitch = this.Pitch * f;
                r.Roll = this.Roll * f;
                return r;
            }
        }


        /// <summary>
        /// The order which the euler angles are returned in
        /// Yaw (or heading) about the vertical axis
        /// Pitch (or attitude) about the side-to-side horizontal axis (through the origin of the new coordinate system but parallel to the horizontal axis in the original coordinate system)
        /// Roll (or bank) about the front-to-back horizontal axis
        /// </summary>
        public enum EulerOrder {
            /// <summary>
            /// Each name gives the three rotations in order. In ToEuler, the middle angle of every
            /// order is the one taken by arcsine, so it stays within -π/2..π/2, while the outer two
            /// come from Atan2 and can span -π..π.
            /// </summary>
            YawPichRoll,
            PichYawRoll,
            PichRollYaw,
            RollPichYaw,
            RollYawPich,
            YawRollPich
        };


        /// <summary>
        /// Converts from a quaternion to Euler angles
        /// </summary>
        public static EulerRadians ToEuler(Vector4 quaternion, EulerOrder eulerOrder) {
            // When this is true, all six order branches below are computed; the switch at the end
            // still copies only the set that matches eulerOrder.
            bool convert_all = false;

        // result - Euler angles
            EulerRadians result = new EulerRadians();

            // The vector's X, Y, Z and W are passed in that order, so the caller's W must be the
            // scalar part.
            OpenTK.Quaternion q = new OpenTK.Quaternion(quaternion.X, quaternion.Y, quaternion.Z, quaternion.W);

        // Matrix
            Matrix3 matrix = Matrix3.CreateFromQuaternion(q);


    // YawPichRoll

            double yaw = 0;
            double pitch = 0; 
            double roll = 0; 


            // Asin needs an argument in [-1, 1], and ±1 is the gimbal-lock pose where the outer
            // two angles cannot be told apart. There, yaw is fixed at 0 and roll absorbs the
            // combined turn. For the identity quaternion (0, 0, 0, 1), the matrix is the identity,
            // M12 = 0, and all three angles come out 0.
            if (convert_all || eulerOrder == EulerOrder.YawPichRoll)
            {
                // TWO POSSIBLE ANSWERS
                if (matrix.M12 < 1) {
                    if (matrix.M12 > -1) {
                        pitch = Math.Asin(-matrix.M12);
                        roll = Math.Atan2(matrix.M32, matrix.M22);
                        yaw = Math.Atan2(matrix.M13, matrix.M11);
                    } else {
                        // M12 ≤ -1 means asin(-M12) would be asin(1), so pitch is set straight to
                        // +π/2.
                        pitch = Math.PI / 2;
                        roll = -Math.Atan2(-matrix.M31, matrix.M33);
                        yaw = 0;
                    }
                } else {
                    // M12 ≥ 1 gives pitch -π/2, the value asin(-1) would return; this also catches
                    // float rounding just above 1.
                    pitch = -Math.PI / 2;
                    roll = Math.Atan2(-matrix.M31, matrix.M33);
                    yaw = 0;
                }
            }


    // ---------------------------------------------

            double yaw2 = 0;
            double pitch2 = 0;
            double roll2 = 0;

            // Same scheme with the middle angle yaw taken from M13; M13 at or beyond ±1 sets yaw2
            // to ±π/2 with pitch2 = 0.
            if (convert_all || eulerOrder == EulerOrder.PichYawRoll) {
                // TWO POSSIBLE ANSWERS
                if (matrix.M13 < 1) {
                    if (matrix.M13 > -1) {
                        yaw2 = Math.Asin(matrix.M13);
                        roll2 = Math.Atan2(-matrix.M23, matrix.M33);
                        pitch2 = Math.Atan2(-matrix.M12, matrix.M11);
                    } else {
                        yaw2 = -Math.PI / 2;
                        roll2 = -Math.Atan2(matrix.M21, matrix.M22);
                        pitch2 = 0;
                    }
                } else {
                    yaw2 = Math.PI / 2;
                    roll2 = Math.Atan2(matrix.M21, matrix.M22);
                    pitch2 = 0;
                }
            }

    // ---------------------------------------------

            double yaw3 = 0;
            double pitch3 = 0;
            double roll3 = 0;

            // Roll is the middle angle here, from -M23, so M23 ≥ 1 gives roll3 = -π/2 and yaw3
            // carries the remaining rotation.
            if (convert_all || eulerOrder == EulerOrder.PichRollYaw) {
                // TWO POSSIBLE ANSWERS
                if (matrix.M23 < 1) {
                    if (matrix.M23 > -1) {
                        roll3 = Math.Asin(-matrix.M23);
                        yaw3 = Math.Atan2(matrix.M13, matrix.M33);
                        pitch3 = Math.Atan2(matrix.M21, matrix.M22);
                    } else {
                        roll3 = Math.PI / 2;
                        yaw3 = -Math.Atan2(-matrix.M12, matrix.M11);
                        pitch3 = 0;
                    }
                } else {
                    roll3 = -Math.PI / 2;
                    yaw3 = Math.Atan2(-matrix.M12, matrix.M11);
                    pitch3 = 0;
                }
            }

        // ---------------------------------------------

            double yaw4 = 0;
            double pitch4 = 0;
            double roll4 = 0;

            // Pitch is the middle angle, from M21; at M21 ≥ 1 pitch4 is +π/2 and roll4 is fixed at
            // 0.
            if (convert_all || eulerOrder == EulerOrder.RollPichYaw) {
                // TWO POSSIBLE ANSWERS
                if (matrix.M21 < 1) {
                    if (matrix.M21 > -1) {
                        pitch4 = Math.Asin(matrix.M21);
                        yaw4 = Math.Atan2(-matrix.M31, matrix.M11);
                        roll4 = Math.Atan2(-matrix.M23, matrix.M22);
                    } else {
                        pitch4 = -Math.PI / 2;
                        yaw4 = -Math.Atan2(matrix.M32, matrix.M33);
                        roll4 = 0;
                    }
                } else {
                    pitch4 = Math.PI / 2;
                    yaw4 = Math.Atan2(matrix.M32, matrix.M33);
                    roll4 = 0;
                }
            }

            // ---------------------------------------------

            double yaw5 = 0;
            double pitch5 = 0;
            double roll5 = 0;

            // Yaw is the middle angle, from -M31, so the sign flips: M31 ≥ 1 gives yaw5 = -π/2.
            if (convert_all || eulerOrder == EulerOrder.RollYawPich) {
                // TWO POSSIBLE ANSWERS
                if (matrix.M31 < 1) {
                    if (matrix.M31 > -1) {
                        yaw5 = Math.Asin(-matrix.M31);
                        pitch5 = Math.Atan2(matrix.M21, matrix.M11);
                        roll5 = Math.Atan2(matrix.M32, matrix.M33);
                    } else {
                        yaw5 = Math.PI / 2;
                        pitch5 = -Math.Atan2(-matrix.M23, matrix.M22);
                        roll5 = 0;
                    }
                } else {
                    yaw5 = -Math.PI / 2;
                    pitch5 = Math.Atan2(-matrix.M23, matrix.M22);
                    roll5 = 0;
                }
            }


            // ---------------------------------------------

            double yaw6 = 0;
            double pitch6 = 0;
            double roll6 = 0;

            // Roll is the middle angle, from M32; at the limits pitch6 takes the combined turn and
            // yaw6 is 0.
            if (convert_all || eulerOrder == EulerOrder.YawRollPich) {
                // TWO POSSIBLE ANSWERS
                if (matrix.M32 < 1) {
                    if (matrix.M32 > -1) {
                        roll6 = Math.Asin(matrix.M32);
                        pitch6 = Math.Atan2(-matrix.M12, matrix.M22);
                        yaw6 = Math.Atan2(-matrix.M31, matrix.M33);
                    } else {
                        roll6 = -Math.PI / 2;
                        pitch6 = -Math.Atan2(matrix.M13, matrix.M11);
                        yaw6 = 0;
                    }
                } else {
                    roll6 = Math.PI / 2;
                    pitch6 = Math.Atan2(matrix.M13, matrix.M11);
                    yaw6 = 0;
                }
            }


            // Only the set of angles for the requested order reaches the result. An enum value
            // outside these six cases leaves all three angles at their default of 0.
            switch (eulerOrder) {
                case EulerOrder.YawPichRoll:
                    result.Yaw = yaw;
                    result.Pitch = pitch;
                    result.Roll = roll;
                    break;

                case EulerOrder.PichYawRoll:
                    result.Yaw = yaw2;
                    result.Pitch = pitch2;
                    result.Roll = roll2;
                    break;

                case EulerOrder.PichRollYaw:
                    result.Yaw = yaw3;
                    result.Pitch = pitch3;
                    result.Roll = roll3;
                    break;

                case EulerOrder.RollPichYaw:
                    result.Yaw = yaw4;
                    result.Pitch = pitch4;
                    result.Roll = roll4;
                    break;

                case EulerOrder.RollYawPich:
                    result.Yaw = yaw5;
                    result.Pitch = pitch5;
                    result.Roll = roll5;
                    break;

                case EulerOrder.YawRollPich:
                    result.Yaw = yaw6;
                    result.Pitch = pitch6;
                    result.Roll = roll6;
                    break;

            }
            return result;
        }


        /// <summary>
        /// Uses the YawPichRoll order.
        /// </summary>
        public static EulerRadians ToEuler(Microsoft.Kinect.Vector4 quaternion) {
            return ToEuler(quaternion, EulerOrder.YawPichRoll);
        }

        public static EulerRadians ToEuler(Microsoft.Kinect.Vector4 quaternion, EulerOrder eulerOrder) {
            // Copies the Kinect vector component by component into an OpenTK Vector4, keeping W as
            // the fourth value.
            return ToEuler((new Vector4(quaternion.X, quaternion.Y, quaternion.Z, quaternion.W)), eulerOrder);
        }

        public static EulerRadians ToEuler_Relative(Microsoft.Kinect.Vector4 quaternion1, Microsoft.Kinect.Vector4 quaternion2) {
            // The angles are printed to the console below rather than stored in this object.
            EulerRadians result = new EulerRadians();
            OpenTK.Quaternion q1 = new OpenTK.Quaternion(quaternion1.X, quaternion1.Y, quaternion1.Z, quaternion1.W);
            OpenTK.Quaternion q2 = new OpenTK.Quaternion(quaternion2.X, quaternion2.Y, quaternion2.Z, quaternion2.W);
            // m1 is the rotation matrix of the first quaternion; it is inverted in place further
            // down, so it is rebuilt before the heading/attitude/bank section.
            Matrix3 m1 = Matrix3.CreateFromQuaternion(q1);
            // method 1
            double alpha = Math.Asin(m1.M13);
            // Acos only returns values in [0, π], and the ratio exceeds ±1 if cos(alpha) is near
            // 0, in which case Math.Acos yields NaN.
            double beta = Math.Acos(m1.M11 / Math.Cos(alpha));
            double gamma = Math.Asin(m1.M12 / -Math.Cos(alpha));
            // Method 2
            beta = gamma;
            double phi = Math.Acos(m1.M33 / Math.Cos(alpha));
            double theta = Math.Asin(-(m1.M23 / Math.Cos(alpha)));
            // Method 3
            phi = theta;
            double psi = Math.Acos(m1.M11);
            // Atan2 keeps the sign of both entries, so phi spans -π..π, unlike the Acos value it
            // replaces.
            phi = Math.Atan2(-m1.M23, m1.M33);
            beta = Math.Atan2(-m1.M12, m1.M11);

            // Quarternion 2
            m1.Invert();
            Matrix3 m2 = Matrix3.CreateFromQuaternion (q2);

            // Same extraction for the second quaternion, with a2 from M13; the Atan2 values of b2
            // and d2 are the ones R4 uses.
            double a2 = Math.Asin(m2.M13);
            double b2 = Math.Acos(m2.M11 / Math.Cos(a2));
            double d2 = Math.Acos(m2.M33 / Math.Cos(a2));
            d2 = Math.Atan2(-m2.M23, m2.M33);
            b2 = Math.Atan2(-m2.M12, m2.M11);
            double psi2 = Math.Acos(m2.M11);


            // relative
            Matrix3 m_r = m2 * m1;

            // Each following group takes one entry by arcsine as the middle angle and then
            // recovers the other two by Acos of an entry divided by its cosine. These values stay
            // in [0, π] and lose their sign.
            double alpha_r = Math.Asin(-m_r.M12);
            double beta_r = Math.Acos(m_r.M11 / Math.Cos(alpha_r));
            double gama_r = Math.Acos(m_r.M22 / Math.Cos(alpha_r));

            double a_r = Math.Asin(m_r.M13);
            double b_r = Math.Acos(m_r.M11 / Math.Cos(a_r));
            double c_r = Math.Acos(m_r.M33 / Math.Cos(a_r));

            double a_r2 = Math.Asin(-m_r.M23);
            double c_r2 = Math.Acos(m_r.M33 / Math.Cos(a_r2));
            double d_r2 = Math.Acos(m_r.M22 / Math.Cos(a_r2));

            double e_r2 = Math.Asin(m_r.M21);
            double d_r3 = Math.Acos(m_r.M22 / Math.Cos(e_r2));
            double ep_r = Math.Acos(m_r.M11 / Math.Cos(e_r2));

            double e_r4 = Math.Asin(-m_r.M31);
            double ep_r2 = Math.Acos(m_r.M11 / Math.Cos(e_r4));
            double f_r2 = Math.Acos(m_r.M33 / Math.Cos(e_r4));

            double f_r3 = Math.Asin(m_r.M32);
            double d_r4 = Math.Acos(m_r.M22 / Math.Cos(f_r3));
            double f_r4 = Math.Acos(m_r.M33 / Math.Cos(f_r3));



            // Each line converts radians to degrees with *180/π; for example 0.5236 radians prints
            // as about 30.
            Console.WriteLine(string.Format("1- Yaw Pich Roll： Yaw: {0} - Pich: {1}  - Roll: {2}", (beta_r * 180) / Math.PI, (alpha_r * 180) / Math.PI, (gama_r * 180) / Math.PI));
            Console.WriteLine(string.Format("2- Pich Yaw Roll： Yaw: {0} - Pich: {1}  - Roll: {2}", (a_r * 180) / Math.PI, (b_r * 180) / Math.PI, (c_r * 180) / Math.PI));

            
            Console.WriteLine(string.Format("3- Pich Roll Yaw： Yaw: {0} - Pich: {1}  - Roll: {2}", (c_r2 * 180) / Math.PI, (d_r2 * 180) / Math.PI, (a_r2 * 180) / Math.PI));
            Console.WriteLine(string.Format("4- Roll Pich Yaw： Yaw: {0} - Pich: {1}  - Roll: {2}", (ep_r  * 180) / Math.PI, (e_r2 * 180) / Math.PI, (d_r3 * 180) / Math.PI));


            Console.WriteLine(string.Format("5- Roll Yaw Pich： Yaw: {0} - Pich: {1}  - Roll: {2}", (e_r4 * 180) / Math.PI, (ep_r2 * 180) / Math.PI, (f_r2 * 180) / Math.PI));
            Console.WriteLine(string.Format("6- Yaw Roll Pich： Yaw: {0} - Pich: {1}  - Roll: {2}", (f_r4 * 180) / Math.PI, (d_r4 * 180) / Math.PI, (f_r3 * 180) / Math.PI));


            // Rebuilt because m1 was inverted in place above; the attitude, heading and bank read
            // from it are then overwritten by the quaternion formulas below.
            m1 = Matrix3.CreateFromQuaternion(q1);
            double attitude = Math.Asin(-m1.M12);
            double heading = Math.Acos(m1.M11 / Math.Cos(attitude));
            double bank = Math.Acos(m1.M22 / Math.Cos(attitude));
            bank = -bank;

            double sqx = quaternion1.X * quaternion1.X;
            double sqy = quaternion1.Y * quaternion1.Y;
            double sqz = quaternion1.Z * quaternion1.Z;
            double sqw = quaternion1.W * quaternion1.W;

            // unit is the squared length of the quaternion, 1 for a unit quaternion. Dividing by
            // it and scaling the thresholds with it lets the formulas accept quaternions that are
            // not normalized.
            double unit = sqx + sqy + sqz + sqw;

            // t is half the sine of the attitude angle scaled by unit. Past ±0.499·unit the pose
            // is treated as a pole, with heading = ±2·atan2(X, W) and bank = 0. For example, (0,
            // 0, √0.5, √0.5) gives t = 0.5 and takes the first branch with attitude π/2.
            double t = quaternion1.X * quaternion1.Y + quaternion1.Z * quaternion1.W;

            if (t > 0.499 * unit) {
                heading = 2 * Math.Atan2(quaternion1.X, quaternion1.W);
                attitude = Math.PI / 2;
                bank = 0;
            } else if (t < -0.499 * unit) {
                heading = -2 * Math.Atan2(quaternion1.X, quaternion1.W);
                attitude = -Math.PI / 2;
                bank = 0;
            } else {
                // Away from the poles, heading and bank come from Atan2 of quaternion products and
                // attitude from asin(2t/unit). The identity quaternion gives 0 for all three.
                heading = Math.Atan2(2 * quaternion1.Y * quaternion1.W - 2 * quaternion1.X * quaternion1.Z, sqx - sqy - sqz + sqw);
                attitude = Math.Asin(2 * t / unit);
                bank = Math.Atan2(2 * quaternion1.X * quaternion1.W - 2 * quaternion1.Y * quaternion1.Z, -sqx + sqy - sqz + sqw);
            }

            // All three angles are negated before R1 is built from them, so R1 holds the rotation
            // for the negated angles.
            heading = -heading;
            attitude = -attitude;
            bank = -bank;

            // rotation matrix 1
            Matrix3 R1 = new Matrix3((float)(Cos(attitude) * Cos(heading)), (float)(-Sin(attitude)), (float)(Cos(attitude) * Sin(heading))
                                    , (float)(Sin(bank) * Sin(heading) + Cos(bank) * Cos(heading) * Sin(attitude)), (float)(Cos(bank) * Cos(attitude)), (float)(Cos(bank) * Sin(attitude) * Sin(heading) - Cos(heading) * Sin(bank))
                                    , (float)(Cos(heading) * Sin(bank) * Sin(attitude) - Cos(bank) * Sin(heading)), (float)(Cos(attitude) * Sin(bank)), (float)(Cos(bank) * Cos(heading) + Sin(bank) * Sin(attitude) * Sin(heading)));
       
            // R2 rebuilds a matrix from alpha, beta and phi with sin(alpha) at M13, the same
            // layout the asin(M13) extraction at the start reads from.
            Matrix3 R2 = new Matrix3((float)(Cos(alpha) * Cos(beta)), (float)(-Cos(alpha) * Sin(beta)), (float)Sin(alpha),
                                        (float)(Cos(beta) * Sin(phi) * Sin(alpha) + Cos(phi) * Sin(beta)), (float)(Cos(phi) * Cos(beta) - Sin(phi) * Sin(alpha) * Sin(beta)), (float)(-Sin(phi) * Cos(alpha)),
                                        (float)(Sin(phi) * Sin(beta) - Cos(phi) * Cos(beta) * Sin(alpha)), (float)(Cos(phi) * Sin(alpha) * Sin(beta) + Cos(beta) * Sin(phi)), (float)(Cos(phi) * Cos(alpha)));

            // Quarternion 2
            m2 = Matrix3.CreateFromQuaternion(q2);

            // Repeats the heading/attitude/bank derivation and negation for the second quaternion
            // to build R3.
            sqx = quaternion2.X * quaternion2.X;
            sqy = quaternion2.Y * quaternion2.Y;
            sqz = quaternion2.Z * quaternion2.Z;
            sqw = quaternion2.W * quaternion2.W;

            unit = sqx + sqy + sqz + sqw;

            t = quaternion2.X * quaternion2.Y + quaternion2.Z * quaternion2.W;

            if (t > 0.499 * unit) {
                heading = 2 * Math.Atan2(quaternion2.X, quaternion2.W);
                attitude = Math.PI / 2;
                bank = 0;
            } else if (t < -0.499 * unit) {
                heading = -2 * Math.Atan2(quaternion2.X, quaternion2.W);
                attitude = -Math.PI / 2;
                bank = 0;
            } else {
                heading = Math.Atan2(2 * quaternion2.Y * quaternion2.W - 2 * quaternion2.X * quaternion2.Z, sqx - sqy - sqz + sqw);
                attitude = Math.Asin(2 * t / unit);
                bank = Math.Atan2(2 * quaternion2.X * quaternion2.W - 2 * quaternion2.Y * quaternion2.Z, -sqx + sqy - sqz + sqw);
            }

            heading = -heading;
            attitude = -attitude;
            bank = -bank;

            Matrix3 R3 = new Matrix3((float)(Cos(attitude) * Cos(heading)), (float)(-Sin(attitude)), (float)(Cos(attitude) * Sin(heading))
                                    , (float)(Sin(bank) * Sin(heading) + Cos(bank) * Cos(heading) * Sin(attitude)), (float)(Cos(bank) * Cos(attitude)), (float)(Cos(bank) * Sin(attitude) * Sin(heading) - Cos(heading) * Sin(bank))
                                    , (float)(Cos(heading) * Sin(bank) * Sin(attitude) - Cos(bank) * Sin(heading)), (float)(Cos(attitude) * Sin(bank)), (float)(Cos(bank) * Cos(heading) + Sin(bank) * Sin(attitude) * Sin(heading)));

            // R4 is the second quaternion's counterpart of R2, built from a2, b2 and d2.
            Matrix3 R4 = new Matrix3((float)(Cos(a2) * Cos(b2)), (float)(-Cos(a2) * Sin(b2)), (float)Sin(a2),
                                        (float)(Cos(b2) * Sin(d2) * Sin(a2) + Cos(d2) * Sin(b2)), (float)(Cos(d2) * Cos(b2) - Sin(d2) * Sin(a2) * Sin(b2)), (float)(-Sin(d2) * Cos(a2)),
                                        (float)(Sin(d2) * Sin(b2) - Cos(d2) * Cos(b2) * Sin(a2)), (float)(Cos(d2) * Sin(a2) * Sin(b2) + Cos(b2) * Sin(d2)), (float)(Cos(d2) * Cos(a2)));

            // Inverse
            float determina2 = R1.Determinant;

            // The determinant is expanded by hand with the rule of Sarrus; for a rotation matrix
            // it is close to 1.
            float determinant2 = R1.M11 * R1.M22 * R1.M33 + R1.M31 * R1.M12 * R1.M23 + R1.M13 * R1.M21 * R1.M32 - R1.M31 * R1.M22 * R1.M13 - R1.M11 * R1.M32 * R1.M23 - R1.M33 * R1.M12 * R1.M21;

                // The inverse is the adjugate divided by the determinant. It must be built before
                // R1.Invert below, because it reads R1's original entries. A zero determinant
                // gives infinities or NaN here, since float division does not throw.
                Matrix3 InverseOne = new Matrix3((R1.M22 * R1.M33 - R1.M23 * R1.M32) / determinant2, -(R1.M12 * R1.M33 - R1.M32 * R1.M13) / determinant2, (R1.M12 * R1.M23 - R1.M22 * R1.M13) / determinant2,
                                             -(R1.M21 * R1.M33 - R1.M31 * R1.M23) / determinant2, (R1.M11 * R1.M33 - R1.M31 * R1.M13) / determinant2, -(R1.M11 * R1.M23 - R1.M21 * R1.M13) / determinant2,
                                               (R1.M21 * R1.M32 - R1.M31 * R1.M22) / determinant2, -(R1.M11 * R1.M32 - R1.M31 * R1.M12) / determinant2, (R1.M11 * R1.M22 - R1.M21 * R1.M12) / determinant2);

            // After this call R1 holds its own inverse, computed by OpenTK, so the products below
            // use R1⁻¹.
            R1.Invert();


            // Only the entries of R3·R1⁻¹ that the extractions need are formed: (1,1), (1,2),
            // (2,2), (1,3) and (3,3), each as a row of R3 times a column of R1⁻¹.
            float inver211 = R3.M11 * R1.M11 + R3.M12 * R1.M21 + R3.M13 * R1.M31;
            float inver212 = R3.M11 * R1.M12 + R3.M12 * R1.M22 + R3.M13 * R1.M32;
            float inver222 = R3.M21 * R1.M12 + R3.M22 * R1.M22 + R3.M23 * R1.M32;
            float inver213 = R3.M11 * R1.M13 + R3.M12 * R1.M23 + R3.M13 * R1.M33;
            float inver233 = R3.M31 * R1.M13 + R3.M32 * R1.M23 + R3.M33 * R1.M33;

            // Yaw-pitch-roll extraction from the relative matrix: attitude from -M12, then bank
            // and heading by Acos of M22 and M11 over cos(attitude).
            attitude = Math.Asin(-inver212);
            bank = Math.Acos(inver222 / Math.Cos(attitude));
            heading = Math.Acos(inver211 / Math.Cos(attitude));

            Console.WriteLine(string.Format("NEW - Yaw Pich Roll： Yaw: {0} - Pich: {1}  - Roll: {2}", (heading * 180) / Math.PI, (attitude * 180) / Math.PI, (bank * 180) / Math.PI));

            // Pitch-yaw-roll extraction, with the middle angle heading taken by arcsine of the
            // (1,3) entry.
            heading = Math.Asin(inver213);
            attitude = Math.Acos(inver211 / Math.Cos(heading));
            bank = Math.Acos(inver233 / Math.Cos(heading));

            Console.WriteLine(string.Format("NEW - Pich Yaw Roll： Yaw: {0} - Pich: {1}  - Roll: {2}", (heading * 180) / Math.PI, (attitude * 180) / Math.PI, (bank * 180) / Math.PI));

            // Recomputes the same entries with the hand-built InverseOne instead of OpenTK's
            // inverse, so the two printed sets can be compared.
            inver211 = R3.M11 * InverseOne.M11 + R3.M12 * InverseOne.M21 + R3.M13 * InverseOne.M31;
            inver212 = R3.M11 * InverseOne.M12 + R3.M12 * InverseOne.M22 + R3.M13 * InverseOne.M32;
            inver222 = R3.M21 * InverseOne.M12 + R3.M22 * InverseOne.M22 + R3.M23 * InverseOne.M32;
            inver213 = R3.M11 * InverseOne.M13 + R3.M12 * InverseOne.M23 + R3.M13 * InverseOne.M33;
            inver233 = R3.M31 * InverseOne.M13 + R3.M32 * InverseOne.M23 + R3.M33 * InverseOne.M33;

            attitude = Math.Asin(-inver212);
            bank = Math.Acos(inver222 / Math.Cos(attitude));
            heading = Math.Acos(inver211 / Math.Cos(attitude));

            Console.WriteLine(string.Format("NEW - Yaw Pich Roll： Yaw: {0} - Pich: {1}  - Roll: {2}", (heading * 180) / Math.PI, (attitude * 180) / Math.PI, (bank * 180) / Math.PI));

            heading = Math.Asin(inver213);
            attitude = Math.Acos(inver211 / Math.Cos(heading));
            bank = Math.Acos(inver233 / Math.Cos(heading));

            Console.WriteLine(string.Format("NEW - Pich Yaw Roll： Yaw: {0} - Pich: {1}  - Roll: {2}", (heading * 180) / Math.PI, (attitude * 180) / Math.PI, (bank * 180) / Math.PI));


            // Returns the EulerRadians object created at the start of the method.
            return result;

        }


    }
}
