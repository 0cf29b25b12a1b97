/*
 * Declares the private WPF ImageSource fields that hold result images for this partial class,
 * grouped by name prefix into numbered slots for each region or movement. Because they are
 * reference-type fields, they start out null, so any code that reads them must handle an image
 * that has not been set yet.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Window = System.Windows.Window;
using System.Windows.Threading;
using OpenCvSharp;
using Point = OpenCvSharp.Point;
using Size = OpenCvSharp.Size;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using MessageBox = System.Windows.MessageBox;

namespace DRABEVEL.CourseResult
{
  public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
  {

    // 各部位の結果画像
    private System.Windows.Media.ImageSource _imageSource_車いす座位姿勢_1;
    /// <summary>
    /// The 車いす座位姿勢, 上肢, 立ち上がり動作 and 立位姿勢 groups each have three numbered slots, _1 to _3.
    /// </summary>
    private System.Windows.Media.ImageSource _imageSource_車いす座位姿勢_2;
    private System.Windows.Media.ImageSource _imageSource_車いす座位姿勢_3;
    private System.Windows.Media.ImageSource _imageSource_上肢_1;
    private System.Windows.Media.ImageSource _imageSource_上肢_2;
    private System.Windows.Media.ImageSource _imageSource_上肢_3;
    /// <summary>
    /// The 股関節 and 膝関節 groups are split by side (左, 右) with two slots per side, so each group holds
    /// four images rather than three.
    /// </summary>
    private System.Windows.Media.ImageSource _imageSource_股関節_左_1;
    private System.Windows.Media.ImageSource _imageSource_股関節_左_2;
    private System.Windows.Media.ImageSource _imageSource_股関節_右_1;
    private System.Windows.Media.ImageSource _imageSource_股関節_右_2;
    private System.Windows.Media.ImageSource _imageSource_膝関節_左_1;
    private System.Windows.Media.ImageSource _imageSource_膝関節_左_2;
    private System.Windows.Media.ImageSource _imageSource_膝関節_右_1;
    private System.Windows.Media.ImageSource _imageSource_膝関節_右_2;
    private System.Windows.Media.ImageSource _imageSource_立ち上がり動作_1;
    private System.Windows.Media.ImageSource _imageSource_立ち上がり動作_2;
    private System.Windows.Media.ImageSource _imageSource_立ち上がり動作_3;
    private System.Windows.Media.ImageSource _imageSource_立位姿勢_1;
    private System.Windows.Media.ImageSource _imageSource_立位姿勢_2;
    private System.Windows.Media.ImageSource _imageSource_立位姿勢_3;
    private System.Windows.Media.ImageSource _imageSource_歩行_1;
    private System.Windows.Media.ImageSource _imageSource_歩行_2;
    private System.Windows.Media.ImageSource _imageSource_歩行_3;
    private System.Windows.Media.ImageSource _imageSource_歩行_4;
    /// <summary>
    /// The 歩行 group has four numbered slots plus this separate _ALL field, which is not part of the
    /// numbered sequence.
    /// </summary>
    private System.Windows.Media.ImageSource _imageSource_歩行_ALL;
  }
}
