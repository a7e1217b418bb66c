// Stand-in for the XNA framework's math types (vectors, matrices, rectangles, colors); they compute for real.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float E = (float)Math.E;
        public const float Log10E = 0.4342945f;
        public const float Log2E = 1.442695f;
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);

        public static float ToRadians(float degrees) { return (float)(degrees * (Math.PI / 180.0)); }
        public static float ToDegrees(float radians) { return (float)(radians * (180.0 / Math.PI)); }
        public static float Clamp(float value, float min, float max) { value = value > max ? max : value; return value < min ? min : value; }
        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Clamp(amount, 0f, 1f);
            return value1 + (value2 - value1) * (t * t * (3f - 2f * t));
        }
        public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
        public static float Max(float value1, float value2) { return Math.Max(value1, value2); }
        public static float Distance(float value1, float value2) { return Math.Abs(value1 - value2); }
        public static float Barycentric(float value1, float value2, float value3, float amount1, float amount2)
        {
            return value1 + amount1 * (value2 - value1) + amount2 * (value3 - value1);
        }
        public static float Hermite(float value1, float tangent1, float value2, float tangent2, float amount)
        {
            float s = amount, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * value1 + (-2f * s3 + 3f * s2) * value2 + (s3 - 2f * s2 + s) * tangent1 + (s3 - s2) * tangent2;
        }
        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, Math.PI * 2.0);
            if (angle <= -Pi) angle += TwoPi;
            else if (angle > Pi) angle -= TwoPi;
            return angle;
        }
    }

    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
        public static Point Zero { get { return new Point(); } }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public bool Equals(Point other) { return this == other; }
        public override bool Equals(object obj) { return obj is Point && this == (Point)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397); }
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1}}}", X, Y); }
    }

    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = value; Y = value; }

        public static Vector2 Zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 One { get { return new Vector2(1f, 1f); } }
        public static Vector2 UnitX { get { return new Vector2(1f, 0f); } }
        public static Vector2 UnitY { get { return new Vector2(0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public float LengthSquared() { return X * X + Y * Y; }
        public void Normalize() { float inv = 1f / (float)Math.Sqrt(X * X + Y * Y); X *= inv; Y *= inv; }

        public static Vector2 Normalize(Vector2 value) { value.Normalize(); return value; }
        public static void Normalize(ref Vector2 value, out Vector2 result) { result = Normalize(value); }
        public static float Distance(Vector2 a, Vector2 b) { float dx = a.X - b.X, dy = a.Y - b.Y; return (float)Math.Sqrt(dx * dx + dy * dy); }
        public static void Distance(ref Vector2 a, ref Vector2 b, out float result) { result = Distance(a, b); }
        public static float DistanceSquared(Vector2 a, Vector2 b) { float dx = a.X - b.X, dy = a.Y - b.Y; return dx * dx + dy * dy; }
        public static void DistanceSquared(ref Vector2 a, ref Vector2 b, out float result) { result = DistanceSquared(a, b); }
        public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }
        public static void Dot(ref Vector2 a, ref Vector2 b, out float result) { result = Dot(a, b); }
        public static Vector2 Negate(Vector2 v) { return new Vector2(-v.X, -v.Y); }
        public static Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        public static Vector2 Subtract(Vector2 a, Vector2 b) { return a - b; }
        public static Vector2 Multiply(Vector2 a, Vector2 b) { return a * b; }
        public static Vector2 Multiply(Vector2 a, float s) { return a * s; }
        public static Vector2 Divide(Vector2 a, Vector2 b) { return a / b; }
        public static Vector2 Divide(Vector2 a, float d) { return a / d; }
        public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y)); }
        public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)); }
        public static Vector2 Clamp(Vector2 v, Vector2 min, Vector2 max) { return new Vector2(MathHelper.Clamp(v.X, min.X, max.X), MathHelper.Clamp(v.Y, min.Y, max.Y)); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float amount) { return new Vector2(a.X + (b.X - a.X) * amount, a.Y + (b.Y - a.Y) * amount); }
        public static Vector2 SmoothStep(Vector2 a, Vector2 b, float amount) { return new Vector2(MathHelper.SmoothStep(a.X, b.X, amount), MathHelper.SmoothStep(a.Y, b.Y, amount)); }
        public static Vector2 Reflect(Vector2 v, Vector2 normal) { float d = 2f * Dot(v, normal); return new Vector2(v.X - d * normal.X, v.Y - d * normal.Y); }
        public static Vector2 Transform(Vector2 v, Matrix m)
        {
            return new Vector2(v.X * m.M11 + v.Y * m.M21 + m.M41, v.X * m.M12 + v.Y * m.M22 + m.M42);
        }
        public static void Transform(ref Vector2 v, ref Matrix m, out Vector2 result) { result = Transform(v, m); }
        public static Vector2 TransformNormal(Vector2 v, Matrix m)
        {
            return new Vector2(v.X * m.M11 + v.Y * m.M21, v.X * m.M12 + v.Y * m.M22);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 v) { return new Vector2(-v.X, -v.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 v, float s) { return new Vector2(v.X * s, v.Y * s); }
        public static Vector2 operator *(float s, Vector2 v) { return new Vector2(v.X * s, v.Y * s); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
        public static Vector2 operator /(Vector2 v, float d) { float inv = 1f / d; return new Vector2(v.X * inv, v.Y * inv); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public bool Equals(Vector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397); }
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1}}}", X, Y); }
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(Vector2 xy, float z) { X = xy.X; Y = xy.Y; Z = z; }
        public Vector3(float value) { X = value; Y = value; Z = value; }

        public static Vector3 Zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 One { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 UnitX { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 UnitY { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 UnitZ { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 Up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 Down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 Right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 Left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 Forward { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 Backward { get { return new Vector3(0f, 0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }
        public void Normalize() { float inv = 1f / (float)Math.Sqrt(X * X + Y * Y + Z * Z); X *= inv; Y *= inv; Z *= inv; }

        public static Vector3 Normalize(Vector3 value) { value.Normalize(); return value; }
        public static void Normalize(ref Vector3 value, out Vector3 result) { result = Normalize(value); }
        public static float Distance(Vector3 a, Vector3 b) { return (float)Math.Sqrt(DistanceSquared(a, b)); }
        public static void Distance(ref Vector3 a, ref Vector3 b, out float result) { result = Distance(a, b); }
        public static float DistanceSquared(Vector3 a, Vector3 b) { float dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z; return dx * dx + dy * dy + dz * dz; }
        public static void DistanceSquared(ref Vector3 a, ref Vector3 b, out float result) { result = DistanceSquared(a, b); }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static void Dot(ref Vector3 a, ref Vector3 b, out float result) { result = Dot(a, b); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        public static void Cross(ref Vector3 a, ref Vector3 b, out Vector3 result) { result = Cross(a, b); }
        public static Vector3 Negate(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        public static Vector3 Subtract(Vector3 a, Vector3 b) { return a - b; }
        public static Vector3 Multiply(Vector3 a, Vector3 b) { return a * b; }
        public static Vector3 Multiply(Vector3 a, float s) { return a * s; }
        public static Vector3 Divide(Vector3 a, Vector3 b) { return a / b; }
        public static Vector3 Divide(Vector3 a, float d) { return a / d; }
        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)); }
        public static Vector3 Clamp(Vector3 v, Vector3 min, Vector3 max) { return new Vector3(MathHelper.Clamp(v.X, min.X, max.X), MathHelper.Clamp(v.Y, min.Y, max.Y), MathHelper.Clamp(v.Z, min.Z, max.Z)); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t); }
        public static Vector3 SmoothStep(Vector3 a, Vector3 b, float t) { return new Vector3(MathHelper.SmoothStep(a.X, b.X, t), MathHelper.SmoothStep(a.Y, b.Y, t), MathHelper.SmoothStep(a.Z, b.Z, t)); }
        public static Vector3 Reflect(Vector3 v, Vector3 normal) { float d = 2f * Dot(v, normal); return v - normal * d; }
        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43);
        }
        public static void Transform(ref Vector3 v, ref Matrix m, out Vector3 result) { result = Transform(v, m); }
        public static Vector3 TransformNormal(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator *(float s, Vector3 v) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z); }
        public static Vector3 operator /(Vector3 v, float d) { float inv = 1f / d; return new Vector3(v.X * inv, v.Y * inv, v.Z * inv); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919); }
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Z:{2}}}", X, Y, Z); }
    }

    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector2 xy, float z, float w) { X = xy.X; Y = xy.Y; Z = z; W = w; }
        public Vector4(Vector3 xyz, float w) { X = xyz.X; Y = xyz.Y; Z = xyz.Z; W = w; }
        public Vector4(float value) { X = value; Y = value; Z = value; W = value; }

        public static Vector4 Zero { get { return new Vector4(0f); } }
        public static Vector4 One { get { return new Vector4(1f); } }
        public static Vector4 UnitX { get { return new Vector4(1f, 0f, 0f, 0f); } }
        public static Vector4 UnitY { get { return new Vector4(0f, 1f, 0f, 0f); } }
        public static Vector4 UnitZ { get { return new Vector4(0f, 0f, 1f, 0f); } }
        public static Vector4 UnitW { get { return new Vector4(0f, 0f, 0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(LengthSquared()); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z + W * W; }
        public void Normalize() { float inv = 1f / Length(); X *= inv; Y *= inv; Z *= inv; W *= inv; }

        public static Vector4 Normalize(Vector4 value) { value.Normalize(); return value; }
        public static float Distance(Vector4 a, Vector4 b) { return (a - b).Length(); }
        public static float DistanceSquared(Vector4 a, Vector4 b) { return (a - b).LengthSquared(); }
        public static float Dot(Vector4 a, Vector4 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }
        public static Vector4 Negate(Vector4 v) { return -v; }
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t) { return a + (b - a) * t; }
        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }
        public static Vector4 Transform(Vector3 v, Matrix m) { return Transform(new Vector4(v, 1f), m); }
        public static Vector4 Transform(Vector2 v, Matrix m) { return Transform(new Vector4(v.X, v.Y, 0f, 1f), m); }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator -(Vector4 v) { return new Vector4(-v.X, -v.Y, -v.Z, -v.W); }
        public static Vector4 operator *(Vector4 a, Vector4 b) { return new Vector4(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
        public static Vector4 operator *(Vector4 v, float s) { return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s); }
        public static Vector4 operator *(float s, Vector4 v) { return v * s; }
        public static Vector4 operator /(Vector4 a, Vector4 b) { return new Vector4(a.X / b.X, a.Y / b.Y, a.Z / b.Z, a.W / b.W); }
        public static Vector4 operator /(Vector4 v, float d) { return v * (1f / d); }
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public bool Equals(Vector4 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector4 && this == (Vector4)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729); }
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W); }
    }

    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }

        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }
        public Vector3 Right { get { return new Vector3(M11, M12, M13); } set { M11 = value.X; M12 = value.Y; M13 = value.Z; } }
        public Vector3 Left { get { return -Right; } set { Right = -value; } }
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
        public Vector3 Down { get { return -Up; } set { Up = -value; } }
        public Vector3 Backward { get { return new Vector3(M31, M32, M33); } set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
        public Vector3 Forward { get { return -Backward; } set { Backward = -value; } }

        public static Matrix CreateTranslation(float x, float y, float z) { Matrix m = Identity; m.M41 = x; m.M42 = y; m.M43 = z; return m; }
        public static Matrix CreateTranslation(Vector3 position) { return CreateTranslation(position.X, position.Y, position.Z); }
        public static Matrix CreateScale(float x, float y, float z) { Matrix m = Identity; m.M11 = x; m.M22 = y; m.M33 = z; return m; }
        public static Matrix CreateScale(float scale) { return CreateScale(scale, scale, scale); }
        public static Matrix CreateScale(Vector3 scales) { return CreateScale(scales.X, scales.Y, scales.Z); }

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity; m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c; return m;
        }
        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity; m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c; return m;
        }
        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity; m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c; return m;
        }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X, y = axis.Y, z = axis.Z, s = (float)Math.Sin(angle), c = (float)Math.Cos(angle);
            float xx = x * x, yy = y * y, zz = z * z, xy = x * y, xz = x * z, yz = y * z;
            Matrix m = Identity;
            m.M11 = xx + c * (1f - xx); m.M12 = xy - c * xy + s * z; m.M13 = xz - c * xz - s * y;
            m.M21 = xy - c * xy - s * z; m.M22 = yy + c * (1f - yy); m.M23 = yz - c * yz + s * x;
            m.M31 = xz - c * xz + s * y; m.M32 = yz - c * yz - s * x; m.M33 = zz + c * (1f - zz);
            return m;
        }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0f, x.Y, y.Y, z.Y, 0f, x.Z, y.Z, z.Z, 0f,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1f);
        }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= Math.PI) throw new ArgumentOutOfRangeException("fieldOfView");
            if (nearPlaneDistance <= 0f) throw new ArgumentOutOfRangeException("nearPlaneDistance");
            if (farPlaneDistance <= 0f) throw new ArgumentOutOfRangeException("farPlaneDistance");
            if (nearPlaneDistance >= farPlaneDistance) throw new ArgumentOutOfRangeException("nearPlaneDistance");
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f), xScale = yScale / aspectRatio;
            Matrix m = new Matrix();
            m.M11 = xScale; m.M22 = yScale;
            m.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance); m.M34 = -1f;
            m.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return m;
        }
        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
        {
            Matrix m = Identity;
            m.M11 = 2f / (right - left); m.M22 = 2f / (top - bottom); m.M33 = 1f / (zNearPlane - zFarPlane);
            m.M41 = (left + right) / (left - right); m.M42 = (top + bottom) / (bottom - top); m.M43 = zNearPlane / (zNearPlane - zFarPlane);
            return m;
        }
        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            return CreateOrthographicOffCenter(-width / 2f, width / 2f, -height / 2f, height / 2f, zNearPlane, zFarPlane);
        }

        public static Matrix Transpose(Matrix m)
        {
            return new Matrix(m.M11, m.M21, m.M31, m.M41, m.M12, m.M22, m.M32, m.M42, m.M13, m.M23, m.M33, m.M43, m.M14, m.M24, m.M34, m.M44);
        }
        public float Determinant()
        {
            float a = M33 * M44 - M34 * M43, b = M32 * M44 - M34 * M42, c = M32 * M43 - M33 * M42;
            float d = M31 * M44 - M34 * M41, e = M31 * M43 - M33 * M41, f = M31 * M42 - M32 * M41;
            return M11 * (M22 * a - M23 * b + M24 * c) - M12 * (M21 * a - M23 * d + M24 * e)
                 + M13 * (M21 * b - M22 * d + M24 * f) - M14 * (M21 * c - M22 * e + M23 * f);
        }
        public static Matrix Invert(Matrix m)
        {
            float[] a = { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
            float[] r = new float[16];
            r[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
            r[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
            r[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
            r[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
            r[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
            r[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
            r[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
            r[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
            r[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
            r[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
            r[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
            r[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
            r[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
            r[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
            r[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
            r[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
            float inv = 1f / (a[0] * r[0] + a[1] * r[4] + a[2] * r[8] + a[3] * r[12]);
            return new Matrix(r[0] * inv, r[1] * inv, r[2] * inv, r[3] * inv, r[4] * inv, r[5] * inv, r[6] * inv, r[7] * inv,
                r[8] * inv, r[9] * inv, r[10] * inv, r[11] * inv, r[12] * inv, r[13] * inv, r[14] * inv, r[15] * inv);
        }
        public static void Invert(ref Matrix m, out Matrix result) { result = Invert(m); }

        public static Matrix Multiply(Matrix a, Matrix b) { return a * b; }
        public static void Multiply(ref Matrix a, ref Matrix b, out Matrix result) { result = a * b; }
        public static Matrix Lerp(Matrix a, Matrix b, float t) { return a + (b - a) * t; }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43, a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43, a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43, a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41, a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43, a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }
        public static Matrix operator *(Matrix m, float s)
        {
            return new Matrix(m.M11 * s, m.M12 * s, m.M13 * s, m.M14 * s, m.M21 * s, m.M22 * s, m.M23 * s, m.M24 * s,
                m.M31 * s, m.M32 * s, m.M33 * s, m.M34 * s, m.M41 * s, m.M42 * s, m.M43 * s, m.M44 * s);
        }
        public static Matrix operator *(float s, Matrix m) { return m * s; }
        public static Matrix operator +(Matrix a, Matrix b)
        {
            return new Matrix(a.M11 + b.M11, a.M12 + b.M12, a.M13 + b.M13, a.M14 + b.M14, a.M21 + b.M21, a.M22 + b.M22, a.M23 + b.M23, a.M24 + b.M24,
                a.M31 + b.M31, a.M32 + b.M32, a.M33 + b.M33, a.M34 + b.M34, a.M41 + b.M41, a.M42 + b.M42, a.M43 + b.M43, a.M44 + b.M44);
        }
        public static Matrix operator -(Matrix a, Matrix b) { return a + (-b); }
        public static Matrix operator -(Matrix m) { return m * -1f; }
        public static bool operator ==(Matrix a, Matrix b)
        {
            return a.M11 == b.M11 && a.M12 == b.M12 && a.M13 == b.M13 && a.M14 == b.M14 && a.M21 == b.M21 && a.M22 == b.M22 && a.M23 == b.M23 && a.M24 == b.M24
                && a.M31 == b.M31 && a.M32 == b.M32 && a.M33 == b.M33 && a.M34 == b.M34 && a.M41 == b.M41 && a.M42 == b.M42 && a.M43 == b.M43 && a.M44 == b.M44;
        }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }

        public bool Equals(Matrix other) { return this == other; }
        public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
        public override int GetHashCode()
        {
            int h = 17;
            foreach (float f in new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 }) h = h * 31 + f.GetHashCode();
            return h;
        }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.CurrentCulture;
            return "{ " + string.Format(c, "{{M11:{0} M12:{1} M13:{2} M14:{3}}} ", M11, M12, M13, M14)
                + string.Format(c, "{{M21:{0} M22:{1} M23:{2} M24:{3}}} ", M21, M22, M23, M24)
                + string.Format(c, "{{M31:{0} M32:{1} M33:{2} M34:{3}}} ", M31, M32, M33, M34)
                + string.Format(c, "{{M41:{0} M42:{1} M43:{2} M44:{3}}} ", M41, M42, M43, M44) + "}";
        }
    }

    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public static Rectangle Empty { get { return new Rectangle(); } }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
        public Point Location { get { return new Point(X, Y); } set { X = value.X; Y = value.Y; } }
        public bool IsEmpty { get { return X == 0 && Y == 0 && Width == 0 && Height == 0; } }

        public bool Contains(int x, int y) { return X <= x && x < X + Width && Y <= y && y < Y + Height; }
        public bool Contains(Point value) { return Contains(value.X, value.Y); }
        public bool Contains(Vector2 value) { return X <= value.X && value.X < X + Width && Y <= value.Y && value.Y < Y + Height; }
        public bool Contains(Rectangle value) { return X <= value.X && value.X + value.Width <= X + Width && Y <= value.Y && value.Y + value.Height <= Y + Height; }
        public bool Intersects(Rectangle value) { return value.X < X + Width && X < value.X + value.Width && value.Y < Y + Height && Y < value.Y + value.Height; }
        public void Inflate(int horizontalAmount, int verticalAmount) { X -= horizontalAmount; Y -= verticalAmount; Width += horizontalAmount * 2; Height += verticalAmount * 2; }
        public void Offset(int offsetX, int offsetY) { X += offsetX; Y += offsetY; }
        public void Offset(Point amount) { X += amount.X; Y += amount.Y; }

        public static Rectangle Intersect(Rectangle a, Rectangle b)
        {
            int left = Math.Max(a.X, b.X), top = Math.Max(a.Y, b.Y), right = Math.Min(a.Right, b.Right), bottom = Math.Min(a.Bottom, b.Bottom);
            return right > left && bottom > top ? new Rectangle(left, top, right - left, bottom - top) : Empty;
        }
        public static Rectangle Union(Rectangle a, Rectangle b)
        {
            int left = Math.Min(a.X, b.X), top = Math.Min(a.Y, b.Y);
            return new Rectangle(left, top, Math.Max(a.Right, b.Right) - left, Math.Max(a.Bottom, b.Bottom) - top);
        }

        public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
        public bool Equals(Rectangle other) { return this == other; }
        public override bool Equals(object obj) { return obj is Rectangle && this == (Rectangle)obj; }
        public override int GetHashCode() { return X ^ (Y * 397) ^ (Width * 7919) ^ (Height * 104729); }
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height); }
    }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        private uint packed; // A B G R, R in the lowest byte, as XNA packs it

        public byte R { get { return (byte)packed; } set { packed = (packed & 0xFFFFFF00u) | value; } }
        public byte G { get { return (byte)(packed >> 8); } set { packed = (packed & 0xFFFF00FFu) | ((uint)value << 8); } }
        public byte B { get { return (byte)(packed >> 16); } set { packed = (packed & 0xFF00FFFFu) | ((uint)value << 16); } }
        public byte A { get { return (byte)(packed >> 24); } set { packed = (packed & 0x00FFFFFFu) | ((uint)value << 24); } }
        public uint PackedValue { get { return packed; } set { packed = value; } }

        private static byte ClampI(int v) { return (byte)(v < 0 ? 0 : v > 255 ? 255 : v); }
        private static byte ClampF(float v) { return ClampI((int)Math.Round(MathHelper.Clamp(v, 0f, 1f) * 255f)); }

        public Color(byte r, byte g, byte b, byte a) { packed = r | ((uint)g << 8) | ((uint)b << 16) | ((uint)a << 24); }
        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(int r, int g, int b, int a) : this(ClampI(r), ClampI(g), ClampI(b), ClampI(a)) { }
        public Color(int r, int g, int b) : this(ClampI(r), ClampI(g), ClampI(b), (byte)255) { }
        public Color(float r, float g, float b, float a) : this(ClampF(r), ClampF(g), ClampF(b), ClampF(a)) { }
        public Color(float r, float g, float b) : this(ClampF(r), ClampF(g), ClampF(b), (byte)255) { }
        public Color(Vector3 v) : this(v.X, v.Y, v.Z) { }
        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }
        public Color(Color rgb, int a) : this(rgb.R, rgb.G, rgb.B, ClampI(a)) { }
        public Color(Color rgb, float a) : this(rgb.R, rgb.G, rgb.B, ClampF(a)) { }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        public static Color Lerp(Color a, Color b, float amount)
        {
            return new Color(
                (int)(a.R + (b.R - a.R) * amount), (int)(a.G + (b.G - a.G) * amount),
                (int)(a.B + (b.B - a.B) * amount), (int)(a.A + (b.A - a.A) * amount));
        }
        public static Color Multiply(Color c, float scale) { return c * scale; }
        public static Color FromNonPremultiplied(int r, int g, int b, int a) { return new Color(r * a / 255, g * a / 255, b * a / 255, a); }
        public static Color FromNonPremultiplied(Vector4 v) { return new Color(v.X * v.W, v.Y * v.W, v.Z * v.W, v.W); }

        public static Color operator *(Color c, float scale)
        {
            return new Color((int)(c.R * scale), (int)(c.G * scale), (int)(c.B * scale), (int)(c.A * scale));
        }
        public static Color operator *(float scale, Color c) { return c * scale; }
        public static bool operator ==(Color a, Color b) { return a.packed == b.packed; }
        public static bool operator !=(Color a, Color b) { return a.packed != b.packed; }
        public bool Equals(Color other) { return packed == other.packed; }
        public override bool Equals(object obj) { return obj is Color && ((Color)obj).packed == packed; }
        public override int GetHashCode() { return packed.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A); }

        private static Color C(byte r, byte g, byte b) { return new Color(r, g, b, (byte)255); }
        public static Color Transparent { get { return new Color((byte)0, (byte)0, (byte)0, (byte)0); } }
        public static Color TransparentBlack { get { return new Color((byte)0, (byte)0, (byte)0, (byte)0); } }
        public static Color TransparentWhite { get { return new Color((byte)255, (byte)255, (byte)255, (byte)0); } }
        public static Color Black { get { return C(0, 0, 0); } }
        public static Color White { get { return C(255, 255, 255); } }
        public static Color Red { get { return C(255, 0, 0); } }
        public static Color Green { get { return C(0, 128, 0); } }
        public static Color Blue { get { return C(0, 0, 255); } }
        public static Color Lime { get { return C(0, 255, 0); } }
        public static Color Yellow { get { return C(255, 255, 0); } }
        public static Color Cyan { get { return C(0, 255, 255); } }
        public static Color Aqua { get { return C(0, 255, 255); } }
        public static Color Magenta { get { return C(255, 0, 255); } }
        public static Color Fuchsia { get { return C(255, 0, 255); } }
        public static Color Gray { get { return C(128, 128, 128); } }
        public static Color DarkGray { get { return C(169, 169, 169); } }
        public static Color LightGray { get { return C(211, 211, 211); } }
        public static Color DimGray { get { return C(105, 105, 105); } }
        public static Color Silver { get { return C(192, 192, 192); } }
        public static Color SlateGray { get { return C(112, 128, 144); } }
        public static Color DarkSlateGray { get { return C(47, 79, 79); } }
        public static Color WhiteSmoke { get { return C(245, 245, 245); } }
        public static Color Orange { get { return C(255, 165, 0); } }
        public static Color DarkOrange { get { return C(255, 140, 0); } }
        public static Color OrangeRed { get { return C(255, 69, 0); } }
        public static Color Tomato { get { return C(255, 99, 71); } }
        public static Color Coral { get { return C(255, 127, 80); } }
        public static Color Salmon { get { return C(250, 128, 114); } }
        public static Color LightCoral { get { return C(240, 128, 128); } }
        public static Color Crimson { get { return C(220, 20, 60); } }
        public static Color Firebrick { get { return C(178, 34, 34); } }
        public static Color DarkRed { get { return C(139, 0, 0); } }
        public static Color Maroon { get { return C(128, 0, 0); } }
        public static Color Brown { get { return C(165, 42, 42); } }
        public static Color Sienna { get { return C(160, 82, 45); } }
        public static Color Chocolate { get { return C(210, 105, 30); } }
        public static Color Peru { get { return C(205, 133, 63); } }
        public static Color SandyBrown { get { return C(244, 164, 96); } }
        public static Color Tan { get { return C(210, 180, 140); } }
        public static Color Wheat { get { return C(245, 222, 179); } }
        public static Color Beige { get { return C(245, 245, 220); } }
        public static Color Ivory { get { return C(255, 255, 240); } }
        public static Color Linen { get { return C(250, 240, 230); } }
        public static Color Snow { get { return C(255, 250, 250); } }
        public static Color Gold { get { return C(255, 215, 0); } }
        public static Color Goldenrod { get { return C(218, 165, 32); } }
        public static Color Khaki { get { return C(240, 230, 140); } }
        public static Color LightYellow { get { return C(255, 255, 224); } }
        public static Color GreenYellow { get { return C(173, 255, 47); } }
        public static Color YellowGreen { get { return C(154, 205, 50); } }
        public static Color Chartreuse { get { return C(127, 255, 0); } }
        public static Color LawnGreen { get { return C(124, 252, 0); } }
        public static Color LimeGreen { get { return C(50, 205, 50); } }
        public static Color LightGreen { get { return C(144, 238, 144); } }
        public static Color PaleGreen { get { return C(152, 251, 152); } }
        public static Color SpringGreen { get { return C(0, 255, 127); } }
        public static Color SeaGreen { get { return C(46, 139, 87); } }
        public static Color MediumSeaGreen { get { return C(60, 179, 113); } }
        public static Color ForestGreen { get { return C(34, 139, 34); } }
        public static Color DarkGreen { get { return C(0, 100, 0); } }
        public static Color Olive { get { return C(128, 128, 0); } }
        public static Color Teal { get { return C(0, 128, 128); } }
        public static Color Turquoise { get { return C(64, 224, 208); } }
        public static Color LightBlue { get { return C(173, 216, 230); } }
        public static Color SkyBlue { get { return C(135, 206, 235); } }
        public static Color DeepSkyBlue { get { return C(0, 191, 255); } }
        public static Color DodgerBlue { get { return C(30, 144, 255); } }
        public static Color CornflowerBlue { get { return C(100, 149, 237); } }
        public static Color SteelBlue { get { return C(70, 130, 180); } }
        public static Color RoyalBlue { get { return C(65, 105, 225); } }
        public static Color DarkBlue { get { return C(0, 0, 139); } }
        public static Color Navy { get { return C(0, 0, 128); } }
        public static Color MidnightBlue { get { return C(25, 25, 112); } }
        public static Color Lavender { get { return C(230, 230, 250); } }
        public static Color Purple { get { return C(128, 0, 128); } }
        public static Color Indigo { get { return C(75, 0, 130); } }
        public static Color Violet { get { return C(238, 130, 238); } }
        public static Color DarkViolet { get { return C(148, 0, 211); } }
        public static Color BlueViolet { get { return C(138, 43, 226); } }
        public static Color MediumPurple { get { return C(147, 112, 219); } }
        public static Color Orchid { get { return C(218, 112, 214); } }
        public static Color Plum { get { return C(221, 160, 221); } }
        public static Color Pink { get { return C(255, 192, 203); } }
        public static Color HotPink { get { return C(255, 105, 180); } }
        public static Color DeepPink { get { return C(255, 20, 147); } }
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
    }
}
