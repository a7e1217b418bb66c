// Stand-in for the XNA framework's game loop: one plain Windows Forms window, Update then Draw on a ~16 ms timer.
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan TotalGameTime { get; set; }
        public TimeSpan ElapsedGameTime { get; set; }
        public GameTime() { }
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime) { TotalGameTime = totalGameTime; ElapsedGameTime = elapsedGameTime; }
    }

    public class GameWindow
    {
        public string Title { get; set; } = "";
        public Rectangle ClientBounds { get; set; } = new Rectangle(0, 0, 800, 600);
    }

    public class Game : IDisposable
    {
        private readonly object gate = new object();
        private volatile bool exitRequested;
        private Form form;
        private bool inTick;
        private ExceptionDispatchInfo tickError;

        public GameWindow Window { get; } = new GameWindow();
        /// <summary>
        /// Settable here, unlike XNA, where Game.IsActive has only a getter.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public ContentManager Content { get; set; } = new ContentManager();

        protected virtual void Initialize() { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Exit()
        {
            Form f;
            lock (gate) { exitRequested = true; f = form; }
            // On the window's own thread the next timer tick closes it; from elsewhere, ask that thread to.
            if (f == null || !f.IsHandleCreated || !f.InvokeRequired) return;
            try { f.BeginInvoke(new Action(() => CloseForm(f))); }
            catch (InvalidOperationException) { }
        }

        private static void CloseForm(Form f)
        {
            if (!f.IsDisposed && f.IsHandleCreated) f.Close();
        }

        public void Run()
        {
            Initialize();
            // This stub calls LoadContent itself right after Initialize. In XNA, LoadContent runs
            // from the base Initialize, so an override that skips base.Initialize gets no
            // LoadContent there but still gets it here.
            LoadContent();
            try
            {
                if (exitRequested) return;
                Rectangle b = Window.ClientBounds;
                using (Form f = new Form())
                using (Timer timer = new Timer())
                {
                    f.Text = Window.Title ?? "";
                    f.ClientSize = new System.Drawing.Size(b.Width > 0 ? b.Width : 800, b.Height > 0 ? b.Height : 600);
                    f.Resize += (s, e) => Window.ClientBounds = new Rectangle(0, 0, f.ClientSize.Width, f.ClientSize.Height);
                    f.Activated += (s, e) => IsActive = true;
                    f.Deactivate += (s, e) => IsActive = false;
                    Stopwatch clock = Stopwatch.StartNew();
                    TimeSpan last = TimeSpan.Zero;
                    timer.Interval = 16;
                    timer.Tick += (s, e) =>
                    {
                        if (inTick) return;
                        inTick = true;
                        try
                        {
                            if (exitRequested) { timer.Stop(); CloseForm(f); return; }
                            if (f.Text != (Window.Title ?? "")) f.Text = Window.Title ?? "";
                            TimeSpan now = clock.Elapsed;
                            // ElapsedGameTime here is the measured wall-clock gap between timer
                            // ticks. XNA, with its default fixed time step, reports a steady 1/60
                            // s instead.
                            GameTime time = new GameTime(now, now - last);
                            last = now;
                            Update(time);
                            if (exitRequested) { timer.Stop(); CloseForm(f); return; }
                            Draw(time);
                        }
                        catch (Exception ex)
                        {
                            tickError = ExceptionDispatchInfo.Capture(ex);
                            timer.Stop();
                            CloseForm(f);
                        }
                        finally { inTick = false; }
                    };
                    f.Shown += (s, e) => timer.Start();
                    f.FormClosed += (s, e) => timer.Stop();
                    lock (gate)
                    {
                        if (exitRequested) return;
                        form = f;
                    }
                    try { Application.Run(f); }
                    finally { lock (gate) form = null; }
                }
                if (tickError != null) { ExceptionDispatchInfo err = tickError; tickError = null; err.Throw(); }
            }
            finally
            {
                UnloadContent();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
