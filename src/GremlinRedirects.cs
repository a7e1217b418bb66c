/*
 * Swaps the host game's methods for the mod's at run time. Apply walks a fixed list of host and
 * mod method pairs, once per process. For each pair, Redirect finds both methods by reflection,
 * choosing the mod method by the host method's parameter types, and Jump overwrites the start of
 * the host's compiled code with a jump to the mod method's code. Any lookup failure throws while
 * Apply is still running, so a wrong name or signature stops the start instead of leaving that
 * method unpatched. Writing the code needs mprotect from libc, and on ARM64 also __clear_cache
 * from libgcc_s.so.1.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.SavedGame;
using Ship_Game.Gameplay;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// Puts the mod's methods in place of the host's at run time: the start of each host method's
    /// compiled code is overwritten with an absolute jump to the mod method, so every caller of the
    /// host method runs the mod's body, with the host's object as this.
    /// </summary>
    public static class GremlinRedirects
    {
        /// <summary>
        /// DeclaredOnly limits lookups to members declared on the named type itself, so a method
        /// the host inherits from a base class is not found and gives MissingMethodException.
        /// Instance and Static together let either kind match.
        /// </summary>
        private const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// This is the page protection passed to mprotect: 7 is PROT_READ | PROT_WRITE | PROT_EXEC
        /// (1 | 2 | 4), so the code stays executable while it is being written.
        /// </summary>
        private const int ReadWriteExecute = 7;

        private static bool applied;

        /// <summary>
        /// The pairs, host method first. Applied once; the start calls it before the game runs.
        /// </summary>
        public static void Apply()
        {
            if (applied)
                return;
            // The flag is set before the first pair is redirected. If a Redirect throws, a later
            // call to Apply returns at once and does not retry the pairs that were left.
            applied = true;

            // New game
            Redirect(typeof(MainMenuScreen), "OnPlayGame", typeof(GremlinMainMenuScreen), "OnPlayGame2");

            // The empire's turn
            Redirect(typeof(Empire), "Update", typeof(GremlinEmpire), "Update");
            Redirect(typeof(Empire), "Initialize", typeof(GremlinEmpire), "Initialize");
            Redirect(typeof(Empire), "UnlockTech", typeof(GremlinEmpire), "UnlockTech");
            Redirect(typeof(Empire), "DoFirstContact", typeof(GremlinEmpire), "DoFirstContact");
            Redirect(typeof(Empire), "UpdateKnownShips", typeof(GremlinEmpire), "UpdateKnownShips");

            // Espionage panel and its missions
            Redirect(typeof(AgentComponent), "Draw", typeof(GremlinAgentComponent), "Draw2");
            Redirect(typeof(AgentComponent), "HandleInput", typeof(GremlinAgentComponent), "HandleInput2");
            Redirect(typeof(MissionEntry), "Initialize", typeof(GremlinMissionEntry), "Initialize2");
            Redirect(typeof(MissionEntry), "HandleInput", typeof(GremlinMissionEntry), "HandleInput2");

            // Save and load, with the notification record beside the save
            Redirect(typeof(SavedGame), "DoSave", typeof(GremlinSavedGame), "DoSave", typeof(object));
            Redirect(typeof(LoadUniverseScreen), "DecompressFile", typeof(GremlinLoadUniverseScreen), "DecompressFile");

            // Rule options, the design list and the toolbar hotkeys
            Redirect(typeof(RuleOptionsScreen), "Draw", typeof(GremlinRuleOptionsScreen), "Draw");
            Redirect(typeof(LoadDesigns), "ResetSL", typeof(GremlinLoadDesigns), "ResetSL");
            Redirect(typeof(EmpireUIOverlay), "HandleInput", typeof(GEmpireUIOverlay), "HandleInput");

            // Fleets
            Redirect(typeof(Fleet), "SetSpeed", typeof(GremlinFleet), "SetSpeed");
            Redirect(typeof(Fleet), "findAveragePosition", typeof(GremlinFleet), "findAveragePosition");
            Redirect(typeof(Fleet), "AddShip", typeof(GremlinFleet), "AddShip");

            // Notifications and exploration events
            Redirect(typeof(NotificationManager), "Update", typeof(GremlinNotificationManager), "Update2");
            Redirect(typeof(NotificationManager), "HandleInput", typeof(GremlinNotificationManager), "HandleInput");
            Redirect(typeof(ExplorationEvent), "TriggerOutcome", typeof(GremlinExplorationEvent), "TriggerOutcome2");
            Redirect(typeof(ExplorationEvent), "TriggerPlanetEvent", typeof(GremlinExplorationEvent), "TriggerPlanetEvent2");

            // Planets: the owned planet's turn, its governor, its build queue, troop landing and bombing.
            Redirect(typeof(Planet), "UpdateOwnedPlanet", typeof(GremlinPlanet), "UpdateOwnedPlanet");
            Redirect(typeof(Planet), "DoGoverning", typeof(GremlinPlanet), "DoGoverning");
            Redirect(typeof(Planet), "AssignTroopToTile", typeof(GremlinPlanet), "AssignTroopToTile");
            Redirect(typeof(Planet), "ApplyProductiontoQueue", typeof(GremlinPlanet), "ApplyProductiontoQueue");
            Redirect(typeof(Planet), "DropBomb", typeof(GremlinPlanet), "DropBomb2");

            // Empire AI (GremlinGSAI); its forwarders to the host's own planners stay as they are.
            Redirect(typeof(GSAI), "RunManagers", typeof(GremlinGSAI), "RunManagers");
            Redirect(typeof(GSAI), "UpdateThreatMatrix", typeof(GremlinGSAI), "UpdateThreatMatrix");
            Redirect(typeof(GSAI), "AssignExplorationTarget", typeof(GremlinGSAI), "AssignExplorationTarget");
            Redirect(typeof(GSAI), "RunInfrastructurePlanner", typeof(GremlinGSAI), "RunInfrastructurePlanner2");
            Redirect(typeof(GSAI), "RunExpansionPlanner", typeof(GremlinGSAI), "RunExpansionPlanner2");
            Redirect(typeof(GSAI), "RunAgentManager", typeof(GremlinGSAI), "RunAgentManager2");

            // Ships, missiles and beams
            Redirect(typeof(Ship), "EngageStarDrive", typeof(GremlinShip), "EngageStarDrive2");
            Redirect(typeof(Ship), "InitializeStatus", typeof(GremlinShip), "InitializeStatus2");
            Redirect(typeof(Ship), "GetStrength", typeof(GremlinShip), "GetStrength");
            Redirect(typeof(Ship), "GetMaintCost", typeof(GremlinShip), "GetMaintCost");
            Redirect(typeof(Ship), "ScrambleAssaultShips", typeof(GremlinShip), "ScrambleAssaultShips");
            // Each overload of CheckIfInsideFireArc is patched by its own call. The parameter
            // types pick one host overload, here (Weapon, Vector3), and Redirect then picks the
            // GremlinShip overload with the same types, so each jump reaches a matching signature.
            Redirect(typeof(Ship), "CheckIfInsideFireArc", typeof(GremlinShip), "CheckIfInsideFireArc", typeof(Weapon), typeof(Vector3));
            Redirect(typeof(Ship), "CheckIfInsideFireArc", typeof(GremlinShip), "CheckIfInsideFireArc", typeof(Weapon), typeof(Vector2));
            Redirect(typeof(Ship), "CheckIfInsideFireArc", typeof(GremlinShip), "CheckIfInsideFireArc", typeof(Weapon), typeof(Vector2), typeof(float));
            Redirect(typeof(Ship), "RenderOverlay", typeof(GremlinShip), "RenderOverlay");
            Redirect(typeof(Ship), "GetFTLSpeed", typeof(GremlinShip), "GetFTLSpeed");
            Redirect(typeof(MissileAI), "Think", typeof(GremlinMissileAI), "Think2");
            Redirect(typeof(MissileAI), "ChooseTarget", typeof(GremlinMissileAI), "ChooseTarget2");
            // The host and mod types need not share a name: Beam.Update with these six parameter
            // types goes to PrileNorBeam.Update with the same six.
            Redirect(typeof(Beam), "Update", typeof(PrileNorBeam), "Update", typeof(Vector2), typeof(Vector2), typeof(int), typeof(Matrix), typeof(Matrix), typeof(float));

            // Ship AI (GremlinAI; DoRepairDroneLogic and GetNearby call the host's own and stay out)
            Redirect(typeof(ArtificialIntelligence), "SetCombatStatus", typeof(GremlinAI), "SetCombatStatus");
            Redirect(typeof(ArtificialIntelligence), "ScanForCombatTargets", typeof(GremlinAI), "ScanForCombatTargets2");
            Redirect(typeof(ArtificialIntelligence), "FireOnTarget", typeof(GremlinAI), "FireOnTarget");
            Redirect(typeof(ArtificialIntelligence), "FireOnTargetNonVisible", typeof(GremlinAI), "FireOnTargetNonVisible2");
            Redirect(typeof(ArtificialIntelligence), "DoOrbit", typeof(GremlinAI), "DoOrbit2");
            Redirect(typeof(ArtificialIntelligence), "AwaitOrders", typeof(GremlinAI), "AwaitOrders");
            Redirect(typeof(ArtificialIntelligence), "AwaitOrdersPlayer", typeof(GremlinAI), "AwaitOrdersPlayer");
            Redirect(typeof(ArtificialIntelligence), "DoCombat", typeof(GremlinAI), "DoCombat");
            Redirect(typeof(ArtificialIntelligence), "DoNonFleetArtillery", typeof(GremlinAI), "DoNonFleetArtillery");
            Redirect(typeof(ArtificialIntelligence), "DoAttackRun", typeof(GremlinAI), "DoAttackRun");
            Redirect(typeof(ArtificialIntelligence), "DoHoldPositionCombat", typeof(GremlinAI), "DoHoldPositionCombat");
            Redirect(typeof(ArtificialIntelligence), "DoAssaultShipCombat", typeof(GremlinAI), "DoAssaultShipCombat");
            Redirect(typeof(ArtificialIntelligence), "DoEvadeCombat", typeof(GremlinAI), "DoEvadeCombat");
            Redirect(typeof(ArtificialIntelligence), "OrderAssaultPlanet", typeof(GremlinAI), "OrderAssaultPlanet");
            Redirect(typeof(ArtificialIntelligence), "OrderMoveTowardsPosition", typeof(GremlinAI), "OrderMoveTowardsPosition");
            Redirect(typeof(ArtificialIntelligence), "OrderTransportPassengers", typeof(GremlinAI), "OrderTransportPassengers2");
            Redirect(typeof(ArtificialIntelligence), "RotateToFaceMovePosition", typeof(GremlinAI), "RotateToFaceMovePosition");
            Redirect(typeof(ArtificialIntelligence), "RotateToDesiredFacing", typeof(GremlinAI), "RotateToDesiredFacing");
            Redirect(typeof(ArtificialIntelligence), "RotateInLineWithVelocity", typeof(GremlinAI), "RotateInLineWithVelocity");
            Redirect(typeof(ArtificialIntelligence), "DoReturnToHangar", typeof(GremlinAI), "DoReturnToHangar");
            Redirect(typeof(ArtificialIntelligence), "ScrapShip", typeof(GremlinAI), "ScrapShip");
            Redirect(typeof(ArtificialIntelligence), "MoveToWithin1000", typeof(GremlinAI), "MoveToWithin1000");
            Redirect(typeof(ArtificialIntelligence), "MoveToWithin1000Fleet", typeof(GremlinAI), "MoveToWithin1000Fleet");
            Redirect(typeof(ArtificialIntelligence), "MakeFinalApproach", typeof(GremlinAI), "MakeFinalApproach");
            Redirect(typeof(ArtificialIntelligence), "MakeFinalApproachFleet", typeof(GremlinAI), "MakeFinalApproachFleet");
            Redirect(typeof(ArtificialIntelligence), "StopWithBackwardsThrust", typeof(GremlinAI), "StopWithBackwardsThrust");
            // The types select Stop(float, ShipGoal), so a name-only lookup is not used for this
            // method.
            Redirect(typeof(ArtificialIntelligence), "Stop", typeof(GremlinAI), "Stop", typeof(float), typeof(ArtificialIntelligence.ShipGoal));
            Redirect(typeof(ArtificialIntelligence), "PlotCourseToNew", typeof(GremlinAI), "PlotCourseToNew2");
            Redirect(typeof(ArtificialIntelligence), "Colonize", typeof(GremlinAI), "Colonize");
            Redirect(typeof(ArtificialIntelligence), "DoRebase", typeof(GremlinAI), "DoRebase");
            Redirect(typeof(ArtificialIntelligence), "DoSystemDefense", typeof(GremlinAI), "DoSystemDefense");
            Redirect(typeof(ArtificialIntelligence), "DoOreDrop", typeof(GremlinAI), "DoOreDrop");
            Redirect(typeof(ArtificialIntelligence), "PickupPassengers", typeof(GremlinAI), "PickupPassengers");
            Redirect(typeof(ArtificialIntelligence), "DropoffPassengers", typeof(GremlinAI), "DropoffPassengers");
            Redirect(typeof(ArtificialIntelligence), "DoDeploy", typeof(GremlinAI), "DoDeploy");
            Redirect(typeof(ArtificialIntelligence), "PickupGoods", typeof(GremlinAI), "PickupGoods");
            Redirect(typeof(ArtificialIntelligence), "DropoffGoods", typeof(GremlinAI), "DropoffGoods");
            Redirect(typeof(ArtificialIntelligence), "DoMineAsteroids", typeof(GremlinAI), "DoMineAsteroids");
            Redirect(typeof(ArtificialIntelligence), "DoTroopToShip", typeof(GremlinAI), "DoTroopToShip");
            Redirect(typeof(ArtificialIntelligence), "DoBoardShip", typeof(GremlinAI), "DoBoardShip");
            Redirect(typeof(ArtificialIntelligence), "DoSupplyShip", typeof(GremlinAI), "DoSupplyShip");
            Redirect(typeof(ArtificialIntelligence), "DoRefit", typeof(GremlinAI), "DoRefit");
            Redirect(typeof(ArtificialIntelligence), "DoLandTroop", typeof(GremlinAI), "DoLandTroop");
        }

        /// <summary>
        /// Makes the host method jump to the mod method of the same parameters. Where the host
        /// holds several methods of that name, the parameter types pick one.
        /// </summary>
        private static void Redirect(Type hostType, string hostName, Type modType, string modName, params Type[] parameters)
        {
            // With no parameter types, the host method is found by name alone, which throws
            // AmbiguousMatchException when the host type declares more than one method of that
            // name. With types given, only the overload with exactly those parameters matches.
            MethodInfo host = parameters.Length == 0
                ? hostType.GetMethod(hostName, AnyMethod)
                : hostType.GetMethod(hostName, AnyMethod, null, parameters, null);
            if (host == null)
                throw new MissingMethodException(hostType.FullName, hostName);
            // Only parameter types tie the pair together. The mod method is looked up with the
            // host's exact parameter types, in order, while its name and declaring type may
            // differ, as with OnPlayGame and OnPlayGame2.
            Type[] hostParameters = host.GetParameters().Select(p => p.ParameterType).ToArray();
            MethodInfo mod = modType.GetMethod(modName, AnyMethod, null, hostParameters, null);
            if (mod == null)
                throw new MissingMethodException(modType.FullName, modName);
            Jump(host, mod);
        }

        private static void Jump(MethodBase from, MethodBase to)
        {
            // Both methods are compiled ahead of time, so GetFunctionPointer gives the address of
            // compiled code for each, and the jump written into the host's code lands on the mod
            // method's compiled body.
            RuntimeHelpers.PrepareMethod(from.MethodHandle);
            RuntimeHelpers.PrepareMethod(to.MethodHandle);
            IntPtr source = from.MethodHandle.GetFunctionPointer();
            IntPtr target = to.MethodHandle.GetFunctionPointer();
            // BitConverter gives the 64-bit target in the machine's byte order, which is
            // little-endian on x86-64 and ARM64 Linux, the order both jump sequences read the
            // embedded address in.
            byte[] address = BitConverter.GetBytes(target.ToInt64());
            // The jump is 16 bytes on ARM64 (8 bytes of instructions, then the 8-byte address) and
            // 13 bytes on x86-64 (2, then the address, then 3). That many bytes at the start of
            // the host method are overwritten.
            bool arm64 = RuntimeInformation.ProcessArchitecture == Architecture.Arm64;
            // ARM64: ldr x16, #8; br x16; then the address. x86-64: mov r11, address; jmp r11.
            byte[] code = arm64
                ? new byte[] { 0x50, 0x00, 0x00, 0x58, 0x00, 0x02, 0x1F, 0xD6 }.Concat(address).ToArray()
                : new byte[] { 0x49, 0xBB }.Concat(address).Concat(new byte[] { 0x41, 0xFF, 0xE3 }).ToArray();

            long pageSize = Environment.SystemPageSize;
            // mprotect takes a page-aligned start, so the low bits of the source address are
            // cleared. With a 4096-byte page and the source at 0x10FF8, start is 0x10000 and a
            // 13-byte x86-64 jump ends at 0x11005. The length is then 0x1005, so both pages the
            // code touches are made writable.
            long start = source.ToInt64() & ~(pageSize - 1);
            long end = source.ToInt64() + code.Length;
            // A nonzero result stops Apply with an exception naming the host method and the errno
            // kept by SetLastError = true on the import. Nothing has been written at that point.
            if (mprotect(new IntPtr(start), new UIntPtr((ulong)(end - start)), ReadWriteExecute) != 0)
                throw new InvalidOperationException("mprotect failed for " + from.DeclaringType.Name + "." + from.Name + ": " + Marshal.GetLastWin32Error());
            // Marshal.Copy writes the jump straight over the start of the host method's compiled
            // code; from here on, every call entering that code continues in the mod method.
            Marshal.Copy(code, 0, source, code.Length);
            // ARM64 does not keep the instruction cache in step with data writes, so the changed
            // range is flushed before the new code can run. x86-64 keeps them coherent and needs
            // no flush.
            if (arm64)
                __clear_cache(source, new IntPtr(end));
        }

        /// <summary>
        /// This import is resolved from libc, so patching needs a system that provides mprotect
        /// there.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int mprotect(IntPtr addr, UIntPtr len, int prot);

        /// <summary>
        /// P/Invoke binds an import at its first call, so this library is loaded only when Jump
        /// runs on ARM64.
        /// </summary>
        [DllImport("libgcc_s.so.1")]
        private static extern void __clear_cache(IntPtr begin, IntPtr end);
    }
}
