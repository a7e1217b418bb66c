// Stand-in for the host game's interface widgets and helpers: plain state; text goes to the SpriteBatch, nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ship_Game
{
    /// <summary>
    /// ScrollList stacks entries downward from its rectangle: each AddItem gets a clickRect one
    /// entryHeight below the one before it, so with Y=100 and entryHeight 20 the third item sits at
    /// Y=140. entriesToDisplay is Height divided by entryHeight in integer math, so an entryHeight
    /// of 0 throws DivideByZeroException. Sub-entries and the parameterless constructor leave
    /// clickRect empty. TextButton reports a press only when the cursor is inside its rectangle and
    /// InGameSelect is set. ToolTip keeps one static text, replaced on each CreateTooltip call,
    /// which Draw writes at the origin while it is not null.
    /// </summary>
    public class ScrollList
    {
        public class Entry
        {
            public object item;
            public Rectangle clickRect;
            public List<Entry> SubEntries = new List<Entry>();
            public bool Cancel;

            public void AddItem(object o)
            {
                SubEntries.Add(new Entry { item = o });
            }

            public void AddItemWithCancel(object o)
            {
                SubEntries.Add(new Entry { item = o, Cancel = true });
            }
        }

        public List<Entry> Entries = new List<Entry>();
        public List<Entry> Copied = new List<Entry>();
        public int indexAtTop;
        public int entriesToDisplay;
        private Rectangle r;
        private int entryHeight;

        public ScrollList()
        {
        }

        public ScrollList(Rectangle r, int entryHeight)
        {
            this.r = r;
            this.entryHeight = entryHeight;
            entriesToDisplay = r.Height / entryHeight;
        }

        public void AddItem(object o)
        {
            Entries.Add(new Entry { item = o, clickRect = new Rectangle(r.X, r.Y + entryHeight * Entries.Count, r.Width, entryHeight) });
        }

        public void Draw(SpriteBatch spriteBatch)
        {
        }

        public void HandleInput(InputState input)
        {
        }
    }

    public class TextButton
    {
        public Rectangle r;

        public TextButton(Rectangle r)
        {
            this.r = r;
        }

        public void Draw(ScreenManager screenManager)
        {
        }

        public bool HandleInput(InputState input) => HelperFunctions.CheckIntersection(r, input.CursorPosition) && input.InGameSelect;
    }

    public class UIButton
    {
        public enum PressState
        {
            Default,
            Hover,
            Pressed
        }

        public Rectangle Rect;
        public PressState State;
    }

    public class ModuleHeader
    {
        public string Text;

        public ModuleHeader(string text)
        {
            Text = text;
        }
    }

    public class Ref<T>
    {
        private Func<T> getter;
        private Action<T> setter;

        public Ref(Func<T> getter, Action<T> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }
    }

    public class Checkbox
    {
        private Vector2 Position;
        private string Text;
        private Ref<bool> connectedTo;
        private SpriteFont Font;

        public Checkbox(Vector2 position, string text, Ref<bool> connectedTo, SpriteFont font)
        {
            Position = position;
            Text = text;
            this.connectedTo = connectedTo;
            Font = font;
        }

        public void Draw(ScreenManager screenManager)
        {
            screenManager.SpriteBatch.DrawString(Font, Text, Position, Color.White);
        }

        public void HandleInput(InputState input)
        {
        }
    }

    public class FloatSlider
    {
        public Rectangle rect;
        public string Text;

        public FloatSlider(Rectangle r, string text)
        {
            rect = r;
            Text = text;
        }

        public void DrawDecimal(ScreenManager screenManager)
        {
            screenManager.SpriteBatch.DrawString(Fonts.Arial12, Text, new Vector2(rect.X, rect.Y), Color.White);
        }
    }

    public class CloseButton
    {
        public Rectangle Rect;

        public CloseButton(Rectangle r)
        {
            Rect = r;
        }

        public void Draw(ScreenManager screenManager)
        {
        }
    }

    public class Menu2
    {
        public Rectangle Menu;

        public Menu2(Rectangle theMenu)
        {
            Menu = theMenu;
        }

        public void Draw(Color bgcolor)
        {
        }
    }

    public class Selector
    {
        private ScreenManager screenManager;
        private Rectangle Rect;

        public Selector(ScreenManager screenManager, Rectangle rect)
        {
            this.screenManager = screenManager;
            Rect = rect;
        }

        public void Draw()
        {
        }
    }

    public enum PressState
    {
        Normal,
        Hover,
        Down
    }

    public class Button
    {
        public Rectangle Rect;
        public PressState State;
        public string launches;
    }

    public static class ToolTip
    {
        public static string Text;
        public static string Hotkey;

        public static void CreateTooltip(string text, ScreenManager screenManager)
        {
            Text = text;
        }

        public static void CreateTooltip(string text, ScreenManager screenManager, string hotkey)
        {
            Text = text;
            Hotkey = hotkey;
        }

        public static void Draw(ScreenManager screenManager)
        {
            if (Text != null)
                screenManager.SpriteBatch.DrawString(Fonts.Arial12, Text, Vector2.Zero, Color.White);
        }
    }
}
