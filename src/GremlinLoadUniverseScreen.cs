/*
 * Loads a compressed save and also restores the per-system notification dictionary. DecompressFile
 * has the BackgroundWorker DoWork signature and expects the compressed save's FileInfo in
 * e.Argument. It decompresses and deserializes the save, then replaces
 * GremlinEmpire.NotifiedSystem and fills it from the companion file when one exists. Next it
 * copies the loaded values into the base LoadUniverseScreen fields through Fasterflect delegates
 * and into static game state. Setting GateKeeper comes last and signals that all of this is done.
 * GremlinSavedGame writes the companion file under the same name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Fasterflect;
using Microsoft.Xna.Framework;
using Ship_Game;
using Ship_Game.SavedGame;
using Stardrive_RalreVex;

namespace Stardrive_RalreVex.Mods
{
	/// <summary>
	/// Load screen that also restores the per-system notification state from the companion
	/// "-belverel.xml" file next to the save; base-class fields are reached through Fasterflect
	/// delegates.
	/// </summary>
	internal class GremlinLoadUniverseScreen : LoadUniverseScreen
	{
		private Vector2 camPos
		{
			get
			{
				return (Vector2)GetcamPos.Invoke(this);
			}
			set
			{
				SetcamPos.Invoke(this, value);
			}
		}

		private float camHeight
		{
			get
			{
				return (float)GetcamHeight.Invoke(this);
			}
			set
			{
				SetcamHeight.Invoke(this, value);
			}
		}

		private float GamePace
		{
			get
			{
				return (float)GetGamePace.Invoke(this);
			}
			set
			{
				SetGamePace.Invoke(this, value);
			}
		}

		private float GameScale
		{
			get
			{
				return (float)GetGameScale.Invoke(this);
			}
			set
			{
				SetGameScale.Invoke(this, value);
			}
		}

		private string PlayerLoyalty
		{
			get
			{
				return (string)GetPlayerLoyalty.Invoke(this);
			}
			set
			{
				SetPlayerLoyalty.Invoke(this, value);
			}
		}

		private ManualResetEvent GateKeeper
		{
			get
			{
				return (ManualResetEvent)GetGateKeeper.Invoke(this);
			}
			set
			{
				SetGateKeeper.Invoke(this, value);
			}
		}

		private UniverseSaveData savedData
		{
			get
			{
				return (UniverseSaveData)GetsavedData.Invoke(this);
			}
			set
			{
				SetsavedData.Invoke(this, value);
			}
		}

		public GremlinLoadUniverseScreen(FileInfo activeFile)
			: base(activeFile)
		{
		}

		private void DecompressFile(object info, DoWorkEventArgs e)
		{
			FileInfo compFile = (FileInfo)e.Argument;
			// Decompress returns the path of a temporary plain-XML copy, which is read and then
			// removed.
			FileInfo SaveFile = new FileInfo(HelperFunctions.Decompress(compFile));
			XmlSerializer serializer = new XmlSerializer(typeof(UniverseSaveData));
			UniverseSaveData uSData;
			// If deserialization throws, the exception passes out after the finally block. No
			// field below is assigned and GateKeeper is never set.
			try
			{
				using (FileStream fs = SaveFile.OpenRead())
					uSData = (UniverseSaveData)serializer.Deserialize(fs);
			}
			finally
			{
				// The decompressed temporary file is removed once read, even when it does not
				// deserialize; only the compressed save stays on disk.
				SaveFile.Delete();
			}
			try
			{
				// A new empty dictionary replaces the previous game's entries first. A save with
				// no companion file therefore loads with no notification state.
				GremlinEmpire.NotifiedSystem = new GremlinSerializableDictionary<string, bool>();
				// For SaveAs "Alpha", this looks for ".../StarDrive/Saved
				// Games/Alpha-belverel.xml", the name the save routine writes. Any exception while
				// reading is swallowed, and the dictionary is left as the failed read left it.
				if (File.Exists(uSData.path + "/StarDrive/Saved Games/" + uSData.SaveAs + "-belverel.xml"))
				{
					using (XmlReader reader = XmlReader.Create(uSData.path + "/StarDrive/Saved Games/" + uSData.SaveAs + "-belverel.xml"))
						GremlinEmpire.NotifiedSystem.ReadXml(reader);
				}
			}
			catch (Exception)
			{
			}
			GlobalStats.RemnantKills = uSData.RemnantKills;
			GlobalStats.RemnantArmageddon = uSData.RemnantArmageddon;
			savedData = uSData;
			camPos = uSData.campos;
			camHeight = uSData.camheight;
			GamePace = uSData.GamePacing;
			// GamePace here reads back the base field assigned on the line above, so the static
			// gets the saved pacing.
			UniverseScreen.GamePaceStatic = GamePace;
			GameScale = uSData.GameScale;
			PlayerLoyalty = uSData.PlayerLoyalty;
			UniverseScreen.GamePaceStatic = GamePace;
			UniverseScreen.GameScaleStatic = GameScale;
			RandomEventManager.ActiveEvent = null;
			// Clear empties the old snapshot dictionary object before the reference is replaced by
			// the saved one.
			StatTracker.SnapshotsDict.Clear();
			StatTracker.SnapshotsDict = uSData.Snapshots;
			// Set is last, so a thread waiting on GateKeeper sees every field and static above
			// already assigned.
			GateKeeper.Set();
		}

		private static readonly MemberGetter GetcamPos = typeof(LoadUniverseScreen).DelegateForGetFieldValue("camPos");

		private static readonly MemberSetter SetcamPos = typeof(LoadUniverseScreen).DelegateForSetFieldValue("camPos");

		private static readonly MemberGetter GetcamHeight = typeof(LoadUniverseScreen).DelegateForGetFieldValue("camHeight");

		private static readonly MemberSetter SetcamHeight = typeof(LoadUniverseScreen).DelegateForSetFieldValue("camHeight");

		private static readonly MemberGetter GetGamePace = typeof(LoadUniverseScreen).DelegateForGetFieldValue("GamePace");

		private static readonly MemberSetter SetGamePace = typeof(LoadUniverseScreen).DelegateForSetFieldValue("GamePace");

		private static readonly MemberGetter GetGameScale = typeof(LoadUniverseScreen).DelegateForGetFieldValue("GameScale");

		private static readonly MemberSetter SetGameScale = typeof(LoadUniverseScreen).DelegateForSetFieldValue("GameScale");

		private static readonly MemberGetter GetPlayerLoyalty = typeof(LoadUniverseScreen).DelegateForGetFieldValue("PlayerLoyalty");

		private static readonly MemberSetter SetPlayerLoyalty = typeof(LoadUniverseScreen).DelegateForSetFieldValue("PlayerLoyalty");

		private static readonly MemberGetter GetGateKeeper = typeof(LoadUniverseScreen).DelegateForGetFieldValue("GateKeeper");

		private static readonly MemberSetter SetGateKeeper = typeof(LoadUniverseScreen).DelegateForSetFieldValue("GateKeeper");

		private static readonly MemberGetter GetsavedData = typeof(LoadUniverseScreen).DelegateForGetFieldValue("savedData");

		private static readonly MemberSetter SetsavedData = typeof(LoadUniverseScreen).DelegateForSetFieldValue("savedData");
	}
}
