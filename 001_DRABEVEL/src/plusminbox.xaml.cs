/*
 * A numeric up/down control that holds a float kept between a minimum and a maximum. It displays
 * the value times number_modif, rounded to an integer, followed by unit. The Value setter clamps
 * the value and refreshes the text. MinValue and MaxValue re-clamp the current value through
 * Value. The plus and minus buttons step by Increasse, refresh the text and raise valueChange,
 * while setting Value never raises it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRABEVEL
{
    /// <summary>
    /// Logique d'interaction pour plusminbox.xaml
    /// </summary>
    public partial class PlusMinBox : UserControl
    {
        private float minValue;

        private float value;

        public event EventHandler valueChange;

        public float Increasse
        {
            get
            {
                return increasse;
            }
            set
            {
                increasse = value;
            }
        }

        public float MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
                // Re-clamping goes through Value so the text updates too; a value of 150 with a
                // new maximum of 120 becomes 120.
                if (this.value > maxValue)
                {
                    Value = maxValue;
                }
            }
        }
        private float maxValue = 100;


        public float MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
                if (this.value<minValue)
                {
                    Value = minValue;
                }
            }
        }

        public string unit = "";
        /// <summary>
        /// Scales only the displayed text, never the stored value.
        /// </summary>
        public int number_modif=1;
        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                if (value<minValue) {
                    value = minValue;
                }
                if (value > maxValue)
                {
                    value = maxValue;
                }
                this.value = value;

                // With value 0.25, number_modif 100 and unit "%", the text is "25%".
                txtNumber.Text = ((int)Math.Round(value * number_modif)).ToString() + unit;
            }
        }

        float increasse = 1;

        public PlusMinBox()
        {
            InitializeComponent();
            MainWindow.ChargeDataBinding(this);

            // Fields still hold their defaults here, so the text shows 0 scaled plus unit.
            txtNumber.Text = ((int)Math.Round(value * number_modif)).ToString() + unit;
        }

        private void btnIncrement_Click(object sender, RoutedEventArgs e)
        {
            // A step that would cross the bound is skipped rather than clamped: at 99.5 with step
            // 1 and maximum 100, the value stays 99.5.
            if (value + Increasse <= maxValue)
            {
                value += Increasse;

                txtNumber.Text = ((int)Math.Round(value * number_modif)).ToString() + unit;

                if (this.valueChange != null) { valueChange(this, e); }
            }
        }

        private void btnDecrement_Click(object sender, RoutedEventArgs e)
        {
            if (value - Increasse >= minValue)
            {
                value -= Increasse;

                txtNumber.Text = ((int)Math.Round(value * number_modif)).ToString() + unit;

                if (this.valueChange != null) { valueChange(this, e); }
            }
        }
    }
}
