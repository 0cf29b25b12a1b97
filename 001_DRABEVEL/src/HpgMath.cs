/*
 * Static helpers used across the program: a timestamped log file, parsers with fallback values,
 * age and simple statistics over ArrayLists, and 3D vector geometry in degrees. The geometry forms
 * a chain. xy_d and xy_r give a 2D length and angle, and xyz_rrd stacks two of them into azimuth,
 * elevation and lengths. rrd_xyz rebuilds a vector from those parts, and Logic uses that round
 * trip to rescale two directions before comparing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DRABEVEL
{
       public class HpgMath
       {
              /// <summary>
              /// Degrees per radian: multiply radians by it to get degrees, divide degrees by it to
              /// get radians.
              /// </summary>
              private const double _rad = 180.0 / Math.PI;

              /// <summary>
              /// Frame 0 is this method and frame 1 is LogOut_, so frame 2 is whoever called
              /// LogOut_. When LogOut_(null) writes its own Start line, the name logged is LogOut_
              /// itself.
              /// </summary>
              private static string GetCallerMethodName()
              {
                     StackTrace sTrace = new StackTrace(false);
                     System.Reflection.MethodBase currentMethodBase = sTrace.GetFrame(2).GetMethod();    //2を指定することで呼び出し元を得ることが出来る

                     return currentMethodBase.Name;
              }

              /// <summary>
              /// A null argument recreates the file empty and then logs "Start". Any other text is
              /// appended as one line: time of day with milliseconds, the caller's name between --[
              /// and ]--, then the text.
              /// </summary>
              public static void LogOut_(string _log)
              {
                     string path = HpgSettings.HpgDocumentFolder + "\\Hemiplegia2.log";

                     // フォルダがなければ生成
                     Directory.CreateDirectory(HpgSettings.HpgDocumentFolder);

                     if (_log == null)
                     {
                            FileStream fs = new FileStream(path, FileMode.Create);
                            fs.Close();

                            LogOut_("Start");
                            return;
                     }

                     // ファイルがなければ作成
                     FileStream fs_ = new FileStream(path, FileMode.Append, FileAccess.Write);
                     fs_.Close();

                     StreamWriter sw = new StreamWriter(path, true, System.Text.Encoding.GetEncoding("utf-8"));
                     sw.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " --[" + GetCallerMethodName() + "]-- " + _log);
                     sw.Close();
              }

              /// <summary>
              /// Returns _default when the text is null, empty or not an integer; e.g. "12" gives
              /// 12 and "1.5" gives _default. StrToDbl below follows the same fallback rule for
              /// doubles.
              /// </summary>
              public static int StrToInt(string _str, int _default)
              {
                     int v;

                     if (!int.TryParse(_str, out v))
                     {
                            return _default;
                     }

                     return v;
              }

              public static double StrToDbl(string _str, double _default)
              {
                     double v;

                     if (!double.TryParse(_str, out v))
                     {
                            return _default;
                     }

                     return v;
              }

              /// <summary>
              /// Uses exact DateTime equality with the time of day included, so callers pass .Date
              /// values to compare days. Each element is cast to DateTime, so any other element
              /// type throws.
              /// </summary>
              public static bool IsExistDate(ArrayList _ar, DateTime _dt)
              {
                     foreach (DateTime p in _ar)
                     {
                            if (p == _dt)
                            {
                                   return true;
                            }
                     }

                     return false;
              }

              /// <summary>
              /// Takes the year difference and subtracts one while this year's birthday is still
              /// ahead. Month and day are packed as month*100+day so they compare as one number.
              /// E.g. today 310 against a birthday of 415: 310 &lt; 415, so a difference of 40
              /// becomes 39.
              /// </summary>
              public static int GetAge(DateTime today, DateTime birthDate)
              {
                     int age = today.Year - birthDate.Year;

                     int bd = today.Month * 100 + today.Day;
                     int td = birthDate.Month * 100 + birthDate.Day;

                     if (bd < td) age--;

                     return age;
              }

              /// <summary>
              /// Elements must be boxed doubles. An empty list divides 0 by 0, giving NaN.
              /// </summary>
              public static double CalcAverage(ArrayList _ar)
              {
                     double sum = 0;

                     foreach (double p in _ar)
                     {
                            sum += p;
                     }

                     return sum / _ar.Count;
              }

              /// <summary>
              /// Returns the square root of the squared deviations from the given mean divided by
              /// Count - 1, i.e. the sample standard deviation. E.g. values 2 and 4 with mean 3: (1
              /// + 1) / 1 = 2, so the result is about 1.414.
              /// </summary>
              public static double CalcVariance(ArrayList _ar, double _ave)
              {
                     double sum = 0;

                     foreach (double p in _ar)
                     {
                            sum += (p - _ave) * (p - _ave);
                     }

                     return Math.Sqrt(sum / (_ar.Count - 1));
              }

              #region Euclid = ユークリッド距離を計算する

              /// <summary>
              /// Euclidean distance in 3D: (0,0,0) to (1,2,2) gives 3.
              /// </summary>
              public static double Sqrt(HpgPoint _p1, HpgPoint _p2)
              {
                     return (Math.Sqrt(
                            (_p2.X - _p1.X) * (_p2.X - _p1.X) +
                            (_p2.Y - _p1.Y) * (_p2.Y - _p1.Y) +
                            (_p2.Z - _p1.Z) * (_p2.Z - _p1.Z)));
              }

              #endregion Euclid = ユークリッド距離を計算する

              #region xy_r = 座標から角度を求める

              /// <summary>
              /// Angle of (_xx, _yy) from the +x axis in degrees, from -180 to 180; Atan2 takes y
              /// first. E.g. (0, 1) gives 90, and (0, 0) gives 0.
              /// </summary>
              public static double xy_r(double _xx, double _yy)
              {
                     return Math.Atan2(_yy, _xx) * _rad;
              }

              /// <summary>
              /// Each component holds the angle of the point projected onto the plane that leaves
              /// out that axis: X from (Y, Z), Y from (X, Z), Z from (X, Y).
              /// </summary>
              public static HpgPoint xy_r(HpgPoint _p)
              {
                     return (new HpgPoint(xy_r(_p.Y, _p.Z), xy_r(_p.X, _p.Z), xy_r(_p.X, _p.Y)));
              }

              #endregion xy_r = 座標から角度を求める

              #region xy_d = 座標からデカルト距離を求める

              private static double xy_d(double _xx, double _yy)
              {
                     return (Math.Sqrt(Math.Pow(_xx, 2) + Math.Pow(_yy, 2)));
              }

              #endregion xy_d = 座標からデカルト距離を求める

              #region rd_x = 距離を回転させてX軸成分で求める

              private static double rd_x(double _rr, double _dd)
              {
                     return (_dd * Math.Cos(_rr / _rad));
              }

              #endregion rd_x = 距離を回転させてX軸成分で求める

              #region rd_y = 距離を回転させてy軸成分で求める

              private static double rd_y(double _rr, double _dd)
              {
                     return (_dd * Math.Sin(_rr / _rad));
              }

              #endregion rd_y = 距離を回転させてy軸成分で求める

              #region rx_d = 角度と座標から距離を求める

              private static double rx_d(double _rr, double _xx)
              {
                     return (_xx / Math.Cos(_rr / _rad));
              }

              #endregion rx_d = 角度と座標から距離を求める

              #region ry_d = 角度と座標から距離を求める

              private static double ry_d(double _rr, double _yy)
              {
                     return (_yy / Math.Sin(_rr / _rad));
              }

              #endregion ry_d = 角度と座標から距離を求める

              #region rx_y = 角度と座標から距離を求める

              private static double rx_y(double _rr, double _xx)
              {
                     return (_xx * Math.Tan(_rr / _rad));
              }

              #endregion rx_y = 角度と座標から距離を求める

              #region ry_x = 角度と座標から距離を求める

              private static double ry_x(double _rr, double _yy)
              {
                     return (_yy / Math.Tan(_rr / _rad));
              }

              #endregion ry_x = 角度と座標から距離を求める

              #region xyz_d = 座標から距離を求める

              /// <summary>
              /// Nests 2D lengths to get the 3D length: (3, 4, 12) gives xy_d(3, 4) = 5, then
              /// xy_d(5, 12) = 13.
              /// </summary>
              public static double xyz_d(double _xx, double _yy, double _zz)
              {
                     return (xy_d(xy_d(_xx, _yy), _zz));
              }

              #endregion xyz_d = 座標から距離を求める

              #region xyz_rrd = 座標から角度と距離を求める

              /// <summary>
              /// rr is the azimuth in the XY plane and dd the length of the XY projection. rrr is
              /// the elevation above that plane and ddd the full length. E.g. (3, 4, 12) gives dd
              /// 5, ddd 13, rr about 53.13 and rrr about 67.38.
              /// </summary>
              private static IDictionary<string, double> xyz_rrd(double _xx, double _yy, double _zz)
              {
                     double dd = xy_d(_xx, _yy);
                     double ddd = xy_d(dd, _zz);
                     double rr = xy_r(_xx, _yy);
                     double rrr = xy_r(dd, _zz);

                     return new Dictionary<string, double>
                     {
                            { "rr", rr }, { "rrr", rrr },
                            { "dd", dd }, { "ddd", ddd },
                     };
              }

              /// <summary>
              /// Inverse of xyz_rrd. The elevation splits _ddd into a horizontal part wzx and z,
              /// then the azimuth splits wzx into x and y. E.g. rr 53.13, rrr 67.38 and ddd 13 give
              /// about (3, 4, 12).
              /// </summary>
              private static IDictionary<string, double> rrd_xyz(double _rr, double _rrr, double _ddd)
              {
                     double wzx = Math.Cos(_rrr / _rad) * _ddd;
                     double wzy = Math.Sin(_rrr / _rad) * _ddd;
                     double wyx = Math.Cos(_rr / _rad) * wzx;
                     double wxy = Math.Sin(_rr / _rad) * wzx;

                     return new Dictionary<string, double>
                     {
                            {"x", wyx}, { "y", wxy }, { "z", wzy }
                     };
              }
              #endregion xyz_rrd = 座標から角度と距離を求める

              #region Logic = 3点から (B-A)と(A-B)の差を求める

              /// <summary>
              /// Rescales the directions p0 - p1 and d0 - d1 to length 50 through the angle round
              /// trip, then returns xyz_rrd of their difference. The result's ddd therefore
              /// reflects only the angle between them: 0 when they agree, about 70.71 when
              /// perpendicular, 100 when opposite. A zero-length direction gets both angles 0 and
              /// becomes (50, 0, 0).
              /// </summary>
              public static IDictionary<string, double> Logic(HpgPoint d0, HpgPoint d1, HpgPoint p0, HpgPoint p1)
              {
                     double pdx = p0.X - p1.X;
                     double pdy = p0.Y - p1.Y;
                     double pdz = p0.Z - p1.Z;

                     double ddx = d0.X - d1.X;
                     double ddy = d0.Y - d1.Y;
                     double ddz = d0.Z - d1.Z;

                     IDictionary<string, double> p = xyz_rrd(pdx, pdy, pdz);
                     IDictionary<string, double> pp = rrd_xyz(p["rr"], p["rrr"], 50);

                     double ppxx = pp["x"];
                     double ppyy = pp["y"];
                     double ppzz = pp["z"];

                     IDictionary<string, double> d = xyz_rrd(ddx, ddy, ddz);
                     IDictionary<string, double> dd = rrd_xyz(d["rr"], d["rrr"], 50);

                     double ddxx = dd["x"];
                     double ddyy = dd["y"];
                     double ddzz = dd["z"];

                     double wx = ppxx - ddxx;
                     double wy = ppyy - ddyy;
                     double wz = ppzz - ddzz;

                     IDictionary<string, double> w = xyz_rrd(wx, wy, wz);

                     return w;
              }

              /// <summary>
              /// Angle in degrees, 0 to 180, between p0 - p1 and d0 - d1, computed by acos of dot /
              /// (|p| |d|); e.g. (1,0,0) and (0,1,0) give 90. If either pair of points coincides,
              /// the denominator is 0 and the result is NaN.
              /// </summary>
              public static double Logic3(HpgPoint d0, HpgPoint d1, HpgPoint p0, HpgPoint p1)
              {
                     double pdx = p0.X - p1.X;
                     double pdy = p0.Y - p1.Y;
                     double pdz = p0.Z - p1.Z;

                     double ddx = d0.X - d1.X;
                     double ddy = d0.Y - d1.Y;
                     double ddz = d0.Z - d1.Z;

                     double v = (pdx * ddx + pdy * ddy + pdz * ddz) / Math.Sqrt((pdx * pdx + pdy * pdy + pdz * pdz) * (ddx * ddx + ddy * ddy + ddz * ddz));

                     double r = Math.Acos(v);

                     double d = r * 180.0 / Math.PI;

                     return (d);
              }

              /// <summary>
              /// Cross product, the same formula as HpgPoint.Cross: (1,0,0) × (0,1,0) gives
              /// (0,0,1).
              /// </summary>
              public static HpgPoint NormalVecor(HpgPoint a, HpgPoint b)
              {
                     return new HpgPoint(
                            a.Y * b.Z - a.Z * b.Y,
                            a.Z * b.X - a.X * b.Z,
                            a.X * b.Y - a.Y * b.X);
              }

              #endregion Logic = 3点から (B-A)と(A-B)の差を求める
       }
}
