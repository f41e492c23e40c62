// Stand-in of the RobotStudio host's API (ABB.Robotics.Math), written from the add-in's calls.
using System;

namespace ABB.Robotics.Math
{
    /// <summary>A point or direction in metres.</summary>
    public struct Vector3
    {
        public double x, y, z;

        public Vector3(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public double Length() => System.Math.Sqrt(x * x + y * y + z * z);
        public Vector3 Cross(Vector3 v) => new Vector3(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        public Vector3 Normalized() { double l = Length(); return l == 0 ? this : this * (1 / l); }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, double s) => new Vector3(a.x * s, a.y * s, a.z * s);

        public override string ToString() => $"[{x:0.####},{y:0.####},{z:0.####}]";
    }

    public static class Globals
    {
        public static double RadToDeg(double radians) => radians * 180.0 / System.Math.PI;
        public static double DegToRad(double degrees) => degrees * System.Math.PI / 180.0;
    }
}
