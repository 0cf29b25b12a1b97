/*
 * Holds an angle in degrees kept in [-180, 180), built from a y,x pair via atan2 and read back in
 * degrees or radians, with static helpers to wrap and range-check plain angles.
 */
using System;

namespace DRABEVEL
{
    public class HpgAngle
    {
        private double m_Deg;

        public HpgAngle(double _y, double _x)
        {
            // A y of zero is handled separately: (0, -1) gives 180, which Normal then turns into
            // -180.
            if (_y == 0.0)
            {
                m_Deg= (_x < 0.0) ? 180 : 0;
            }
            else
            {
                m_Deg = Math.Atan2(_y, _x) / Math.PI * 180.0;
            }
            Normal();
        }

        private void Normal()
        {
            while(m_Deg< -180){ m_Deg += 360; }
            while (180 <= m_Deg){ m_Deg -= 360; }
        }

        public double GetDeg(bool _flag)
        {
            if ((_flag) && (m_Deg < 0)) return m_Deg + 360;
            return m_Deg;
        }

        public double GetRad(){ return m_Deg * Math.PI / 180.0; }

        /// <summary>
        /// Wraps the angle into [_min, _min + 360): Normalize(-30, 0) returns 330.
        /// </summary>
        public static double Normalize(double _angle, double _min)
        {
            for (; _angle < _min; _angle += 360){}
            for (; _angle >= (_min + 360); _angle -= 360){}
            return _angle;
        }

        public static bool IsRangeEq(double _min, double _angle, double _max)
        {
            return  _min <= _angle && _angle <= _max ;
        }
    }
}
