/*
 * Numeric helpers for squaring, degree-radian conversion, wrapping values into a range, clamping,
 * min and max over many values, rounding, and wrapping a double in an Angle. Each nullable
 * overload turns null into NaN and calls the double version, except Sqr, which keeps null as null.
 */
using System;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// Extension methods, etc to extend the Math class in .NET
    /// </summary>
    public static class MathX
    {
        public static double? Sqr(double? val)
        {
            return val * val;
        }

        public static double Sqr(double val)
        {
            return val * val;
        }

        public static double Deg(double rad)
        {
            return rad * (180 / Math.PI);
        }

        public static double Deg(double? rad)
        {
            return Deg(rad ?? double.NaN);
        }

        public static double Rad(double deg)
        {
            return deg * (Math.PI / 180);
        }
        public static double Rad(double? deg)
        {
            return Rad(deg ?? double.NaN);
        }

        public static double Modulo2Pi(double val)
        {
            // Subtracts the nearest whole number of turns, giving a result in [-π, π); for 4 rad,
            // floor(0.637 + 0.5) = 1, so the result is 4 - 2π ≈ -2.283, and π itself maps to -π.
            return val - Math.Floor(val * (1/(2*Math.PI)) + 0.5) * (2 * Math.PI);
        }

        public static double Modulo2Pi(double? val)
        {
            return Modulo2Pi(val ?? double.NaN);
        }

        public static double NormaliseZeroTo1(double val)
        {
            // C# % keeps the sign of the dividend, so -0.25 stays -0.25 here and becomes 0.75
            // after adding 1.
            val %= 1.0;
            if (val < 0)
            {
                val += 1;
                // A tiny negative remainder such as -1e-17 plus 1 rounds to exactly 1.0, which
                // this brings back to 0 to keep the result below 1.
                if (val >= 1.0)
                    val -= 1;
            }
                
            return val;
        }

        public static double NormaliseZeroTo1(double? val)
        {
            return NormaliseZeroTo1(val ?? double.NaN);
        }


        public static double NormaliseZeroTo360(double val)
        {
            // -90 gives 270 and 720 gives 0; NaN passes through because NaN < 0 is false.
            val %= 360.0;
            if (val < 0)
            {
                val += 360;
                if (val >= 360.0)
                    val -= 360;
            }
                

            return val;
        }

        public static double NormaliseZeroTo360(double? val)
        {
            return NormaliseZeroTo360(val ?? double.NaN);
        }

        public static double NormaliseZeroToN(double val, double n)
        {
            // An n of 0 gives NaN from %.
            val %= n;
            if (val < 0)
            {
                val += n;
                if (val >= n)
                    val -= n;
            }

            return val;
        }

        public static double NormaliseZeroToN(double? val, double n)
        {
            return NormaliseZeroToN(val ?? double.NaN, n);
        }

        /// <summary>
        /// Tests min before max, so if min is greater than max, a value below min returns min.
        /// </summary>
        public static T Limit<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0)
                return min;
            if (val.CompareTo(max) > 0)
                return max;
            return val;
        }

        public static double Limit(this double val, double min, double max)
        {
            // Tests max before min, the reverse of the generic version, so with min greater than
            // max any value above max returns max; NaN is returned unchanged.
            return val > max ? max : val < min ? min : val;
        }

        public static int Limit(this int val, int min, int max)
        {
            return val > max ? max : val < min ? min : val;
        }
        public static float Limit(this float val, float min, float max)
        {
            return val > max ? max : val < min ? min : val;
        }

        public static long Limit(this long val, long min, long max)
        {
            return val > max ? max : val < min ? min : val;
        }


        /// <summary>
        /// The first element seeds the result and an empty array returns NaN; Math.Min returns NaN
        /// when either argument is NaN, so any NaN input gives NaN.
        /// </summary>
        public static double MinMany(params double[] inputs)
        {
            var result = double.NaN;
            for (var i = 0; i < inputs.Length; i++)
            {
                if (i == 0)
                    result = inputs[0];
                else
                    result = Math.Min(result, inputs[i]);
            }

            return result;
        }

        public static float MinMany(params float[] inputs)
        {
            var result = float.NaN;
            for (var i = 0; i < inputs.Length; i++)
            {
                if (i == 0)
                    result = inputs[0];
                else
                    result = Math.Min(result, inputs[i]);
            }

            return result;
        }

        /// <summary>
        /// Uses the same seeding as MinMany, so empty input returns NaN.
        /// </summary>
        public static double MaxMany(params double[] inputs)
        {
            var result = double.NaN;
            for (var i = 0; i < inputs.Length; i++)
            {
                if (i == 0)
                    result = inputs[0];
                else
                    result = Math.Max(result, inputs[i]);
            }

            return result;
        }

        public static float MaxMany(params float[] inputs)
        {
            var result = float.NaN;
            for (var i = 0; i < inputs.Length; i++)
            {
                if (i == 0)
                    result = inputs[0];
                else
                    result = Math.Max(result, inputs[i]);
            }

            return result;
        }

        public static int RoundToNearest(double d)
        {
            // Adds 0.5 to the magnitude and truncates, rounding halves away from zero: 2.5 gives 3
            // and -2.5 gives -3, unlike Convert.ToInt32's half-to-even.
            if (d >= 0.0)
                return (int)(d + 0.5);
            return -(int)(-d + 0.5);
        }

        /// <summary>
        /// Units default to degrees when not given.
        /// </summary>
        public static Angle ToAngle(this double val, AngleUnits units = AngleUnits.Degs)
        {
            return new Angle(val, units);
        }
    }
}
