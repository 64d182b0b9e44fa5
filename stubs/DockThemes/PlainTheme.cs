// Plain stand-in for the DockPanelSuite theme packages (ThemeVS2005/2012/2013/2015), which are not available here.
// Copies the factories of DockPanelSuite's internal DefaultTheme and adds a pane tab strip, a pane caption and an
// auto-hide strip that stays behind the docked windows (on Mono it otherwise covers them).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal enum Shade { Classic, Light, Dark, Blue }

    public abstract class PlainTheme : ThemeBase
    {
        internal Color Back, Active, Text, ActiveText, CaptionBack;

        private protected PlainTheme(Shade shade)
        {
            var def = (ThemeBase)Activator.CreateInstance(
                typeof(ThemeBase).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme"), true);
            foreach (var p in typeof(DockPanelExtender).GetProperties())
                p.SetValue(Extender, p.GetValue(def.Extender, null), null);
            var f = new Factory(this);
            Extender.DockPaneStripFactory = f;
            Extender.DockPaneCaptionFactory = f;
            Extender.AutoHideStripFactory = f;

            switch (shade)
            {
                case Shade.Dark: Set(0x2D2D30, 0x007ACC, 0xF1F1F1, 0xFFFFFF, 0x3F3F46); break;
                case Shade.Blue: Set(0x293955, 0xFFF29D, 0xFFFFFF, 0x000000, 0x4D6082); break;
                case Shade.Light: Set(0xEEEEF2, 0x007ACC, 0x1E1E1E, 0xFFFFFF, 0xCCCEDB); break;
                default: Set(SystemColors.Control, SystemColors.Window, SystemColors.ControlText,
                    SystemColors.ControlText, SystemColors.ControlDark); break;
            }
        }

        void Set(int back, int active, int text, int activeText, int caption) =>
            Set(C(back), C(active), C(text), C(activeText), C(caption));
        static Color C(int rgb) => Color.FromArgb(255, Color.FromArgb(rgb));
        void Set(Color back, Color active, Color text, Color activeText, Color caption)
        {
            Back = back; Active = active; Text = text; ActiveText = activeText; CaptionBack = caption;
        }

        class Factory : DockPanelExtender.IDockPaneStripFactory, DockPanelExtender.IDockPaneCaptionFactory,
            DockPanelExtender.IAutoHideStripFactory
        {
            readonly PlainTheme t;
            public Factory(PlainTheme t) { this.t = t; }
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) => new Strip(pane, t);
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) => new Caption(pane, t);
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) => new AutoHideStrip(panel);
        }

        const TextFormatFlags Flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine |
            TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;

        // The tabs of a pane: documents on top, tool windows at the bottom (DockPane places the strip).
        class Strip : DockPaneStripBase
        {
            readonly PlainTheme t;
            public Strip(DockPane pane, PlainTheme t) : base(pane)
            {
                this.t = t;
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            }

            string TabText(int i) => Tabs[i].Content.DockHandler.TabText;

            Rectangle TabRect(int i)
            {
                int x = 0, w = 0;
                for (int k = 0; k <= i; k++)
                {
                    x += w;
                    w = Math.Min(TextRenderer.MeasureText(TabText(k), Font).Width + 16, 220);
                }
                return new Rectangle(x, 0, w, Height);
            }

            protected override int MeasureHeight() => Font.Height + 8;
            /// <summary>
            /// This empty body never scrolls the strip; DockPanelSuite's own strips bring the
            /// active tab into view when it lies past the edge.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content) { }
            protected override Rectangle GetTabBounds(Tab tab) => TabRect(Tabs.IndexOf(tab));

            protected override int HitTest(Point point)
            {
                for (int i = 0; i < Tabs.Count; i++)
                    if (TabRect(i).Contains(point)) return i;
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                var path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(index >= 0 && index < Tabs.Count ? TabRect(index) : ClientRectangle));
                return path;
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                int i = HitTest(e.Location);
                if (i >= 0 && e.Button == MouseButtons.Left) DockPane.ActiveContent = Tabs[i].Content;
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
                // Mono has no focus hook, so DockPanel.ActiveDocument (and its event) would not follow the
                // active tab; resuming the panel's layout makes the panel look again.
                var panel = DockPane.DockPanel;
                if (panel != null && DockPane.DockState == DockState.Document && panel.ActiveDocumentPane == DockPane &&
                    panel.ActiveDocument != DockPane.ActiveContent && !panel.IsDisposed && !panel.Disposing)
                {
                    panel.SuspendLayout(true);
                    panel.ResumeLayout(true, true);
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(t.Back);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    var r = TabRect(i);
                    bool on = Tabs[i].Content == DockPane.ActiveContent;
                    if (on)
                        using (var b = new SolidBrush(t.Active)) e.Graphics.FillRectangle(b, r);
                    r.Inflate(-6, 0);
                    TextRenderer.DrawText(e.Graphics, TabText(i), Font, r, on ? t.ActiveText : t.Text, Flags);
                }
            }
        }

        // The title bar of a tool-window pane: the active content's text.
        class Caption : DockPaneCaptionBase
        {
            readonly PlainTheme t;
            public Caption(DockPane pane, PlainTheme t) : base(pane)
            {
                this.t = t;
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            }

            protected override int MeasureHeight() => Font.Height + 6;
            /// <summary>
            /// The caption draws only the text, with no close or auto-hide buttons, unlike
            /// DockPanelSuite's captions, so a tool window cannot be closed or pinned from its
            /// title bar here.
            /// </summary>
            protected override void OnRefreshChanges() => Invalidate();

            protected override void OnPaint(PaintEventArgs e)
            {
                bool on = DockPane.IsActivated;
                e.Graphics.Clear(on ? t.Active : t.CaptionBack);
                var r = ClientRectangle;
                r.Inflate(-4, 0);
                TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, r, on ? t.ActiveText : t.Text, Flags);
            }
        }

        // Draws nothing; keeps itself behind the docked windows so they stay visible under Mono.
        class AutoHideStrip : AutoHideStripBase
        {
            public AutoHideStrip(DockPanel panel) : base(panel)
            {
                panel.ControlAdded += (s, e) => ToBack();
                panel.Layout += (s, e) => ToBack();
            }

            void ToBack()
            {
                if (Parent != null && Parent.Controls.GetChildIndex(this) != Parent.Controls.Count - 1) SendToBack();
            }

            protected override int MeasureHeight() => Font.Height + 8;
            /// <summary>
            /// No tab is ever hit or placed, and nothing is drawn, so auto-hidden windows get no
            /// tabs to slide them out, unlike DockPanelSuite's auto-hide strip.
            /// </summary>
            protected override IDockContent HitTest(Point point) => null;
            protected override Rectangle GetTabBounds(Tab tab) => Rectangle.Empty;
        }
    }
}
