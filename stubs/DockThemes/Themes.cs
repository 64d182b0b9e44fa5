// Plain stand-in for the DockPanelSuite theme packages (ThemeVS2005/2012/2013/2015), which are not available here.
// The ten classes keep the real packages' names and differ only in colours.
namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2005Theme : PlainTheme { public VS2005Theme() : base(Shade.Classic) { } }
    public class VS2012LightTheme : PlainTheme { public VS2012LightTheme() : base(Shade.Light) { } }
    public class VS2012DarkTheme : PlainTheme { public VS2012DarkTheme() : base(Shade.Dark) { } }
    public class VS2012BlueTheme : PlainTheme { public VS2012BlueTheme() : base(Shade.Blue) { } }
    public class VS2013LightTheme : PlainTheme { public VS2013LightTheme() : base(Shade.Light) { } }
    public class VS2013DarkTheme : PlainTheme { public VS2013DarkTheme() : base(Shade.Dark) { } }
    public class VS2013BlueTheme : PlainTheme { public VS2013BlueTheme() : base(Shade.Blue) { } }
    public class VS2015LightTheme : PlainTheme { public VS2015LightTheme() : base(Shade.Light) { } }
    public class VS2015DarkTheme : PlainTheme { public VS2015DarkTheme() : base(Shade.Dark) { } }
    public class VS2015BlueTheme : PlainTheme { public VS2015BlueTheme() : base(Shade.Blue) { } }
}
