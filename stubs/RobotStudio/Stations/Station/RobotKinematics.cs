// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Collections.Generic;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// The kinematics of the stand-in robot, a plain six-axis device: J1 turns the column about the base's
    /// z axis, J2 moves the arm up and down the column, J3 moves it in and out radially, and J4, J5, J6 form
    /// a ZYZ wrist whose flange points along the arm at J5 = 0. Units: radians and metres.
    /// A pose generally has several solutions: the wrist flip (sign of J5) and full turns of J1, J4, J6.
    /// </summary>
    internal static class RobotKinematics
    {
        /// <summary>Height of the arm above the base at J2 = 0.</summary>
        internal const double ColumnHeight = 0.5;

        /// <summary>Radial distance of the wrist centre from the column at J3 = 0.</summary>
        internal const double ArmOffset = 0.2;

        /// <summary>Distance from the wrist centre to the flange along the flange's z axis.</summary>
        internal const double FlangeOffset = 0.1;

        internal static readonly double[] LowerLimits =
            { -System.Math.PI, -0.5, 0.0, Globals.DegToRad(-200), Globals.DegToRad(-120), Globals.DegToRad(-400) };

        internal static readonly double[] UpperLimits =
            { System.Math.PI, 1.5, 1.3, Globals.DegToRad(200), Globals.DegToRad(120), Globals.DegToRad(400) };

        internal static readonly JointType[] JointTypes =
            { JointType.Rotational, JointType.Linear, JointType.Linear, JointType.Rotational, JointType.Rotational, JointType.Rotational };

        /// <summary>Joint values of a new robot: arm half way up, flange pointing down.</summary>
        internal static readonly double[] HomePosition = { 0, 0.5, 0.4, 0, System.Math.PI / 2, 0 };

        private const double Tolerance = 1e-6;
        private const double Quarter = System.Math.PI / 2;
        private const double FullTurn = 2 * System.Math.PI;

        private static Matrix4 Rz(double a) => new Matrix4(new Vector3(0, 0, 0), new Vector3(0, 0, a));
        private static Matrix4 Ry(double a) => new Matrix4(new Vector3(0, 0, 0), new Vector3(0, a, 0));
        private static Matrix4 Move(double x, double y, double z) => new Matrix4(new Vector3(x, y, z));

        /// <summary>The flange's pose in the robot's base frame at these joint values.</summary>
        internal static Matrix4 Forward(double[] q)
        {
            return Rz(q[0]) * Move(ArmOffset + q[2], 0, ColumnHeight + q[1]) * Ry(Quarter)
                * Rz(q[3]) * Ry(q[4]) * Rz(q[5]) * Move(0, 0, FlangeOffset);
        }

        internal static bool InsideLimits(double[] q)
        {
            if (q == null || q.Length != 6)
                return false;
            for (int i = 0; i < 6; i++)
                if (double.IsNaN(q[i]) || q[i] < LowerLimits[i] - Tolerance || q[i] > UpperLimits[i] + Tolerance)
                    return false;
            return true;
        }

        /// <summary>The configuration of a robot position: quadrants of J1, J4, J6 as RAPID counts them, and the wrist flip.</summary>
        internal static ConfigurationData Configuration(double[] q, bool keepJointValues)
        {
            return new ConfigurationData(Quadrant(q[0]), Quadrant(q[3]), Quadrant(q[5]), q[4] < -Tolerance ? 1 : 0,
                keepJointValues ? q : null);
        }

        private static int Quadrant(double angle) => (int)System.Math.Floor(angle / Quarter + 1e-9);

        /// <summary>True when the joint values are in the given configuration (a value on a quadrant's border is in both).</summary>
        internal static bool HasConfiguration(double[] q, ConfigurationData cfg)
        {
            return InQuadrant(q[0], cfg.Cf1) && InQuadrant(q[3], cfg.Cf4) && InQuadrant(q[5], cfg.Cf6)
                && (cfg.Cfx == 1 ? q[4] <= Tolerance : q[4] >= -Tolerance);
        }

        private static bool InQuadrant(double angle, int quadrant)
            => angle >= quadrant * Quarter - Tolerance && angle <= (quadrant + 1) * Quarter + Tolerance;

        /// <summary>
        /// Every solution that puts the flange at this pose (in the base frame). Turns of J1, J4, J6 by a full
        /// circle are included when <paramref name="withTurns"/>; otherwise those joints stay within half a turn.
        /// Without <paramref name="insideLimits"/>, J1, J4, J6 are not limited and J2, J3, J5 only checked for
        /// the wrist to exist. <paramref name="seed"/> resolves the wrist singularity (J5 = 0).
        /// </summary>
        internal static List<double[]> Inverse(Matrix4 flange, double[] seed, bool withTurns, bool insideLimits)
        {
            var solutions = new List<double[]>();
            Vector3 z = flange.UpperLeftColumn(2);
            Vector3 w = flange.Translation - z * FlangeOffset;
            double reach = System.Math.Sqrt(w.x * w.x + w.y * w.y);
            double heading = System.Math.Atan2(w.y, w.x);
            double q2 = w.z - ColumnHeight;

            // The arm facing the wrist centre, or facing away from it with a negative radial position.
            for (int facing = 0; facing < 2; facing++)
            {
                if (facing == 1 && reach < Tolerance)
                    break; // on the column's axis both ways are the same
                double q1 = facing == 0 ? heading : Normalize(heading + System.Math.PI);
                double q3 = facing == 0 ? reach - ArmOffset : -reach - ArmOffset;
                Matrix4 armFrame = Rz(q1) * Ry(Quarter);
                armFrame.InvertRigid();
                Matrix4 wrist = armFrame * flange;

                foreach (double[] wq in Wrist(wrist, seed))
                {
                    foreach (double t1 in Turns(q1, 0, withTurns, insideLimits))
                        foreach (double t4 in Turns(wq[0], 3, withTurns, insideLimits))
                            foreach (double t6 in Turns(wq[2], 5, withTurns, insideLimits))
                            {
                                double[] q = { t1, q2, q3, t4, wq[1], t6 };
                                if (!insideLimits || InsideLimits(q))
                                    solutions.Add(q);
                            }
                }
            }
            return solutions;
        }

        /// <summary>J4, J5, J6 of a wrist rotation Rz(J4) Ry(J5) Rz(J6): the two flips, or one at the singularity.</summary>
        private static IEnumerable<double[]> Wrist(Matrix4 r, double[] seed)
        {
            double c5 = System.Math.Max(-1, System.Math.Min(1, r[2, 2]));
            double s5 = System.Math.Sqrt(1 - c5 * c5);
            if (s5 < 1e-9)
            {
                if (c5 < 0)
                    yield break; // J5 at half a turn: outside every wrist's reach
                double sum = System.Math.Atan2(r[1, 0], r[0, 0]);
                double q4 = seed != null && seed.Length == 6 ? seed[3] : 0;
                yield return new[] { q4, 0.0, Normalize(sum - q4) };
                yield break;
            }
            double q5 = System.Math.Atan2(s5, c5);
            double a4 = System.Math.Atan2(r[1, 2], r[0, 2]);
            double a6 = System.Math.Atan2(r[2, 1], -r[2, 0]);
            yield return new[] { a4, q5, a6 };
            yield return new[] { Normalize(a4 + System.Math.PI), -q5, Normalize(a6 + System.Math.PI) };
        }

        /// <summary>The angle and, when asked, the angle plus or minus whole turns that stay within the joint's limits.</summary>
        private static IEnumerable<double> Turns(double angle, int joint, bool withTurns, bool insideLimits)
        {
            yield return angle;
            if (!withTurns)
                yield break;
            double lower = insideLimits ? LowerLimits[joint] : -2 * FullTurn;
            double upper = insideLimits ? UpperLimits[joint] : 2 * FullTurn;
            for (double a = angle + FullTurn; a <= upper + Tolerance; a += FullTurn)
                yield return a;
            for (double a = angle - FullTurn; a >= lower - Tolerance; a -= FullTurn)
                yield return a;
        }

        /// <summary>An angle in (-pi, pi].</summary>
        internal static double Normalize(double a)
        {
            a = System.Math.IEEERemainder(a, FullTurn);
            return a <= -System.Math.PI ? a + FullTurn : a;
        }

        /// <summary>The squared distance between two robot positions (radians and metres).</summary>
        internal static double Distance(double[] a, double[] b)
        {
            double d = 0;
            for (int i = 0; i < 6; i++)
                d += (a[i] - b[i]) * (a[i] - b[i]);
            return d;
        }
    }
}
