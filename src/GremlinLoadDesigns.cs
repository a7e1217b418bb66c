/*
 * Rebuilds the ship-design picker list for the design screen, using the base LoadDesigns fields
 * ShipDesigns, screen and ShowAllDesigns through Fasterflect delegates. ResetSL first empties the
 * list. It then reads the player's WIP design files and keeps those whose hull the player's empire
 * has unlocked. It adds one header per role that has a buildable design, plus a "WIP" header when
 * any WIP design survived. A second pass walks those headers and files each design under the
 * header whose text matches its role.
 */
using Ship_Game;
using Ship_Game.Gameplay;
using System;
using System.Collections.Generic;
using System.IO;
using Fasterflect;

namespace Stardrive_RalreVex.Mods
{
	public class GremlinLoadDesigns : LoadDesigns
	{
		public GremlinLoadDesigns(ShipDesignScreen screen) : base(screen)
		{
		}

		/// <summary>
		/// Each get or set goes through a static delegate to the base field, so there is no local
		/// copy that could go stale.
		/// </summary>
		private ScrollList ShipDesigns
		{
			get
			{
				return (ScrollList)GetShipDesigns.Invoke(this);
			}
			set
			{
				SetShipDesigns.Invoke(this, value);
			}
		}

		private ShipDesignScreen screen
		{
			get
			{
				return (ShipDesignScreen)Getscreen.Invoke(this);
			}
			set
			{
				Setscreen.Invoke(this, value);
			}
		}

		private bool ShowAllDesigns
		{
			get
			{
				return (bool)GetShowAllDesigns.Invoke(this);
			}
			set
			{
				SetShowAllDesigns.Invoke(this, value);
			}
		}

		/// <summary>
		/// The two passes must run in this order, because the fill loop iterates the headers the
		/// first loop placed in Entries.
		/// </summary>
		private void ResetSL()
		{
			ShipDesigns.Entries.Clear();
			ShipDesigns.Copied.Clear();
			string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			FileInfo[] wipFiles = HelperFunctions.GetFilesFromDirectory(appDataPath + "/StarDrive/WIP");
			List<ShipData> wipShips = new List<ShipData>();
			foreach (FileInfo fi in wipFiles)
			{
				ShipData ship;
				try
				{
					using (FileStream fs = fi.OpenRead())
						ship = (ShipData)ResourceManager.serializer_shipdata.Deserialize(fs);
				}
				catch (InvalidOperationException)
				{
					// A WIP file that does not deserialize is left out; the rest of the list is built.
					continue;
				}
				// The hull must be a key in the empire's hull dictionary and also map to true.
				// ContainsKey runs first so the indexer never throws KeyNotFoundException.
				if (EmpireManager.GetEmpireByName(screen.EmpireUI.screen.PlayerLoyalty).GetHDict().ContainsKey(ship.Hull) && EmpireManager.GetEmpireByName(screen.EmpireUI.screen.PlayerLoyalty).GetHDict()[ship.Hull])
				{
					wipShips.Add(ship);
				}
			}
			// Holds the localized role names that already have a header, so two frigate designs
			// still yield one "frigate" header.
			List<string> Roles = new List<string>();
			if (screen != null)
			{
				foreach (KeyValuePair<string, Ship> ship in ResourceManager.ShipsDict)
				{
					// The header filter does not exclude "Subspace Projector", "Shipyard" or
					// deleted designs. A role whose only passing designs are those gets a header
					// with no entries.
					if ((this.ShowAllDesigns || ResourceManager.ShipsDict[ship.Key].IsPlayerDesign) && EmpireManager.GetEmpireByName(this.screen.EmpireUI.screen.PlayerLoyalty).WeCanBuildThis(ship.Key) && !Roles.Contains(Localizer.GetRole(ship.Value.Role)))
					{
						Roles.Add(Localizer.GetRole(ship.Value.Role));
						ModuleHeader header = new ModuleHeader(Localizer.GetRole(ship.Value.Role));
						ShipDesigns.AddItem(header);
					}
				}
				if (wipShips.Count > 0)
				{
					// "WIP" also goes into Roles, so the header text checked at the fill step
					// matches it.
					Roles.Add("WIP");
					ModuleHeader Savedheader = new ModuleHeader("WIP");
					ShipDesigns.AddItem(Savedheader);
				}
				foreach (ScrollList.Entry e in ShipDesigns.Entries)
				{
					foreach (KeyValuePair<string, Ship> ship in ResourceManager.ShipsDict)
					{
						// This repeats the header filter and adds the role-to-header match, so
						// each design appears only under its own role's header.
						if ((ShowAllDesigns || ResourceManager.ShipsDict[ship.Key].IsPlayerDesign) && EmpireManager.GetEmpireByName(screen.EmpireUI.screen.PlayerLoyalty).WeCanBuildThis(ship.Key) && (Localizer.GetRole(ship.Value.Role) == (e.item as ModuleHeader).Text) && !(ship.Value.Name == "Subspace Projector") && !(ship.Value.Name == "Shipyard") && !ship.Value.Deleted)
						{
							// Reserved designs and designs from a save are added with AddItem; all
							// others use AddItemWithCancel.
							if (ship.Value.reserved || ship.Value.FromSave)
							{
								e.AddItem(ship.Value);
							}
							else
							{
								e.AddItemWithCancel(ship.Value);
							}
						}
					}
					if ((e.item as ModuleHeader).Text == "WIP")
					{
						foreach (ShipData ship in wipShips)
						{
							e.AddItemWithCancel(ship);
						}
					}
				}
			}
		}

		/// <summary>
		/// The delegates are built once per type and shared by all instances, with the instance
		/// passed on each Invoke.
		/// </summary>
		public static readonly MemberGetter GetShipDesigns = typeof(LoadDesigns).DelegateForGetFieldValue("ShipDesigns");

		public static MemberSetter SetShipDesigns = typeof(LoadDesigns).DelegateForSetFieldValue("ShipDesigns");

		public static readonly MemberGetter Getscreen = typeof(LoadDesigns).DelegateForGetFieldValue("screen");

		public static MemberSetter Setscreen = typeof(LoadDesigns).DelegateForSetFieldValue("screen");

		public static readonly MemberGetter GetShowAllDesigns = typeof(LoadDesigns).DelegateForGetFieldValue("ShowAllDesigns");

		public static MemberSetter SetShowAllDesigns = typeof(LoadDesigns).DelegateForSetFieldValue("ShowAllDesigns");
	}
}
