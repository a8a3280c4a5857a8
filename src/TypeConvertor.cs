/*
 * Helpers that move points, rectangles and quantities between Windows types, Rendario pair types
 * and the Rendario quantity types. Each current, voltage and dwell conversion has a matching
 * reverse method, and both directions go through a single fixed unit.
 */
namespace Plugin.SEM.Infrastructure
{
    using Rendario.Common.Quantities;
    using Rendario.Types;
    using Plugin.SEM.Interfaces;
    using System;
    using System.Windows;
    using RendarioCommonType = Rendario.Common.Quantities.Current;
    using RendarioType = Rendario.Types.Ampere;
    using RendarioTypeDwell = Rendario.Types.Dwell;
    using RendarioTypeVolt = Rendario.Types.Volt;

    public static class TypeConvertor
    {

        #region From SBF to Rendario Objects

        public static DoublePair ToDoublePair(Point point)
        {
            return new DoublePair(point.X, point.Y);
        }

        public static DoublePair ToDoublePair(Pair<double> point)
        {
            return new DoublePair(point.X, point.Y);
        }

        #endregion

        #region From Rendario To SBF

        public static Point ToWindowsPoint(Pair<double> point)
        {
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// Activator builds each axis through a constructor of T taking one double. The new()
        /// constraint only guarantees a parameterless one, so a T without a double constructor
        /// fails at run time here.
        /// </summary>
        public static Rendario.Common.Quantities.Point<T> ToCommonPoint<T>(Pair<double> point) where T : Quantity, new()
        {
            return new Rendario.Common.Quantities.Point<T>((T)Activator.CreateInstance(typeof(T), point.X), (T)Activator.CreateInstance(typeof(T), point.Y));
        }
        #endregion

        /// <summary>
        /// Width and height are taken as Right minus Left and Bottom minus Top. For example, Left
        /// 10 and Right 30 give width 20. Right below Left or Bottom above Top gives a negative
        /// size, which the Windows Size constructor rejects.
        /// </summary>
        public static Rect ToWindowsRect(IReducedAreaLoc reducedAreaLocation)
        {
            return new Rect
            {
                Location = new Point(reducedAreaLocation.Left, reducedAreaLocation.Top),
                Size = new Size(reducedAreaLocation.Right - reducedAreaLocation.Left, reducedAreaLocation.Bottom - reducedAreaLocation.Top)
            };
        }

        #region C# <-> Rendario Objects
        /// <summary>
        /// The Rendario ampere value is always built and read back in amperes, so this method and
        /// ToQuantity below work as a pair with the same unit.
        /// </summary>
        public static RendarioType ToRendarioType(this RendarioCommonType value)
        {
            return new RendarioType((double)value, AmpereUnit.Ampere);
        }

        public static RendarioCommonType ToQuantity(this RendarioType value)
        {
            return new RendarioCommonType(value.GetValue(AmpereUnit.Ampere));
        }

        /// <summary>
        /// As with current, voltage goes both ways in volts.
        /// </summary>
        public static RendarioTypeVolt ToRendarioType(this Voltage value)
        {
            return new RendarioTypeVolt((double)value, VoltUnit.Volts);
        }

        public static Voltage ToQuantity(this RendarioTypeVolt value)
        {
            return new Voltage(value.GetValue(VoltUnit.Volts));
        }

        /// <summary>
        /// Dwell time goes both ways in seconds.
        /// </summary>
        public static RendarioTypeDwell ToRendarioType(this Time value)
        {
            return new RendarioTypeDwell((double)value, TimeUnit.Seconds);
        }

        public static Time ToQuantity(this RendarioTypeDwell value)
        {
            return new Time(value.GetValue(TimeUnit.Seconds));
        }
        #endregion
    }
}
