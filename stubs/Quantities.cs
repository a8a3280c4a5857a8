// Stand-in for the vendor's value types, which cannot be had here: quantities, units, pairs and
// stage positions. Each keeps the numbers it is given and returns them.
namespace Rendario.Common.Quantities
{
    /// <summary>
    /// A value in its SI unit.
    /// </summary>
    public class Quantity
    {
        public Quantity()
        {
        }

        public Quantity(double rawValue)
        {
            RawValue = rawValue;
        }

        public double RawValue { get; }

        public static explicit operator double(Quantity quantity)
        {
            return quantity.RawValue;
        }
    }

    public class Current : Quantity
    {
        public Current()
        {
        }

        public Current(double amperes) : base(amperes)
        {
        }
    }

    public class Voltage : Quantity
    {
        public Voltage()
        {
        }

        public Voltage(double volts) : base(volts)
        {
        }
    }

    public class Time : Quantity
    {
        public Time()
        {
        }

        public Time(double seconds) : base(seconds)
        {
        }
    }

    public class Point<T> where T : Quantity
    {
        public Point(T x, T y)
        {
            X = x;
            Y = y;
        }

        public T X { get; }

        public T Y { get; }
    }
}

namespace Rendario.Types
{
    public enum AmpereUnit
    {
        Ampere
    }

    public enum VoltUnit
    {
        Volts
    }

    public enum TimeUnit
    {
        Seconds
    }

    public struct Ampere
    {
        private readonly double amperes;

        public Ampere(double value, AmpereUnit unit)
        {
            amperes = value;
        }

        public double GetValue(AmpereUnit unit)
        {
            return amperes;
        }
    }

    public struct Volt
    {
        private readonly double volts;

        public Volt(double value, VoltUnit unit)
        {
            volts = value;
        }

        public double GetValue(VoltUnit unit)
        {
            return volts;
        }
    }

    public struct Dwell
    {
        private readonly double seconds;

        public Dwell(double value, TimeUnit unit)
        {
            seconds = value;
        }

        public double GetValue(TimeUnit unit)
        {
            return seconds;
        }
    }

    public struct DoublePair
    {
        public DoublePair(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}

namespace Rendario.Applications.Perseus.Base.Types
{
    public struct Length
    {
        public Length(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
    }

    /// <summary>
    /// A stage position; each of its six axes may be unset.
    /// </summary>
    public struct Position
    {
        public Position(double? x, double? y, double? z, double? rotation, double? tilt, double? beamTilt)
        {
            X = x.HasValue ? new Length(x.Value) : (Length?)null;
            Y = y.HasValue ? new Length(y.Value) : (Length?)null;
            Z = z.HasValue ? new Length(z.Value) : (Length?)null;
            Rotation = rotation;
            Tilt = tilt;
            BeamTilt = beamTilt;
        }

        public Length? X { get; }

        public Length? Y { get; }

        public Length? Z { get; }

        public double? Rotation { get; }

        public double? Tilt { get; }

        public double? BeamTilt { get; }
    }
}
