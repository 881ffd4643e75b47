// Stands in for VS2015LightTheme of DockPanelSuite.ThemeVS2015, which no registry serves.
// DockPanel shows no content without a theme of its own (its built-in default is refused with
// "DockPanel.Theme must be set"), so this plain theme gives it what it needs to show, dock and tab
// its contents: pane captions, a tab strip per pane and splitters. It draws flat system colours;
// its pane and panel drag indicators are 0x0 and hit-test nothing, so a dragged pane is docked
// nowhere, and auto-hide strips and the drag outline are left out.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2015LightTheme : ThemeBase
    {
        public VS2015LightTheme()
        {
            Skin = new DockPanelSkin();
            Extender.DockPaneCaptionFactory = new PlainFactory();
            Extender.DockPaneStripFactory = new PlainFactory();
            Extender.AutoHideStripFactory = new PlainFactory();
            Extender.AutoHideWindowFactory = new PlainFactory();
            Extender.DockPaneSplitterControlFactory = new PlainFactory();
            Extender.WindowSplitterControlFactory = new PlainFactory();
            Extender.DockWindowFactory = new PlainFactory();
            Extender.DockIndicatorFactory = new PlainFactory();
            Extender.DockOutlineFactory = new PlainFactory();
            Extender.PaneIndicatorFactory = new PlainFactory();
            Extender.PanelIndicatorFactory = new PlainFactory();
        }

        private class PlainFactory :
            DockPanelExtender.IDockPaneCaptionFactory, DockPanelExtender.IDockPaneStripFactory,
            DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
            DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IWindowSplitterControlFactory,
            DockPanelExtender.IDockWindowFactory, DockPanelExtender.IDockIndicatorFactory,
            DockPanelExtender.IDockOutlineFactory, DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new PlainCaption(pane); }
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new PlainStrip(pane); }
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new PlainAutoHideStrip(panel); }
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new PlainAutoHideWindow(panel); }
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
            public SplitterBase CreateSplitterControl(ISplitterHost host) { return new SplitterBase(); }
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) { return new PlainDockWindow(dockPanel, dockState); }
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) { return new DockPanel.DockDragHandler.DockIndicator(handler); }
            public DockOutlineBase CreateDockOutline() { return new PlainOutline(); }
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return new PlainPaneIndicator(); }
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return new PlainPanelIndicator(); }
        }

        /// <summary>The pane's title bar: its active content's text on a grey band.</summary>
        private class PlainCaption : DockPaneCaptionBase
        {
            public PlainCaption(DockPane pane) : base(pane) { }

            protected override int MeasureHeight()
            {
                return SystemFonts.DefaultFont.Height + 6;
            }

            /// <summary>
            /// Paints only the band and the caption text. The real VS2015 caption also carries
            /// close, auto-hide and options buttons, and nothing here stands in for them.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                e.Graphics.FillRectangle(DockPane.IsActivated ? SystemBrushes.ActiveCaption : SystemBrushes.Control, ClientRectangle);
                if (DockPane.CaptionText != null)
                    TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, SystemFonts.DefaultFont, new Rectangle(4, 0, Width - 4, Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }

        /// <summary>One tab per content, side by side; clicking a tab activates its content.</summary>
        private class PlainStrip : DockPaneStripBase
        {
            public PlainStrip(DockPane pane) : base(pane) { }

            protected override int MeasureHeight()
            {
                return SystemFonts.DefaultFont.Height + 8;
            }

            /// <summary>
            /// Left empty, so when a pane has more tabs than fit, a tab past the strip's right edge
            /// stays out of view. The real VS2015 strip brings the tab of the content being shown
            /// into view.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content) { }

            protected override int HitTest(Point point)
            {
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (GetTabBounds(Tabs[i]).Contains(point))
                        return i;
                }
                return -1;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                int x = 0;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    int width = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? string.Empty, SystemFonts.DefaultFont).Width + 12;
                    if (Tabs[i] == tab)
                        return new Rectangle(x, 0, width, Height);
                    x += width;
                }
                return Rectangle.Empty;
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
                return path;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    Rectangle bounds = GetTabBounds(Tabs[i]);
                    bool active = DockPane.ActiveContent == Tabs[i].Content;
                    e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.Control, bounds);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    TextRenderer.DrawText(e.Graphics, Tabs[i].Content.DockHandler.TabText, SystemFonts.DefaultFont, bounds, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }

        private class PlainAutoHideStrip : AutoHideStripBase
        {
            public PlainAutoHideStrip(DockPanel panel) : base(panel) { }
            /// <summary>
            /// With empty tab bounds, no hit and zero height, this strip shows nothing. The real
            /// theme's strip draws a tab for each auto-hidden content, which slides that content
            /// out when pointed at.
            /// </summary>
            protected override Rectangle GetTabBounds(Tab tab) { return Rectangle.Empty; }
            protected override IDockContent HitTest(Point point) { return null; }
            protected override int MeasureHeight() { return 0; }

            // The strip spans the whole panel; with no auto-hide tabs it takes no room, so that it
            // never covers the docked windows (Mono does not clip it by its region).
            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                base.SetBoundsCore(0, 0, 0, 0, specified);
            }
        }

        private class PlainAutoHideWindow : DockPanel.AutoHideWindowControl
        {
            public PlainAutoHideWindow(DockPanel dockPanel) : base(dockPanel) { }
        }

        private class PlainDockWindow : DockWindow
        {
            public PlainDockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState) { }
        }

        private class PlainOutline : DockOutlineBase
        {
            protected override void OnShow() { }
            protected override void OnClose() { }
        }

        private class PlainPaneIndicator : DockPanel.IPaneIndicator
        {
            public Point Location { get; set; }
            public bool Visible { get; set; }
            public int Left { get { return Location.X; } }
            public int Top { get { return Location.Y; } }
            public int Right { get { return Location.X; } }
            public int Bottom { get { return Location.Y; } }
            public Rectangle ClientRectangle { get { return Rectangle.Empty; } }
            public int Width { get { return 0; } }
            public int Height { get { return 0; } }
            public GraphicsPath DisplayingGraphicsPath { get { return new GraphicsPath(); } }
            public DockStyle Status { get; set; }
            public DockStyle HitTest(Point pt) { return DockStyle.None; }
        }

        private class PlainPanelIndicator : DockPanel.IPanelIndicator
        {
            public Point Location { get; set; }
            public bool Visible { get; set; }
            public Rectangle Bounds { get { return Rectangle.Empty; } }
            public int Width { get { return 0; } }
            public int Height { get { return 0; } }
            public DockStyle Status { get; set; }
            public DockStyle HitTest(Point pt) { return DockStyle.None; }
        }
    }
}
