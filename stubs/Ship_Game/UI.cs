// Stand-in for the host game's interface widgets and helpers: plain state, nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ship_Game
{
    public class ScrollList
    {
        public class Entry
        {
            public object item;
            public Rectangle clickRect;
        }

        public List<Entry> Entries = new List<Entry>();
        public int indexAtTop;
        public int entriesToDisplay;
        private Rectangle r;
        private int entryHeight;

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

    public class Ref<T>
    {
        private Func<T> getter;
        private Action<T> setter;

        public Ref(Func<T> getter, Action<T> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public T Value
        {
            get { return getter(); }
            set { setter(value); }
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
        }

        public void HandleInput(InputState input)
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

    public static class ToolTip
    {
        public static void CreateTooltip(string text, ScreenManager screenManager)
        {
        }
    }

    public static class Primitives2D
    {
        public static void FillRectangle(SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
        }
    }

    public static class HelperFunctions
    {
        public static bool CheckIntersection(Rectangle rect, Vector2 pos) => rect.Contains(pos);

        public static Vector2 FindVectorToTarget(Vector2 Origin, Vector2 Target) => Vector2.Normalize(Target - Origin);

        public static Vector2 findPointFromAngleAndDistanceUsingRadians(Vector2 position, float angle, float distance) =>
            position + new Vector2((float)System.Math.Sin(angle), -(float)System.Math.Cos(angle)) * distance;
    }
}
