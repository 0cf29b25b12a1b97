/*
 * Rotates points through three planar rotations using cached cosines and sines for each axis.
 * Normalize turns about Z, then X, then Y with the P values; Reverse turns about Y, then X, then Z
 * with the R values. The point arrives by value, so the caller's copy is untouched and the rotated
 * result is returned.
 */
namespace DRABEVEL
{
       public class HpgRotate
       {
              #region CommonParameter

              private HpgPoint m_Bend;
              private HpgPoint m_CosP;
              private HpgPoint m_SinP;
              private HpgPoint m_CosR;
              private HpgPoint m_SinR;

              public HpgPoint Bend { get { return m_Bend; } }

              #endregion CommonParameter

              #region Constructor

              public HpgRotate()
              {
              }

              #endregion Constructor

              /// <summary>
              /// Each step applies the 2D rotation a' = cos·a − sin·b, b' = sin·a + cos·b to one
              /// pair of coordinates, and later steps work on the already rotated values.
              /// </summary>
              public HpgPoint Normalize(HpgPoint _p)
              {
                     //回転
                     double x1 = m_CosP.Z * _p.X - m_SinP.Z * _p.Y;
                     double y1 = m_SinP.Z * _p.X + m_CosP.Z * _p.Y;
                     _p.X = x1;
                     _p.Y = y1;

                     double y2 = m_CosP.X * _p.Z - m_SinP.X * _p.Y;
                     y1 = m_SinP.X * _p.Z + m_CosP.X * _p.Y;
                     _p.Y = y1;
                     _p.Z = y2;

                     double x3 = m_CosP.Y * _p.X - m_SinP.Y * _p.Z;
                     y2 = m_SinP.Y * _p.X + m_CosP.Y * _p.Z;
                     _p.X = x3;
                     _p.Z = y2;

                     return _p;
              }

              /// <summary>
              /// Applies the axes in the opposite order to Normalize, using its own set of cosines
              /// and sines.
              /// </summary>
              public HpgPoint Reverse(HpgPoint _p)
              {
                     //回転
                     double z3 = m_CosR.Y * _p.X - m_SinR.Y * _p.Z;
                     double x3 = m_SinR.Y * _p.X + m_CosR.Y * _p.Z;
                     _p.X = z3;
                     _p.Z = x3;

                     double y2 = m_CosR.X * _p.Z - m_SinR.X * _p.Y;
                     double z2 = m_SinR.X * _p.Z + m_CosR.X * _p.Y;
                     _p.Y = z2;
                     _p.Z = y2;

                     double x1 = m_CosR.Z * _p.X - m_SinR.Z * _p.Y;
                     double y1 = m_SinR.Z * _p.X + m_CosR.Z * _p.Y;
                     _p.X = x1;
                     _p.Y = y1;

                     return _p;
              }
       }
}
