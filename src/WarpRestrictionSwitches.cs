using System;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// GremlinShip.EngageStarDrive2 reads GremlinAI's two warp switches (GremlinAI.8.cs). While GremlinAI is
    /// out of the build, this keeps them, with the same start values; the project file drops this file as
    /// soon as GremlinAI.8.cs is built.
    /// </summary>
    internal static class GremlinAI
    {
        public static Boolean WarpRestriction = false;
        public static Boolean WarpRestrictionInNuetral = false;
    }
}
