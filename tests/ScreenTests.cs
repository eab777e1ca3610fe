/*
 * Drives the user and test scripts through Player against a local sample server, then asserts on
 * the widgets that Player wired into them. The Server fixture is created once for ScreenTests. It
 * starts one python3 process, sets Global.Server and the HttpClient default proxy, and kills the
 * process on disposal. A test sets Global.Server and Global.User first, then calls Build, which
 * loads a fresh level, then Start, and only then Click. Bars, Panels and Sectors read wired fields
 * back as plain arrays for the assertions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scenes share the engine's static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts stubs/server.py with its sample data on a free port, points Global.Server at it and
/// sends the addresses off this machine through it as a proxy, as http_proxy does for the player.
/// </summary>
public class Server : IDisposable
{
    readonly Process process;

    public Server()
    {
        // Binding to port 0 lets the system pick a free port; the listener is stopped again so
        // that the python process can bind the same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Climbs from the test build output folder to the folder that holds stubs/.
        string stubs = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/");
        process = Process.Start("python3", new[] { stubs + "server.py", stubs + "users.json", stubs + "www", port.ToString() });
        Global.Server = "http://localhost:" + port + "/";
        // With bypass-on-local set, localhost addresses go straight to the server, while any other
        // address a scene fetches is sent through the sample server as a proxy.
        HttpClient.DefaultProxy = new WebProxy(Global.Server, true);
        // Polls up to 100 times, 100 ms apart (about 10 seconds), until the port accepts a
        // connection; if it never does, the constructor returns anyway.
        for (int tries = 0; tries < 100; tries++)
        {
            try
            {
                new TcpClient("localhost", port).Dispose();
                return;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        process.Kill();
    }
}

public class ScreenTests : IClassFixture<Server>
{
    /// <summary>
    /// Replaces Global.User before Build and Start, so Start sees this profile; tests vary only the
    /// id, the password and the sex.
    /// </summary>
    static user Open(int userId, string password = "secret", int sex = 1)
    {
        // The birthday carries a time of 23:30, yet tBirthday is expected to read just 2008/05/04.
        Global.User = new UserInfo
        {
            UserId = userId, PassWord = password, UserName = "李雷", NickName = "Lei", Level = 3, Title = "Explorer",
            Grains = 120, Sex = sex, Birthday = new DateTime(2008, 5, 4, 23, 30, 0), Company = "No. 1", Intro = "Hi",
        };
        var screen = (user)Player.Build("user");
        Player.Start(screen);
        return screen;
    }

    static float[] Bars(user screen)
    {
        // Rounding to two decimals lets a width such as 124.1666… compare equal to 124.17.
        return new[] { screen.iBar1School1, screen.iBar1School2, screen.iBar1Class1, screen.iBar1Class2, screen.iBar1User1, screen.iBar1User2 }
            .Select(bar => MathF.Round(bar.GetComponent<RectTransform>().sizeDelta.x, 2)).ToArray();
    }

    static bool[] Panels(user screen)
    {
        return new[] { screen.pUser, screen.pChart1, screen.pChart2 }.Select(panel => panel.activeSelf).ToArray();
    }

    static Mesh[] Sectors(user screen)
    {
        // Each child of the pie panel's RectTransform is one sector, and its mesh is read back.
        return screen.pChart1Pie1.GetComponent<RectTransform>().children.Select(sector => sector.GetComponent<MeshFilter>().mesh).ToArray();
    }

    /// <summary>
    /// A sex of 0, neither 1 nor 2, is expected to give an empty label.
    /// </summary>
    [Theory]
    [InlineData(1, "男")]
    [InlineData(2, "女")]
    [InlineData(0, "")]
    public void ProfileShowsTheSignedInUser(int sex, string label)
    {
        user screen = Open(1, sex: sex);
        Assert.Equal(new[] { "3 Explorer", "李雷", "Lei", "120", label, "2008/05/04", "No. 1", "", "Hi", "" },
            new[] { screen.tTitle, screen.tName, screen.tNick, screen.tGrain, screen.tSex, screen.tBirthday, screen.tSchool, screen.tContact, screen.tIntro, screen.tTeacher }.Select(text => text.text));
        Assert.True(screen.pUser.activeSelf);
        Assert.Equal("tabNormal", screen.bUser.image.overrideSprite.name);
        Assert.Equal("tabDisable", screen.bChart1.image.overrideSprite.name);
    }

    [Fact]
    public void StatisticsWithoutASchoolShowTheUserAlone()
    {
        user screen = Open(1);
        Assert.Contains("用户掌握的单词数：3\n用户所学的全部单词数：3 + 1", screen.tChart1.text);
        Assert.DoesNotContain("本班", screen.tChart1.text + screen.tChart2.text);
        Assert.Contains("用户总有效时间(分钟)：10", screen.tChart2.text);
        // Only the two user bars have width here, and 223.5 to 372.5 is a ratio of 3 to 5.
        Assert.Equal(new[] { 0, 0, 0, 0, 223.5f, 372.5f }, Bars(screen));
        Mesh[] sectors = Sectors(screen);
        // Each sector has two more vertices than triangles; the 90 and 270 triangles add up to
        // 360, as do the 160 and 200 in the school case.
        Assert.Equal(new[] { 92, 272 }, sectors.Select(mesh => mesh.vertices.Length));
        Assert.Equal(new[] { 90, 270 }, sectors.Select(mesh => mesh.triangles.Length / 3));
        // The last vertex of the first sector equals the second vertex of the next, so
        // neighbouring sectors share an edge.
        Assert.Equal(sectors[0].vertices[91], sectors[1].vertices[1]);
        Assert.False(ModalWaitting.Instance().pWaitting.activeSelf);
    }

    [Fact]
    public void StatisticsWithASchoolShareOneScale()
    {
        user screen = Open(2);
        Assert.Contains("本班平均所学的全部单词数：50 + 30", screen.tChart1.text);
        Assert.Contains("本校平均的学习效率指数：3.5", screen.tChart1.text);
        Assert.Contains("本班平均学习时间(分钟)：40\n本校平均学习时间(分钟)：50", screen.tChart2.text);
        // 372.5 is again the widest bar, and the others are fractions of it: 149, 223.5, 298 and
        // 74.5 are 2, 3, 4 and 1 fifths, and 124.17 is a third.
        Assert.Equal(new[] { 149, 372.5f, 223.5f, 298, 74.5f, 124.17f }, Bars(screen));
        Assert.Equal(new[] { 160, 200 }, Sectors(screen).Select(mesh => mesh.triangles.Length / 3));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("http://localhost:1/")]
    public void FailedLoadLeavesTheChartsAndClosesTheModal(string server)
    {
        // null keeps the sample server and fails through the wrong password; port 1 is an address
        // where no server is expected to answer.
        string sampleServer = Global.Server;
        Global.Server = server ?? sampleServer;
        user screen = Open(1, password: "wrong");
        // Restored before the asserts, so a failing assertion cannot leave later tests pointing at
        // port 1.
        Global.Server = sampleServer;
        // Null rather than empty: the failed load never assigns the chart text.
        Assert.Null(screen.tChart1.text);
        Assert.Equal(new float[6], Bars(screen));
        Assert.Empty(Sectors(screen));
        Assert.False(ModalWaitting.Instance().pWaitting.activeSelf);
    }

    [Fact]
    public void TabsSwitchPanelsAndSprites()
    {
        user screen = Open(1);
        Player.Click(screen, "bChart2");
        Assert.Equal(new[] { false, false, true }, Panels(screen));
        Assert.Equal(new[] { "tabDisable", "tabDisable", "tabNormal" }, new[] { screen.bUser, screen.bChart1, screen.bChart2 }.Select(button => button.image.overrideSprite.name));
        Player.Click(screen, "bChart1");
        Assert.Equal(new[] { false, true, false }, Panels(screen));
        // Clearing the sprite and then clicking the tab that is already selected leaves the sprite
        // null.
        screen.bChart1.image.overrideSprite = null;
        Player.Click(screen, "bChart1");
        Assert.Null(screen.bChart1.image.overrideSprite);
        Player.Click(screen, "bUser");
        Assert.Equal(new[] { true, false, false }, Panels(screen));
        Assert.Equal("tabNormal", screen.bUser.image.overrideSprite.name);
    }

    [Fact]
    public void BackLoadsMain()
    {
        Player.Click(Open(1), "bBack");
        Assert.Equal("main", Application.loadedLevelName);
    }

    [Fact]
    public void AudioButtonPlaysTheFetchedClip()
    {
        // Built without Open, so Global.User keeps whatever profile the previous test set.
        var screen = (test)Player.Build("test");
        Player.Start(screen);
        Player.Click(screen, "bTest");
        // The clip name is the last path segment of the fetched URL, which is how the WWW stub's
        // GetAudioClip names it.
        Assert.Equal("1_1.mp3", screen.aWord.clip.name);
        Assert.True(screen.aWord.isPlaying);
    }

    [Fact]
    public void EncodeGivesBlackAndWhitePixels()
    {
        // Encode is private and static, so the test reaches it by reflection; 64 by 48 must give
        // 3072 pixels, whose red channels are exactly 0 and 255, both present.
        MethodInfo encode = typeof(test).GetMethod("Encode", BindingFlags.NonPublic | BindingFlags.Static);
        var pixels = (Color32[])encode.Invoke(null, new object[] { "hello", 64, 48 });
        Assert.Equal(64 * 48, pixels.Length);
        Assert.Equal(new byte[] { 0, 255 }, pixels.Select(pixel => pixel.r).Distinct().OrderBy(shade => shade));
    }
}
