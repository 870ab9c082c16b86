/*
 * A numeric up/down control: clicking the buttons moves a value shown in the text box txtSpin by
 * SpinnerFactor, but only while the result stays within SpinnerValMin and SpinnerValMax. The
 * setter of SpinnerVal refreshes the text, and the load handler shows the value again once the
 * control loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class Spinner : UserControl
    {
        private double _spinnerVal;
        private double _spinnerValMin;
        private double _spinnerValMax;
        private double _spinnerFactor;

        public Spinner()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Bounds are checked only in the click handlers, not when SpinnerVal is assigned directly.
        /// </summary>
        public double SpinnerVal
        {
            set { _spinnerVal = value; txtSpin.Text = _spinnerVal.ToString(); }
            get { return _spinnerVal; }
        }

        public double SpinnerValMin
        {
            set { _spinnerValMin = value; }
            get { return _spinnerValMin; }
        }

        public double SpinnerValMax
        {
            set { _spinnerValMax = value; }
            get { return _spinnerValMax; }
        }

        public double SpinnerFactor
        {
            set { _spinnerFactor = value; }
            get { return _spinnerFactor; }
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            txtSpin.Text = SpinnerVal.ToString();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // A step that would pass the maximum is skipped, not clamped: with value 5, factor 2
            // and max 6, 7 exceeds 6, so the value stays 5.
            if (SpinnerVal + SpinnerFactor <= SpinnerValMax)
            {
                SpinnerVal = SpinnerVal + SpinnerFactor;
                txtSpin.Text = SpinnerVal.ToString();
            }
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // A step that would pass the minimum is skipped the same way: with value 1, factor 2
            // and min 0, -1 is below 0, so the value stays 1.
            if (SpinnerVal - SpinnerFactor >= SpinnerValMin)
            {
                SpinnerVal = SpinnerVal - SpinnerFactor;
                txtSpin.Text = SpinnerVal.ToString();
            }
        }
    }
}
