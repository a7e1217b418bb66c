// Stand-in for the host game's helper functions: plain bodies, geometry that the mod's own code rests on, and the
// save file's compression (GZip), only what the mod uses.
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ship_Game
{
    public static class HelperFunctions
    {
        public static int GetRandomIndex(int count) => RandomMath.Random.Next(count);

        /// <summary>
        /// In this stub the angle and distance are ignored and the center itself comes back, unlike
        /// the host game, which returns the point that lies that distance from the center along the
        /// given angle.
        /// </summary>
        public static Vector2 GeneratePointOnCircle(float angle, Vector2 center, float distance) => center;

        public static bool CheckIntersection(Rectangle rect, Vector2 pos) => rect.Contains(pos);

        /// <summary>
        /// The font and width are ignored and the text comes back unchanged, unlike the host game,
        /// which inserts line breaks so each line fits within the given width in that font.
        /// </summary>
        public static string parseText(SpriteFont font, string text, float width) => text;

        public static FileInfo[] GetFilesFromDirectory(string dirPath) =>
            Directory.Exists(dirPath) ? new DirectoryInfo(dirPath).GetFiles() : new FileInfo[0];

        public static Vector2 FindVectorToTarget(Vector2 Origin, Vector2 Target) => Vector2.Normalize(Target - Origin);

        public static Vector2 findPointFromAngleAndDistanceUsingRadians(Vector2 position, float angle, float distance) =>
            position + new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle)) * distance;

        public static float findAngleToTarget(Vector2 origin, Vector2 target)
        {
            float degrees = MathHelper.ToDegrees((float)Math.Atan2(target.X - origin.X, origin.Y - target.Y));
            return degrees < 0f ? degrees + 360f : degrees;
        }

        public static Vector3[] BeamPoints(Vector2 src, Vector2 dst, int thickness, Vector2[] points, int angle, float beamZ)
        {
            Vector2 along = Vector2.Normalize(dst - src);
            Vector2 side = new Vector2(-along.Y, along.X) * (thickness / 2f);
            points[0] = src + side;
            points[1] = src - side;
            points[2] = dst + side;
            points[3] = dst - side;
            return Array.ConvertAll(points, p => new Vector3(p, beamZ));
        }

        public static void Compress(FileInfo fi)
        {
            using (FileStream input = fi.OpenRead())
            using (FileStream output = File.Create(fi.FullName + ".gz"))
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
                input.CopyTo(gzip);
        }

        public static string Decompress(FileInfo fi)
        {
            string decompressed = fi.FullName.Remove(fi.FullName.Length - fi.Extension.Length);
            using (FileStream input = fi.OpenRead())
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (FileStream output = File.Create(decompressed))
                gzip.CopyTo(output);
            return decompressed;
        }
    }
}
