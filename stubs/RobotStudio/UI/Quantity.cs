// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.UI), written from the add-in's calls.
using System.Globalization;

namespace ABB.Robotics.RobotStudio.UI
{
    /// <summary>A physical quantity and the unit the user sees it in.</summary>
    public class Quantity
    {
        private Quantity(MeasuringUnit unit)
        {
            ActiveMeasuringUnit = unit;
        }

        /// <summary>Lengths: metres inside, millimetres shown.</summary>
        public static Quantity Length { get; } = new Quantity(new MeasuringUnit("mm", 1000.0));

        /// <summary>Angles: radians inside, degrees shown.</summary>
        public static Quantity Angle { get; } = new Quantity(new MeasuringUnit("deg", 180.0 / System.Math.PI));

        public MeasuringUnit ActiveMeasuringUnit { get; }
    }

    /// <summary>A unit shown to the user, and its factor from the SI unit.</summary>
    public class MeasuringUnit
    {
        internal MeasuringUnit(string symbol, double factorFromSI)
        {
            Symbol = symbol;
            FactorFromSI = factorFromSI;
        }

        public string Symbol { get; }
        public double FactorFromSI { get; }

        /// <summary>The SI value in this unit, with two decimals and the unit's symbol: "1234.50 mm".</summary>
        public string ConvertFromSIToDisplayString(double value)
        {
            return (value * FactorFromSI).ToString("0.00", CultureInfo.InvariantCulture) + " " + Symbol;
        }
    }
}
