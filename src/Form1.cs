/*
 * Builds the launcher window. A property grid edits Settings.Default in place. Start saves those
 * settings, sets StartGame and closes the form, so the caller can tell a press of Start from any
 * other way of closing the window.
 */
using System;
using System.Windows.Forms;
using Stardrive_RalreVex.Properties;

namespace Stardrive_RalreVex
{
    /// <summary>
    /// The launcher: shows the mod's version and settings; Start saves them and lets the game run.
    /// </summary>
    public class Form1 : Form
    {
        public static string Version = "Gremlin Mod " + typeof(Form1).Assembly.GetName().Version.ToString(3);

        public bool StartGame;

        public Form1()
        {
            Text = Version;
            Width = 480;
            Height = 520;
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = Settings.Default };
            var start = new Button { Text = "Start", Dock = DockStyle.Bottom, Height = 40 };
            start.Click += (sender, e) => OnStart();
            Controls.Add(grid);
            Controls.Add(start);
            Controls.Add(new Label { Text = Version, Dock = DockStyle.Top });
        }

        public void OnStart()
        {
            Settings.Default.Save();
            StartGame = true;
            Close();
        }
    }
}
