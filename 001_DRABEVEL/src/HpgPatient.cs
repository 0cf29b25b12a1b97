/*
 * Holds one patient's record: identifying details plus a measurement history. Each stored
 * measurement is an Examine that pairs a date with an ArrayList of mixed values. The history has
 * two levels: regions holds ExamineRegion objects, each an array of named ExamineArray series, and
 * the region index picks which one the date queries read through Region. A separate series,
 * measure, keeps a Survey and a Sensor in its first Examine, and the ratio and arm-length
 * properties are computed from them. The Overwrite methods copy a record level by level, and the
 * top-level one also maps a flat examineAll array onto measure and the first region.
 */
using System;
using System.Collections;
using System.Windows;
using System.Xml.Serialization;

namespace DRABEVEL
{
       public class HpgPatient
       {
              protected String version = "2.2.0";

              protected String code;
              protected String name;
              protected HpgSex sex;
              protected DateTime birth;
              protected HpgSide side;
              protected String telephone;
              protected String address;
              protected String furigana;
              protected DateTime emerge1;
              protected DateTime emerge2;
              protected DateTime emerge3;
              protected String apz;
              protected String aqa;
              protected String comment;

              /// <summary>
              /// Calibration series. The survey and sensor properties expect its entry 0 to hold a
              /// Survey at position 0 and a Sensor at position 1.
              /// </summary>
              protected ExamineArray measure;

              /// <summary>
              /// Index into regions, used by Region and by every date query. It is 0 after
              /// construction, which selects the upper-limb (上肢) region.
              /// </summary>
              protected int region;
              protected ExamineRegion[] regions;
              /// <summary>
              /// Flat alternative layout, read only by Overwrite: element 0 stands for measure and
              /// the rest for the upper-limb series. It is null after construction, and Overwrite
              /// checks the source's value to choose which layout to copy.
              /// </summary>
              protected ExamineArray[] examineAll = null;

              protected DateTime lastMeasure;
              [XmlIgnore]
              protected DateTime emerge { get { return emerge1; } set { emerge1 = value; } }
              /// <summary>
              /// Throws IndexOutOfRangeException when region lies outside the regions array.
              /// </summary>
              [XmlIgnore]
              protected ExamineRegion Region { get { return regions[region]; } }
              public struct Survey
              {
                     public double width;                    // 検査ベッド幅
                     public double height;                   // 検査ベッド高さ
                     public double humerus;                  // 上腕長さ
                     public double forearm;                  // 前腕長さ
              }
              /// <summary>
              /// Holds the same measurements as Survey as the sensor reports them, with two sets of
              /// arm lengths, suffixed R and L, that the ave properties average.
              /// </summary>
              public struct Sensor
              {
                     public double width;
                     public double height;
                     public double humerusR;
                     public double forearmR;
                     public double humerusL;
                     public double forearmL;
              }

              /// <summary>
              /// One dated measurement whose list holds boxed values of mixed types. The
              /// XmlArrayItem attributes list the types the XML serializer may meet in the list, so
              /// a new element type needs its own attribute.
              /// </summary>
              public class Examine
              {
                     public DateTime date;
                     [XmlArray("array")]
                     [XmlArrayItem(typeof(Survey))]
                     [XmlArrayItem(typeof(Sensor))]
                     [XmlArrayItem(typeof(double))]
                     [XmlArrayItem(typeof(int))]
                     [XmlArrayItem(typeof(string))]
                     public ArrayList array;

                     public Examine()
                     {
                            date = DateTime.Now;
                            array = new ArrayList();
                     }

                     #region Copy(type deep) = Examineを丸ごとコピーする
                     /// <summary>
                     /// Replaces the date and the list with the source's; a null source leaves this
                     /// instance unchanged. The list itself is new, so later adds or replacements
                     /// do not touch the source, but the elements are the same objects.
                     /// </summary>
                     public void Overwrite(Examine _new)
                     {
                            if (_new != null)
                            {
                                   this.date = _new.date;
                                   this.array = new ArrayList();

                                   foreach (object p in _new.array)
                                   {
                                          this.array.Add(p);
                                   }
                            }
                     }
                     #endregion Copy(type deep) = Examineを丸ごとコピーする
              }

              /// <summary>
              /// A named series of Examine entries. GetDateExamine_UL reads the entries from the
              /// end backwards.
              /// </summary>
              public class ExamineArray
              {
                     public string name;
                     [XmlArray("examineArray")]
                     [XmlArrayItem(typeof(Examine))]
                     public ArrayList examineArray;

                     public ExamineArray()
                     {
                            name = "";
                            examineArray = new ArrayList();
                     }

                     public ExamineArray(string _name)
                     {
                            name = _name;
                            examineArray = new ArrayList();
                     }

                     #region Copy(type deep) = ExamineArrayごとに日付ごとの計測値をコピーする
                     /// <summary>
                     /// Deep copy down to the Examine level: each entry is copied through
                     /// Examine.Overwrite rather than shared with the source. A null source leaves
                     /// this instance unchanged.
                     /// </summary>
                     public void Overwrite(ExamineArray _new)
                     {
                            if (_new != null)
                            {
                                   this.name = _new.name;
                                   this.examineArray = new ArrayList();

                                   foreach (Examine p in _new.examineArray)
                                   {
                                          Examine ex = new Examine();
                                          ex.Overwrite(p);
                                          this.examineArray.Add(ex);
                                   }
                            }
                     }
                     #endregion Copy(type deep) = ExamineArrayごとに日付ごとの計測値をコピーする
              }

              public class ExamineRegion
              {
                     public string name;
                     public ExamineArray[] examineRegion;

                     /// <summary>
                     /// Leaves name and examineRegion null; Overwrite fills them after
                     /// construction.
                     /// </summary>
                     public ExamineRegion()
                     {
                     }

                     /// <summary>
                     /// Creates _count empty series named with a two-digit number starting at 01;
                     /// e.g. ("上肢", 12) gives "上肢 01" through "上肢 12".
                     /// </summary>
                     public ExamineRegion(String _name, int _count)
                     {
                            name = _name;
                            examineRegion = new ExamineArray[_count];

                            for (int i = 0; i < _count; i++)
                            {
                                   examineRegion[i] = new ExamineArray(_name + " " + (i + 1).ToString("00"));
                            }
                     }

                     #region Copy(type deep) = ExamineArrayの配列 を丸ごとコピーする
                     /// <summary>
                     /// Rebuilds the array at the source's length and deep-copies each series, so
                     /// this region can end up with a different number of series.
                     /// </summary>
                     public void Overwrite(ExamineRegion _new)
                     {
                            if (_new != null)
                            {
                                   this.name = _new.name;
                                   this.examineRegion = new ExamineArray[_new.examineRegion.Length];

                                   for (int i = 0; i < _new.examineRegion.Length; i++)
                                   {
                                          this.examineRegion[i] = new ExamineArray();
                                          this.examineRegion[i].Overwrite(_new.examineRegion[i]);
                                   }
                            }
                     }
                     #endregion Copy(type deep) = ExamineArray を丸ごとコピーする
              }

              /// <summary>
              /// Sets placeholder text (未選択 for code and name) and today's date for birth and the
              /// emerge dates. Creates one calibration Examine whose Survey and Sensor carry equal
              /// values, so ratioWidth and ratioHeight start at 1. The regions get 12 upper-limb
              /// and 11 lower-limb series.
              /// </summary>
              public HpgPatient()
              {
                     code = "未選択";
                     name = "未選択";
                     furigana = "";
                     side = HpgSide.sideNon;
                     sex = HpgSex.Non;
                     birth = DateTime.Today;
                     emerge1 = DateTime.Today;
                     emerge2 = DateTime.Today;
                     emerge3 = DateTime.Today;
                     apz = "理学療法　先生";
                     aqa = "作業療法　先生";
                     telephone = "";
                     address = "";
                     comment = "コメント";
                     measure = new ExamineArray();
                     measure.name = "長さ測定";
                     measure.examineArray = new ArrayList();
                     Examine ex = new Examine();
                     ex.array.Add(new Survey
                     {
                            width = 400,        // ディスプレイの横幅（400mm）
                            height = 450,       // ディスプレイの縦幅（450mm）
                            humerus = 250,      // 上腕幅（250mm）
                            forearm = 200       // 前腕幅（200mm）
                     });
                     ex.array.Add(new Sensor
                     {
                            width = 400,        // ディスプレイの横幅（400mm）
                            height = 450,       // ディスプレイの縦幅（450mm）
                            humerusR = 250,     // 上腕幅（250mm）
                            forearmR = 200,     // 前腕幅（200mm）
                            humerusL = 250,     // 上腕幅（250mm）
                            forearmL = 200      // 前腕幅（200mm）
                     });
                     measure.examineArray.Add(ex);

                     regions = new ExamineRegion[2];
                     regions[0] = new ExamineRegion("上肢", 12);
                     regions[1] = new ExamineRegion("下肢", 11);

                     // DateTime.MinValue is earlier than any other DateTime value.
                     lastMeasure = DateTime.MinValue;
              }

              #region Overwrite = 自インスタンスを上書きする
              /// <summary>
              /// Copies every stored field from _new except version; _new itself is dereferenced
              /// and must not be null. When _new.examineAll is null, regions is rebuilt from
              /// _new.regions by deep copy. Otherwise measure is taken from examineAll[0], and this
              /// instance's regions[0] is renamed 上肢 and refilled from the remaining elements,
              /// while regions[1] keeps its current series. E.g. 13 elements give measure plus 12
              /// upper-limb series.
              /// </summary>
              protected void Overwrite(HpgPatient _new)
              {
                     code = _new.code;
                     name = _new.name;
                     furigana = _new.furigana;
                     side = _new.side;
                     sex = _new.sex;
                     birth = _new.birth;
                     emerge1 = _new.emerge1;
                     emerge2 = _new.emerge2;
                     emerge3 = _new.emerge3;
                     apz = _new.apz;
                     aqa = _new.aqa;
                     telephone = _new.telephone;
                     address = _new.address;
                     comment = _new.comment;
                     // Copied in both branches; the examineAll branch then overwrites it again
                     // with examineAll[0].
                     measure.Overwrite(_new.measure);
                     region = _new.region;

                     if (_new.examineAll == null)
                     {
                            regions = new ExamineRegion[_new.regions.Length];

                            for (int i = 0; i < _new.regions.Length; i++)
                            {
                                   regions[i] = new ExamineRegion();
                                   regions[i].Overwrite(_new.regions[i]);
                            }
                     }
                     else
                     {
                            measure.Overwrite(_new.examineAll[0]);

                            // Modifies the existing regions[0] object in place instead of creating
                            // a new region.
                            ExamineRegion p = regions[0];
                            p.name = "上肢";
                            p.examineRegion = new ExamineArray[_new.examineAll.Length - 1];

                            for (int i = 0; i < _new.examineAll.Length - 1; i++)
                            {
                                   p.examineRegion[i] = new ExamineArray();
                                   p.examineRegion[i].Overwrite(_new.examineAll[i + 1]);
                            }
                     }

                     lastMeasure = _new.lastMeasure;
              }
              #endregion Overwrite = 自インスタンスを上書きする


              /// <summary>
              /// Reads and writes position 0 of the first calibration Examine. Survey is a struct,
              /// so the getter returns a copy. To change a field, read the value, edit it and
              /// assign the whole value back through the setter. A cast failure throws if that
              /// position holds another type.
              /// </summary>
              [XmlIgnore]
              protected Survey survey
              {
                     get
                     {
                            Examine s = (Examine)measure.examineArray[0];
                            return ((Survey)s.array[0]);
                     }
                     set
                     {
                            Examine e = (Examine)measure.examineArray[0];
                            e.array[0] = value;
                     }
              }

              /// <summary>
              /// Same scheme as survey, at position 1.
              /// </summary>
              [XmlIgnore]
              protected Sensor sensor
              {
                     get
                     {
                            Examine s = (Examine)measure.examineArray[0];
                            return ((Sensor)s.array[1]);
                     }
                     set
                     {
                            Examine e = (Examine)measure.examineArray[0];
                            e.array[1] = value;
                     }
              }

              /// <summary>
              /// Survey width divided by sensor width, e.g. 400 / 200 = 2. It falls back to 1 when
              /// the sensor width is 0, to avoid dividing by zero.
              /// </summary>
              protected double ratioWidth
              {
                     get
                     {
                            if (sensor.width != 0)
                            {
                                   return (survey.width / sensor.width);
                            }

                            return (1);
                     }
              }

              /// <summary>
              /// Same rule as ratioWidth, applied to the height values.
              /// </summary>
              protected double ratioHeight
              {
                     get
                     {
                            if (sensor.height != 0)
                            {
                                   return (survey.height / sensor.height);
                            }

                            return (1);
                     }
              }

              #region 右や左のセンサーの値がおかしい場合には　nankaへんだよ
              /// <summary>
              /// Mean of the two sensor humerus values. The defaults give (250 + 250) / 2 = 250,
              /// and aveArm then gives 250 + 200 = 450.
              /// </summary>
              public double aveHumerus
              {
                     get
                     {
                            return ((sensor.humerusR + sensor.humerusL) / 2);
                     }
              }

              public double aveForearm
              {
                     get
                     {
                            return ((sensor.forearmR + sensor.forearmL) / 2);
                     }
              }

              public double aveArm
              {
                     get
                     {
                            return (aveHumerus + aveForearm);
                     }
              }
              #endregion 右や左のセンサーの値がおかしい場合には　nankaへんだよ

              #region GetDateList_UL = 指定された期間の日付配列を作る
              /// <summary>
              /// Collects each distinct calendar day on which any series of the current region has
              /// an entry between _start and _end. Both ends are inclusive by date, and times of
              /// day are ignored. The result is sorted ascending and may be empty. Deduplication
              /// goes through IsExistDate, a linear scan for each entry.
              /// </summary>
              public ArrayList GetDateList_UL(DateTime _start, DateTime _end)
              {
                     ExamineArray[] arrays = Region.examineRegion;

                     ArrayList ar = new ArrayList();

                     // 日付取得
                     for (int i = 0; i < arrays.Length; i++)
                     {
                            ExamineArray arr = arrays[i];

                            foreach (Examine p in arr.examineArray)
                            {
                                   if (((_start.Date <= p.date.Date) && (p.date.Date <= _end.Date)) && (HpgMath.IsExistDate(ar, p.date.Date) == false))
                                   {
                                          ar.Add(p.date.Date);
                                   }
                            }
                     }

                     ar.Sort();

                     return ar;
              }
              #endregion GetDateList_UL = 指定された期間の日付配列を作る

              #region GetDateArray_UL = 系列で検査した処置の日付 ArrayList -> DateTime
              /// <summary>
              /// Returns the _count most recent distinct measurement days of the current region in
              /// ascending order, or all of them when there are fewer. E.g. with five days and
              /// _count 3, i + 5 - 3 reads positions 2, 3 and 4.
              /// </summary>
              public DateTime[] GetDateArray_UL(int _count)
              {
                     ExamineArray[] arrays = Region.examineRegion;

                     ArrayList ar = new ArrayList();

                     // とりあえず全件を配列化して渡す
                     #region 計測した日時をすべて系列に登録
                     for (int i = 0; i < arrays.Length; i++)
                     {
                            ExamineArray arr = arrays[i];

                            foreach (Examine p in arr.examineArray)
                            {
                                   if (HpgMath.IsExistDate(ar, p.date.Date) == false)
                                   {
                                          ar.Add(p.date.Date);
                                   }
                            }
                     }
                     #endregion 計測した日時をすべて系列に登録

                     // Sorting first puts the latest days at the tail, which the slice below
                     // relies on.
                     ar.Sort();

                     // 系列が指定数を超えていたら超えた数を省いて抽出する
                     if (ar.Count >= _count)
                     {
                            DateTime[] dt = new DateTime[_count];

                            for (int i = 0; i < _count; i++)
                            {
                                   dt[i] = (DateTime)ar[i + ar.Count - _count];
                            }

                            return (dt);
                     }
                     else
                     {
                            DateTime[] dt = new DateTime[ar.Count];

                            for (int i = 0; i < ar.Count; i++)
                            {
                                   dt[i] = (DateTime)ar[i];
                            }

                            return (dt);
                     }
              }
              #endregion GetDateArray_UL = 系列で検査した処置の日付 ArrayList -> DateTime

              #region GetDateExamine_UL = 系列の日付を元に検査した処置をシリーズで返す
              /// <summary>
              /// Returns one slot per series of the current region, in series order. Each slot
              /// holds the last stored Examine dated on or before _dt's day, or null when the
              /// series has none. Scanning backwards finds the most recent such entry when the
              /// series is stored in date order. Callers must handle null slots.
              /// </summary>
              public Examine[] GetDateExamine_UL(DateTime _dt)
              {
                     ExamineArray[] arrays = Region.examineRegion;

                     Examine[] ex = new Examine[arrays.Length];

                     for (int i = 0; i < arrays.Length; i++)
                     {
                            ex[i] = null;
                            ArrayList array = arrays[i].examineArray;

                            //前月くらいの検査結果があるかもしれない！　と言うか　通常は前月以前にしかない
                            for (int j = (array.Count - 1); j >= 0; j--)
                            {
                                   Examine pex = ((Examine)array[j]);

                                   if (pex.date.Date <= _dt.Date)
                                   {
                                          ex[i] = pex;
                                          break;
                                   }
                            }
                     }

                     return (ex);
              }
              #endregion GetDateExamine_UL = 系列の日付を元に検査した処置をシリーズで返す
       }
}
