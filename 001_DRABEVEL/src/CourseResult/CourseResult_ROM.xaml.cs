/*
 * Defines the data shapes nested in this result window: a ROM result record made of name/value
 * entries plus comment and recommendation lists, and a small struct that pairs a rate with an
 * identifier and sorts by rate.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Forms.DataVisualization.Charting;
using OpenTK.Graphics;
using DRABEVEL.CourseResult;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ROM.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_所作美ROM : Window
    {
        /// <summary>
        /// data_type starts as "ROM" unless a caller assigns another value, while every other
        /// property starts null.
        /// </summary>
        public class 所作美ROM_JsonData
        {
            public string shosabi_id { get; set; }
            public string date { get; set; }
            public Maindatas[] maindatas { get; set; }
            public Maindatas[] total_valuation { get; set; }
            public string tall { get; set; }
            public string[] result_comments { get; set; }
            public string[] recommend_musculus { get; set; }
            public string[] recommend_training_codes { get; set; }
            public string data_type { get; set; } = "ROM";
        }
        public class Maindatas
        {
            public string name { get; set; }
            public string value { get; set; }
            /// <summary>
            /// Only name is set here, so value stays null until assigned.
            /// </summary>
            public Maindatas(string name)
            {
                this.name = name;
            }
        }
        /// <summary>
        /// Sorting an array of these orders items by rate ascending, and sc_number never affects
        /// the order.
        /// </summary>
        private struct SC_Item : IComparable
        {
            public Double rate; // デバッグ用にprivateにしない
            public String sc_number;
            public SC_Item(Double rate, String sc_number)
            {
                this.rate = rate;
                this.sc_number = sc_number;
            }

            public Int32 CompareTo(Object obj)
            {
                // A null argument or a non-SC_Item argument throws on the cast instead of
                // comparing. For rates 0.3 and 0.7, the result is negative.
                return (this.rate.CompareTo(((SC_Item)obj).rate));
            }
        }
    }
}
