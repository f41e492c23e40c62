// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// The robot configuration of a robtarget: quadrants of axes 1, 4, 6 and the wrist flag, and, when it
    /// was computed from a robot position, the joint values (radians) it came from.
    /// </summary>
    public struct ConfigurationData
    {
        private readonly double[] jointValues;

        public ConfigurationData(int cf1, int cf4, int cf6, int cfx, double[] jointValues = null)
        {
            Cf1 = cf1; Cf4 = cf4; Cf6 = cf6; Cfx = cfx;
            this.jointValues = jointValues == null ? null : (double[])jointValues.Clone();
        }

        /// <summary>The joint values this configuration was computed from; empty when it was not.</summary>
        public double[] GetJointValues() => jointValues == null ? new double[0] : (double[])jointValues.Clone();

        public int Cf1 { get; set; }
        public int Cf4 { get; set; }
        public int Cf6 { get; set; }
        public int Cfx { get; set; }

        public override string ToString() => $"[{Cf1},{Cf4},{Cf6},{Cfx}]";
    }

    /// <summary>The six robot axis values of a joint target (RAPID units: degrees).</summary>
    public struct RobotAxisValues
    {
        public double Rax_1 { get; set; }
        public double Rax_2 { get; set; }
        public double Rax_3 { get; set; }
        public double Rax_4 { get; set; }
        public double Rax_5 { get; set; }
        public double Rax_6 { get; set; }

        public double[] GetAxisValues() => new[] { Rax_1, Rax_2, Rax_3, Rax_4, Rax_5, Rax_6 };

        public static void SetAxisValues(ref RobotAxisValues values, double[] axes)
        {
            values.Rax_1 = axes.Length > 0 ? axes[0] : 0; values.Rax_2 = axes.Length > 1 ? axes[1] : 0;
            values.Rax_3 = axes.Length > 2 ? axes[2] : 0; values.Rax_4 = axes.Length > 3 ? axes[3] : 0;
            values.Rax_5 = axes.Length > 4 ? axes[4] : 0; values.Rax_6 = axes.Length > 5 ? axes[5] : 0;
        }
    }

    /// <summary>The six external axis values of a robtarget or joint target; 9E9 marks an unused axis.</summary>
    public struct ExternalAxisValues
    {
        public double Eax_a { get; set; }
        public double Eax_b { get; set; }
        public double Eax_c { get; set; }
        public double Eax_d { get; set; }
        public double Eax_e { get; set; }
        public double Eax_f { get; set; }

        public double[] GetAxisValues() => new[] { Eax_a, Eax_b, Eax_c, Eax_d, Eax_e, Eax_f };

        public static void SetAxisValues(ref ExternalAxisValues values, double[] axes)
        {
            values.Eax_a = axes.Length > 0 ? axes[0] : 9E9; values.Eax_b = axes.Length > 1 ? axes[1] : 9E9;
            values.Eax_c = axes.Length > 2 ? axes[2] : 9E9; values.Eax_d = axes.Length > 3 ? axes[3] : 9E9;
            values.Eax_e = axes.Length > 4 ? axes[4] : 9E9; values.Eax_f = axes.Length > 5 ? axes[5] : 9E9;
        }
    }
}
