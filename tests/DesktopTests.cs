/*
 * xUnit tests for the registry settings helpers, form placement, the recent-file menu, the list
 * view sorter, the thread-aware event raiser and the wallpaper call. Classes deriving from
 * RegistryTestBase share one product key, which is wiped when each test object is built and again
 * when xUnit disposes it. Tests that write keys outside the product key remove them in finally
 * blocks, so later tests start from a clean registry. Expected positions are computed from the
 * screens' working areas rather than fixed numbers, so they hold for any display size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SYTAREX;
using SYTAREX.Services;
using Xunit;

/// <summary>
/// Gives each test an empty product key in Mono's registry.
/// </summary>
public abstract class RegistryTestBase : IDisposable
{
    protected RegistryTestBase()
    {
        // ProductName is set through the class itself, so it points every later sytarexRegistry
        // call in the test at this product key.
        sytarexRegistry.ProductName = "SYTAREX.Services.Tests";
        // Running the cleanup in the constructor removes any key left by an earlier failed run;
        // passing false makes deleting a missing key do nothing.
        Dispose();
    }

    public void Dispose()
    {
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\SYTAREX.Services.Tests", false);
    }
}

public class RegistryTests : RegistryTestBase
{
    [Fact]
    public void SettingsRoundTripUnderTheProductKey()
    {
        sytarexRegistry.SaveSetting("Name", "Value");
        // The third argument names a group; a value saved under the same name in a group stays
        // separate from the ungrouped one.
        sytarexRegistry.SaveSetting("Name", "Grouped", "Group");
        sytarexRegistry.SaveSettingBool("On", true);
        sytarexRegistry.SaveSettingBool("Off", false, "Group");

        Assert.Equal("Value", sytarexRegistry.LoadSetting("Name", "default"));
        Assert.Equal("Grouped", sytarexRegistry.LoadSetting("Name", "default", "Group"));
        // A name that was never saved returns the caller's default.
        Assert.Equal("default", sytarexRegistry.LoadSetting("Missing", "default"));
        Assert.True(sytarexRegistry.LoadSettingBool("On", false, ""));
        Assert.False(sytarexRegistry.LoadSettingBool("Off", true, "Group"));
        Assert.True(sytarexRegistry.LoadSettingBool("Missing", true, "Group"));
        Assert.Equal("Value", sytarexRegistry.GetSettingKey("").GetValue("Name"));
        // GetSettingKey returns null, not an empty key, for a group that was never written.
        Assert.Null(sytarexRegistry.GetSettingKey("NoSuchGroup"));
    }

    [Fact]
    public void SettingExistsOnlyForSavedValues()
    {
        // An empty string still counts as saved: SettingExists checks that a value was written,
        // not what it holds.
        sytarexRegistry.SaveSetting("Saved", "");

        Assert.True(sytarexRegistry.SettingExists("Saved", ""));
        Assert.False(sytarexRegistry.SettingExists("NeverSaved", ""));
        // An existing name asked for in a group that was never created reports false.
        Assert.False(sytarexRegistry.SettingExists("Saved", "NoSuchGroup"));
    }

    [Fact]
    public void AppSettingsLiveUnderSettings()
    {
        sytarexRegistryAppSetting settings = sytarexRegistry.AppSetting;

        settings.Save("Colour", "Red");
        settings.SaveBool("Enabled", true);

        Assert.Equal("Red", settings.Load("Colour"));
        Assert.Equal("none", settings.Load("Missing", "none"));
        Assert.True(settings.SettingExists("Colour"));
        Assert.False(settings.SettingExists("Missing"));
        Assert.True(settings.LoadBool("Enabled"));
        // Without a default, LoadBool gives false for a missing name; with one, it returns the
        // given default.
        Assert.False(settings.LoadBool("Missing"));
        Assert.True(settings.LoadBool("Missing", true));
        // AppSetting values land in the group named Settings under the product key.
        Assert.Equal("Red", sytarexRegistry.GetSettingKey("Settings").GetValue("Colour"));
    }

    [Fact]
    public void RegisteredOwnerComesFromTheWindowsKey()
    {
        const string windows = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        try
        {
            // The owner value is written to LocalMachine, outside the product key, so the finally
            // block removes the whole Windows NT subtree afterwards.
            Registry.LocalMachine.CreateSubKey(windows).SetValue("RegisteredOwner", "Plant Operator");

            Assert.Equal("Plant Operator", sytarexRegistry.WindowsRegisteredOwner);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows NT", false);
        }
    }

    [Fact]
    public void CreateAssociationWritesTheUserKeys()
    {
        try
        {
            sytarexRegistry.CreateAssociation(@"C:\Apps\Viewer.exe", @"C:\Apps\Viewer.ico", "Viewer", "Viewer file", "vwt");

            // With extension vwt, the extension key names the class vwt_auto_file, whose open
            // command quotes both the executable path and %1.
            Assert.Equal("vwt_auto_file", Registry.CurrentUser.OpenSubKey(@"Software\Classes\.vwt").GetValue(null));
            Assert.Equal("\"C:\\Apps\\Viewer.exe\" \"%1\"", Registry.CurrentUser.OpenSubKey(@"Software\Classes\vwt_auto_file\shell\open\command").GetValue(null));
            RegistryKey openWith = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.vwt\OpenWithList");
            // OpenWithList stores only the executable's file name under entry a, and MRUList lists
            // just that entry.
            Assert.Equal("Viewer.exe", openWith.GetValue("a"));
            Assert.Equal("a", openWith.GetValue("MRUList"));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\.vwt", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\vwt_auto_file", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.vwt", false);
        }
    }
}

public class FormSettingsTests : RegistryTestBase
{
    static Form NewForm()
    {
        // Manual start position makes the form keep the given bounds when it is created.
        return new Form { Name = "MainForm", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(40, 30, 300, 200) };
    }

    [Fact]
    public void BoundsAndStateRoundTrip()
    {
        using (Form form = NewForm())
        {
            sytarexRegistry.FormSetting.Save(form);
            // The bounds change between Save and Load, so the assertion proves that Load restored
            // the saved ones.
            form.Bounds = new Rectangle(5, 5, 150, 120);
            sytarexRegistry.FormSetting.Load(form);
            Assert.Equal(new Rectangle(40, 30, 300, 200), form.Bounds);

            // Window state is stored separately from bounds: a form saved maximized is loaded back
            // maximized.
            form.WindowState = FormWindowState.Maximized;
            sytarexRegistry.FormSetting.Save(form);
            form.WindowState = FormWindowState.Normal;
            sytarexRegistry.FormSetting.Load(form);
            Assert.Equal(FormWindowState.Maximized, form.WindowState);
        }
    }

    [Fact]
    public void FormSavedOffEveryScreenComesBackOnThePrimaryOne()
    {
        using (Form form = NewForm())
        {
            // 20000,20000 lies beyond any screen, so Load puts the form at the primary screen's
            // top-left corner instead of the saved spot.
            form.Location = new Point(20000, 20000);
            sytarexRegistry.FormSetting.Save(form);
            sytarexRegistry.FormSetting.Load(form);

            Assert.Equal(Screen.PrimaryScreen.Bounds.Location, form.Location);
        }
    }

    [Fact]
    public void ConstituentValuesOfNestedControlsRoundTrip()
    {
        using (Form form = NewForm())
        {
            Panel panel = new Panel { Name = "panel" };
            TextBox text = new TextBox { Name = "text", Text = "saved" };
            CheckBox check = new CheckBox { Name = "check", Checked = true };
            RadioButton radio = new RadioButton { Name = "radio", Checked = true };
            panel.Controls.AddRange(new Control[] { text, check, radio });
            form.Controls.Add(panel);

            sytarexRegistry.FormSetting.SaveConstituentValues(form);
            // Each control changes after the save, so the assertions prove that text, check state
            // and radio state inside the panel were restored.
            text.Text = "changed";
            check.Checked = false;
            radio.Checked = false;
            sytarexRegistry.FormSetting.LoadConstituentValues(form);

            Assert.Equal("saved", text.Text);
            Assert.True(check.Checked);
            Assert.True(radio.Checked);
        }
    }

    [Fact]
    public void InitMainFormTitlesTheForm()
    {
        using (Form form = NewForm())
        {
            // With false the title is just SYTAREX.Services; with true it gains " - " and a
            // version with at least two numeric parts.
            sytarexRegistry.FormSetting.InitMainForm(form, false);
            string title = form.Text;
            sytarexRegistry.FormSetting.InitMainForm(form, true);

            Assert.Equal("SYTAREX.Services", title);
            Assert.Matches(@"^SYTAREX\.Services - \d+\.\d+", form.Text);
        }
    }
}

public class PlacementTests
{
    [Fact]
    public void FitFormToScreenPullsAnOverhangingFormIn()
    {
        // Worked example: with the working area's right edge at R, the form starts at R−50, 40
        // pixels above the top, and is 200 wide. Fitting moves it left to R−200 and down to the
        // top, keeping its 200×100 size.
        Rectangle area = Screen.PrimaryScreen.WorkingArea;
        using (Form form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(area.Right - 50, area.Top - 40, 200, 100) })
        {
            sytarexScreen.FitFormToScreen(Screen.PrimaryScreen, form);

            Assert.Equal(new Rectangle(area.Right - 200, area.Top, 200, 100), form.Bounds);
        }
    }

    [Fact]
    public void CenterCascadeAndDebugScreen()
    {
        // Read first because the expected point for MoveToDebugScreen is computed from the
        // secondary screen's working area.
        Rectangle area = sytarexScreen.SecondaryScreen.WorkingArea;
        using (Form parent = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 400, 300) })
        using (Form child = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(0, 0, 200, 100) })
        {
            // The parent centre is (100+400/2, 100+300/2) = (300,250); minus half the child's
            // 200×100 size that gives (200,200).
            Utility.CenterFormOnForm(child, parent);
            Assert.Equal(new Point(200, 200), child.Location);

            // Cascading puts the child 20 pixels right of and below the parent's corner: (100+20,
            // 100+20).
            Utility.CascadeFormFromForm(child, parent);
            Assert.Equal(new Point(120, 120), child.Location);

            // Expected: the centre of the primary working area minus half the child size,
            // (100,50).
            sytarexScreen.CenterFormOnScreen(child, Screen.PrimaryScreen);
            Assert.Equal(new Point(Screen.PrimaryScreen.WorkingArea.Left + Screen.PrimaryScreen.WorkingArea.Width / 2 - 100,
                Screen.PrimaryScreen.WorkingArea.Top + Screen.PrimaryScreen.WorkingArea.Height / 2 - 50), child.Location);

            // Location is reset first, so the assertion shows the move and not a leftover
            // position.
            child.Location = new Point(0, 0);
            sytarexScreen.MoveToDebugScreen(child);
            Assert.Equal(new Point(area.Left + area.Width / 2 - 100, area.Top + area.Height / 2 - 50), child.Location);
        }
    }
}

public class RecentFileListTests : RegistryTestBase
{
    [Fact]
    public void MenuListsRecentFilesNewestFirstAndOpensThem()
    {
        ToolStripMenuItem menu = new ToolStripMenuItem("Recent");
        string opened = null;
        sytarexRecentFileList recent = new sytarexRecentFileList(menu, delegate(string file) { opened = file; });
        // At most two entries are kept, so adding a third drops the oldest; the menu starts
        // disabled because the list is empty.
        recent.NumRecentFiles = 2;
        Assert.False(menu.Enabled);

        recent.AddRecentFile(@"C:\Data\one.txt");
        recent.AddRecentFile(@"C:\Data\two.txt");
        // This path differs from the first only in case, so it replaces that entry and moves it to
        // the top with the new spelling. The item text is the file name without folder or
        // extension.
        recent.AddRecentFile(@"C:\Data\ONE.txt");
        Assert.Equal(new[] { @"C:\Data\ONE.txt", @"C:\Data\two.txt" }, Tags(menu));
        Assert.Equal("ONE", menu.DropDownItems[0].Text);

        // Adding three.txt to [ONE, two] gives [three, ONE]: two.txt falls off the end.
        recent.AddRecentFile(@"C:\Data\three.txt");
        Assert.Equal(new[] { @"C:\Data\three.txt", @"C:\Data\ONE.txt" }, Tags(menu));

        // Removal also ignores case: one.txt removes the ONE.txt entry.
        recent.RemoveRecentFile(@"C:\Data\one.txt");
        Assert.Equal(new[] { @"C:\Data\three.txt" }, Tags(menu));

        // Clicking an item passes its full path to the delegate given to the constructor.
        menu.DropDownItems[0].PerformClick();
        Assert.Equal(@"C:\Data\three.txt", opened);
    }

    static string[] Tags(ToolStripMenuItem menu)
    {
        // Collects each item's Tag, which holds the full path, in menu order.
        List<string> tags = new List<string>();
        foreach (ToolStripItem item in menu.DropDownItems)
            tags.Add((string)item.Tag);
        return tags.ToArray();
    }
}

public class ListViewColumnSorterTests
{
    [Fact]
    public void SortsBySecondColumnAscendingDescendingOrNot()
    {
        ListViewItem pump = new ListViewItem(new[] { "1", "pump" });
        ListViewItem boiler = new ListViewItem(new[] { "2", "Boiler" });
        // SortColumn 1 compares the second subitems, "pump" and "Boiler".
        ListViewColumnSorter sorter = new ListViewColumnSorter { SortColumn = 1 };

        // With no order set, Compare reports equal whatever the values are.
        Assert.Equal(0, sorter.Compare(pump, boiler));
        sorter.Order = SortOrder.Ascending;
        // "pump" sorts after "Boiler", so ascending gives a positive result and descending a
        // negative one.
        Assert.True(sorter.Compare(pump, boiler) > 0);
        sorter.Order = SortOrder.Descending;
        Assert.True(sorter.Compare(pump, boiler) < 0);
    }
}

public class ThreadSafeClassTests
{
    /// <summary>
    /// Raises one EventHandler event and one SimpleEventHandler event, the two delegate shapes
    /// passed to SafeRaiseEvent.
    /// </summary>
    class Raiser : ThreadSafeClass
    {
        public event EventHandler Changed;
        public event SimpleEventHandler Simple;

        public void Raise()
        {
            SafeRaiseEvent(Changed, EventArgs.Empty);
            SafeRaiseEvent(Simple);
        }
    }

    [Fact]
    public void EverySubscriberIsCalledEvenWhenOneThrows()
    {
        Raiser raiser = new Raiser();
        List<object> senders = new List<object>();
        // The throwing handler is added first, so a recorded sender proves that the handler after
        // it still ran.
        raiser.Changed += delegate { throw new InvalidOperationException(); };
        raiser.Changed += delegate(object sender, EventArgs e) { senders.Add(sender); };
        raiser.Simple += delegate { throw new InvalidOperationException(); };
        raiser.Simple += delegate(object sender) { senders.Add(sender); };

        raiser.Raise();

        // Two entries, one from each event's second handler, each with the raiser as sender; the
        // throwing handlers add nothing.
        Assert.Equal(new object[] { raiser, raiser }, senders);
    }

    /// <summary>
    /// A form running its message loop on its own thread, recording the handlers that ran.
    /// </summary>
    internal class SubscriberForm : Form
    {
        /// <summary>
        /// Written from both the form's thread and the raising thread; the test reads it only after
        /// Stop has joined the form's thread.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        Thread _thread;

        public void OnChanged(object sender, EventArgs e)
        {
            // Records whether the handler ran on the thread that runs the form's message loop.
            Calls.Add(Thread.CurrentThread == _thread ? "form on its thread" : "form elsewhere");
        }

        public void OnSimple(object sender)
        {
            OnChanged(sender, EventArgs.Empty);
        }

        public static SubscriberForm Start()
        {
            SubscriberForm form = new SubscriberForm();
            // Start waits for Shown, so the form's handle exists before any event is raised at it.
            ManualResetEvent shown = new ManualResetEvent(false);
            form.Shown += delegate { shown.Set(); };
            form._thread = new Thread(() => Application.Run(form));
            // A Windows Forms message loop needs a single-threaded apartment.
            form._thread.SetApartmentState(ApartmentState.STA);
            form._thread.Start();
            // Fails the test if the form is not shown within 10 seconds instead of hanging.
            Assert.True(shown.WaitOne(10000));
            return form;
        }

        public void Stop()
        {
            // Close has to run on the form's own thread, so it is invoked there; closing ends
            // Application.Run, which lets Join return.
            Invoke((MethodInvoker)Close);
            _thread.Join();
        }
    }

    [Fact]
    public void FormSubscriberRunsOnItsThreadAndEveryOtherSubscriberOnce()
    {
        SubscriberForm form = SubscriberForm.Start();
        Raiser raiser = new Raiser();
        raiser.Changed += form.OnChanged;
        raiser.Changed += delegate { form.Calls.Add("plain"); };
        raiser.Simple += form.OnSimple;
        raiser.Simple += delegate { form.Calls.Add("plain"); };

        raiser.Raise();
        form.Stop();

        // The form handlers ran on the form's thread, and their place in the order shows that each
        // marshalled call finished before the next subscriber ran, with every subscriber called
        // once.
        Assert.Equal(new[] { "form on its thread", "plain", "form on its thread", "plain" }, form.Calls);
    }
}

public class DesktopTests
{
    [Theory]
    [InlineData(Utility.WallpaperDisplayStyles.Tiled, "1", "1")]
    [InlineData(Utility.WallpaperDisplayStyles.Centered, "1", "0")]
    [InlineData(Utility.WallpaperDisplayStyles.Stretched, "2", "0")]
    public void SetWallpaperWritesTheStyleAndReachesTheDesktop(Utility.WallpaperDisplayStyles style, string wallpaperStyle, string tile)
    {
        // SetWallpaper's desktop call is expected to write its arguments to this file in the temp
        // folder; the file is deleted first so that only this run's output is read.
        string log = Path.Combine(Path.GetTempPath(), "user32.dll.log");
        File.Delete(log);
        // Creates the Desktop key that SetWallpaper writes the style values into.
        Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop").Close();
        Utility.SetWallpaper("/usr/share/backgrounds/plant.bmp", style);
        using (RegistryKey desktop = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop"))
        {
            // Each InlineData row pairs a style with the two registry strings it must produce.
            Assert.Equal(wallpaperStyle, desktop.GetValue("WallpaperStyle"));
            Assert.Equal(tile, desktop.GetValue("TileWallpaper"));
        }
        // The text has to match exactly, including the path passed in and the final newline; only
        // the file line depends on the call, and it is the same for every style.
        Assert.Equal("action=20\nparam=0\nfile=/usr/share/backgrounds/plant.bmp\nflags=3\n", File.ReadAllText(log));
    }
}
