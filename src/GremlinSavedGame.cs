/*
 * Writes a save game. DoSave takes the UniverseSaveData as an object, which matches a thread-start
 * or thread-pool callback. It serializes the data to "<SaveAs>.xml", writes the notification
 * dictionary to the companion file when the option is on, and compresses the XML before deleting
 * the plain copy. Last, it writes a HeaderData file under the same name in the Headers folder.
 */
using Fasterflect;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ship_Game;
using Ship_Game.SavedGame;
using Stardrive_RalreVex;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace Stardrive_RalreVex.Mods
{
	/// <summary>
	/// Save routine that also writes the notification state to "&lt;SaveAs&gt;-belverel.xml" next
	/// to the main save.
	/// </summary>
	internal class GremlinSavedGame : SavedGame
	{
		public GremlinSavedGame(UniverseScreen screenToSave, string SaveAs) : base(screenToSave, SaveAs)
		{
		}

		private void DoSave(object info)
		{
			UniverseSaveData uSData = (UniverseSaveData)info;
			XmlSerializer serializer = new XmlSerializer(typeof(UniverseSaveData));
			TextWriter writer = new StreamWriter(uSData.path + "/StarDrive/Saved Games/" + uSData.SaveAs + ".xml");
			serializer.Serialize(writer, uSData);
			writer.Close();
			writer.Dispose();

			// When the option is off, no companion file is written, and one left by an earlier
			// save under the same name stays in place.
			if (Properties.Settings.Default.OptionNotificationMod)
			{

				XmlWriter writermod = XmlWriter.Create(uSData.path + "/StarDrive/Saved Games/" + uSData.SaveAs + "-belverel.xml");
				// The lock excludes other code only if that code locks the same dictionary object
				// while changing it.
				lock (GremlinEmpire.NotifiedSystem)
				{
					GremlinEmpire.NotifiedSystem.WriteXml(writermod);
					writermod.Close();
				}
			}
			FileInfo CompressFile = new FileInfo(uSData.path + "/StarDrive/Saved Games/" + uSData.SaveAs + ".xml");
			// Compress reads the plain XML, so it must be closed first. A failed delete is ignored
			// and leaves the plain file behind.
			HelperFunctions.Compress(CompressFile);
			try
			{
				CompressFile.Delete();
			}
			catch
			{
			}
			HeaderData fileHeader = new HeaderData
			{
				PlayerName = uSData.PlayerLoyalty,
				StarDate = uSData.StarDate.ToString("#.0"),
				Time = DateTime.Now,
				RealDate = ((DateTime.Now.ToString("M/d/yyyy") + " ") + DateTime.Now.ToString("t", CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat))
			};
			fileHeader.SaveName = uSData.SaveAs;
			if (GlobalStats.ActiveMod != null)
			{
				fileHeader.ModName = GlobalStats.ActiveMod.ModPath;
			}
			XmlSerializer headerserializer = new XmlSerializer(typeof(HeaderData));
			// The header shares the save's SaveAs name but goes in the Headers subfolder.
			TextWriter headerwriter = new StreamWriter(uSData.path + "/StarDrive/Saved Games/Headers/" + uSData.SaveAs + ".xml");
			headerserializer.Serialize(headerwriter, fileHeader);
			headerwriter.Close();
			headerwriter.Dispose();
			GC.Collect();
		}
	}
}
