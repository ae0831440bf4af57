// Runs the built viewer as a user does, under xvfb-run: xdotool drives it and reads its
// titles, ImageMagick's import reads its pixels.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class ViewerTests : IDisposable
{
    /// <summary>
    /// Viewer matches the viewer's window by its class name, and Box matches a message box by its
    /// title. Xdotool swaps each capital W for the current window id, and neither search string
    /// contains one.
    /// </summary>
    const string Grey = "#404040", Red = "#FF0000", Viewer = "search --onlyvisible --classname ^mono$", Box = "search --onlyvisible --name ^Teltavel.TGA.viewer$";
    static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program.exe");
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder of pictures and
    /// its own list of processes.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    /// <summary>
    /// Every process goes in this list, so Dispose can kill whatever a test left running.
    /// </summary>
    readonly List<Process> started = new List<Process>();
    Process app;
    string window;

    public ViewerTests()
    {
        Directory.CreateDirectory(dir);
        // Each process runs in dir, so the pictures land there, and the viewer can step between
        // exactly these three files.
        Run("convert", "-size 400x400 xc:red a.tga");
        Run("convert", "-size 800x300 xc:blue b.tga");
        Run("convert", "-size 40x30 xc:lime c.tga");
    }

    public void Dispose()
    {
        foreach (Process p in started)
            if (!p.HasExited)
                p.Kill();
        // This waits until no viewer or box window is left, so the next test's window searches
        // can't find this one's windows.
        Until(() => Xdotool(Viewer) + Xdotool(Box), w => w == "");
        Directory.Delete(dir, true);
    }

    Process Start(string file, string args)
    {
        // Standard output is redirected so that Run can return what xdotool and import print.
        Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir });
        started.Add(p);
        return p;
    }

    string Run(string file, string args)
    {
        Process p = Start(file, args);
        // A hung tool is killed after 20 seconds so that no test blocks forever.
        if (!p.WaitForExit(20000))
            p.Kill();
        return p.StandardOutput.ReadToEnd().Trim();
    }

    /// <summary>
    /// Polls every 100 ms for up to 20 seconds and returns the last value read, met or not, so the
    /// caller's assertion reports a timeout.
    /// </summary>
    static T Until<T>(Func<T> read, Func<T, bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        T value;
        while (!done(value = read()) && DateTime.Now < end)
            Thread.Sleep(100);
        return value;
    }

    void Open(string path)
    {
        app = Start("mono", Exe + " " + path);
        // Open assumes no other viewer window is visible, because the search takes the first
        // match.
        window = Until(() => Xdotool(Viewer), w => w != "");
    }

    string Title() => Xdotool("getwindowname W");

    void Shows(string colour, int x, int y) =>
        Assert.Contains(colour, Until(() => Run("import", $"-window {window} -crop 1x1+{x}+{y} -depth 8 txt:-"), p => p.Contains(colour)));

    string Xdotool(string args) => Run("xdotool", args.Replace("W", window));

    string ShownBox()
    {
        string box = Until(() => Xdotool(Box), b => b != "");
        // Until returns an empty string on timeout, and this turns that into a failure.
        Assert.NotEqual("", box);
        return box;
    }

    // Holds the key or button until the title changes and a while longer, so that a second step
    // would show, then leaves it up for a few frames as a user does; returns the title.
    string Step(string press, string release)
    {
        string before = Title();
        Xdotool(press);
        Until(Title, t => t != before);
        Thread.Sleep(300);
        Xdotool(release);
        Thread.Sleep(200);
        return Title();
    }

    [Fact]
    public void NoFileShowsTheAssociationBoxAndOkEndsTheProgram()
    {
        app = Start("mono", Exe);
        string box = ShownBox();
        Assert.Equal("", Xdotool(Viewer));
        Xdotool($"windowfocus {box} key Return");
        Assert.True(Until(() => app.HasExited, e => e));
    }

    [Fact]
    public void OpenFitsToTheHeightOrTheWidthAndCentres()
    {
        Open(Path.Combine(dir, "a.tga"));
        // a.tga is 400x400, so grey at x 90 and red at x 110 show its left edge lies between them.
        Assert.Equal("a.tga             (400x400)", Until(Title, t => t != ""));
        Shows(Grey, 90, 300);
        Shows(Red, 110, 300);
        app.Kill();
        // The first window must be gone before Open searches again.
        Until(() => Xdotool(Viewer), w => w == "");
        // The relative path resolves against dir, the working directory.
        Open("./b.tga");
        Assert.Equal("b.tga             (800x300)", Until(Title, t => t != ""));
        Shows(Grey, 400, 140);
        // b.tga is wider than tall, so it fills the width and leaves grey above it.
        Shows("#0000FF", 400, 160);
    }

    [Fact]
    public void KeysClicksAndWheelStepOnePictureAndWrap()
    {
        Open(Path.Combine(dir, "a.tga"));
        string first = Until(Title, t => t != "");
        string second = Step("keydown Right", "keyup Right");
        string third = Step("keydown Right", "keyup Right");
        // Three distinct titles mean three pictures. A fourth Right wraps back to the first, and
        // Left from the first wraps to the third.
        Assert.Equal(3, new HashSet<string> { first, second, third }.Count);
        Assert.Equal(first, Step("keydown Right", "keyup Right"));
        Assert.Equal(third, Step("keydown Left", "keyup Left"));
        // X buttons 5 and 4 are the wheel turned down and up.
        Assert.Equal(first, Step("mousemove --window W 400 300 click 5", ""));
        Assert.Equal(third, Step("click 4", ""));
        Assert.Equal(first, Step("mousemove --window W 600 300 mousedown 1", "mouseup 1"));
        Assert.Equal(third, Step("mousemove --window W 200 300 mousedown 1", "mouseup 1"));
        Start("mono", Exe);
        // Right is pressed while the box of a second instance has focus, and the viewer's title
        // must stay unchanged.
        Xdotool($"windowfocus {ShownBox()} sleep 0.3 keydown Right sleep 0.5 keyup Right");
        Assert.Equal(third, Title());
    }

    [Fact]
    public void ResizeFitsThePictureToTheNewWindow()
    {
        Open(Path.Combine(dir, "a.tga"));
        Until(Title, t => t != "");
        // A square picture fitted to a height of 500 and centred in a width of 1000 spans x 250 to
        // 750.
        Xdotool("windowsize W 1000 500");
        Shows(Grey, 200, 250);
        Shows(Red, 260, 250);
    }

    [Fact]
    public void RightClickShowsTheHelpBox()
    {
        Open(Path.Combine(dir, "a.tga"));
        Xdotool("mousemove --window W 400 300 mousedown 3");
        ShownBox();
        // The button is released so that X holds no pressed button after the test.
        Xdotool("mouseup 3");
    }

    [Fact]
    public void EscapeEndsTheProgram()
    {
        Open(Path.Combine(dir, "a.tga"));
        Xdotool("keydown Escape");
        Assert.True(Until(() => app.HasExited, e => e));
        // The key is released after exit so that it does not stay down in X.
        Xdotool("keyup Escape");
    }

    [Fact]
    public void BadPictureShowsTheErrorBoxAndSteppingGoesOn()
    {
        File.WriteAllText(Path.Combine(dir, "bad.tga"), "not a picture");
        Open(Path.Combine(dir, "bad.tga"));
        Xdotool($"windowfocus {ShownBox()} key Return windowfocus W");
        // After the box is dismissed, the bad file shows no title and only grey, and a step still
        // reaches a valid picture with its size in the title.
        Assert.Equal("", Title());
        Shows(Grey, 400, 300);
        Assert.Contains("             (", Step("keydown Right", "keyup Right"));
    }
}
