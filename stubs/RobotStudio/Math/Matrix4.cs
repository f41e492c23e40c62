// Stand-in of the RobotStudio host's API (ABB.Robotics.Math), written from the add-in's calls.
using System;

namespace ABB.Robotics.Math
{
    /// <summary>
    /// A rigid (or general) 4x4 transformation, rows r, columns c, translation in column 3.
    /// A default-constructed matrix is the identity. Instances never share storage that changes.
    /// </summary>
    public struct Matrix4
    {
        private double[] m; // row-major, 16 values; null means identity

        private Matrix4(double[] values) { m = values; }

        public static Matrix4 Identity => new Matrix4(null);

        /// <summary>A pure translation.</summary>
        public Matrix4(Vector3 translation) : this(null)
        {
            Translation = translation;
        }

        /// <summary>A translation with a rotation of Euler angles about Z, then Y, then X (radians).</summary>
        public Matrix4(Vector3 translation, Vector3 eulerZYX) : this(null)
        {
            double cz = System.Math.Cos(eulerZYX.z), sz = System.Math.Sin(eulerZYX.z);
            double cy = System.Math.Cos(eulerZYX.y), sy = System.Math.Sin(eulerZYX.y);
            double cx = System.Math.Cos(eulerZYX.x), sx = System.Math.Sin(eulerZYX.x);
            m = new double[]
            {
                cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx, translation.x,
                sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx, translation.y,
                -sy,     cy * sx,                cy * cx,                translation.z,
                0, 0, 0, 1
            };
        }

        public double this[int row, int column]
        {
            get => m == null ? (row == column ? 1.0 : 0.0) : m[row * 4 + column];
            set { double[] v = Values(); v[row * 4 + column] = value; m = v; }
        }

        private double[] Values()
        {
            double[] v = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    v[r * 4 + c] = this[r, c];
            return v;
        }

        public Vector3 Translation
        {
            get => new Vector3(this[0, 3], this[1, 3], this[2, 3]);
            set { double[] v = Values(); v[3] = value.x; v[7] = value.y; v[11] = value.z; m = v; }
        }

        public Vector3 UpperLeftColumn(int column) => new Vector3(this[0, column], this[1, column], this[2, column]);

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            double[] v = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a[r, k] * b[k, c];
                    v[r * 4 + c] = s;
                }
            return new Matrix4(v);
        }

        /// <summary>The general inverse (Gauss-Jordan).</summary>
        public Matrix4 Inverse()
        {
            double[] a = Values();
            double[] inv = Identity.Values();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (System.Math.Abs(a[r * 4 + col]) > System.Math.Abs(a[pivot * 4 + col]))
                        pivot = r;
                if (System.Math.Abs(a[pivot * 4 + col]) < 1e-15)
                    throw new InvalidOperationException("Matrix is singular");
                for (int c = 0; c < 4; c++)
                {
                    (a[col * 4 + c], a[pivot * 4 + c]) = (a[pivot * 4 + c], a[col * 4 + c]);
                    (inv[col * 4 + c], inv[pivot * 4 + c]) = (inv[pivot * 4 + c], inv[col * 4 + c]);
                }
                double d = a[col * 4 + col];
                for (int c = 0; c < 4; c++) { a[col * 4 + c] /= d; inv[col * 4 + c] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r * 4 + col];
                    for (int c = 0; c < 4; c++) { a[r * 4 + c] -= f * a[col * 4 + c]; inv[r * 4 + c] -= f * inv[col * 4 + c]; }
                }
            }
            return new Matrix4(inv);
        }

        /// <summary>Inverts this matrix, taking it to be rigid (rotation and translation).</summary>
        public void InvertRigid()
        {
            double[] v = Identity.Values();
            Vector3 t = Translation;
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                    v[r * 4 + c] = this[c, r];
                v[r * 4 + 3] = -(this[0, r] * t.x + this[1, r] * t.y + this[2, r] * t.z);
            }
            m = v;
        }

        /// <summary>Makes the rotation part orthonormal again (removes rounding).</summary>
        public void CleanRigid()
        {
            Vector3 x = UpperLeftColumn(0).Normalized();
            Vector3 y = UpperLeftColumn(1);
            Vector3 z = x.Cross(y).Normalized();
            y = z.Cross(x);
            double[] v = Values();
            Vector3[] cols = { x, y, z };
            for (int c = 0; c < 3; c++) { v[c] = cols[c].x; v[4 + c] = cols[c].y; v[8 + c] = cols[c].z; }
            v[12] = v[13] = v[14] = 0; v[15] = 1;
            m = v;
        }
    }
}
