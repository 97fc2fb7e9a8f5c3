/*
 * Drives PhoneNotify from the test side: lines go to it over loopback TCP port 8080, ticks are
 * raised with chosen frame times, and the results are read back from Screen.Frame and
 * Function.Sounds. Each constructor resets the shared static state and makes a new script, and
 * Dispose aborts it. A line is made of fields joined by '|', each field base64 of UTF-8. The tests
 * expect two- or three-field lines to become cards, shown one at a time for six seconds after a
 * slide-in, with one tone each and at most ten waiting. While paused or hidden, nothing should be
 * drawn and no time should count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GTA;
using GTA.Native;
using GTA.UI;
using Xunit;

// Each test runs PhoneNotify as the host does: senders on the port, ticks through the stand-in,
// and what the stand-in screen holds. The tests of one class never run in parallel.
public class PhoneNotifyTests : IDisposable
{
    /// <summary>
    /// The card's resting X is 284 left of the 1280 scaled width, so 996. A new card starts 300
    /// further right, at 1296.
    /// </summary>
    const float Settled = 1280f - 284f;
    /// <summary>
    /// This is just over a card's six seconds, so one tick of it ends the current card.
    /// </summary>
    const float ShowSecondsOver = 6.01f;
    readonly PhoneNotify _script;

    public PhoneNotifyTests()
    {
        Game.IsPaused = false;
        Function.Answers.Clear();
        Function.Sounds.Clear();
        // Pause, native answers and sounds are static, so a test that leaves any of them set would
        // hide or add to the next test's frames.
        _script = new PhoneNotify();
    }

    public void Dispose()
    {
        // Closing the port here is what AbortClosesThePort checks.
        _script.Abort();
    }

    static string B64(string s)
    {
        // Base64 keeps a newline or '|' inside a field from splitting the line or the field.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    }

    // Sends the lines on one connection and returns once the script has read them all, which
    // it shows by closing its side.
    static void Send(params string[] lines)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (true)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, 8080);
                    NetworkStream stream = client.GetStream();
                    byte[] data = Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n");
                    stream.Write(data, 0, data.Length);
                    // Ending the send side tells the script that no more lines are coming. The
                    // one-byte read below then returns 0 only when the script closes its side.
                    client.Client.Shutdown(SocketShutdown.Send);
                    // If the script never closes, this timeout makes Read throw IOException. The
                    // catch below handles only SocketException, so the test fails instead of
                    // retrying.
                    stream.ReadTimeout = 5000;
                    Assert.Equal(0, stream.Read(new byte[1], 0, 1));
                    return;
                }
            }
            catch (SocketException)
            {
                // A refused connect is retried every 20 ms for up to 5 s, which covers a listener
                // that has not opened yet.
                if (clock.ElapsedMilliseconds > 5000) throw;
                Thread.Sleep(20);
            }
        }
    }

    List<object> Tick(float seconds)
    {
        // The frame is cleared first so the copy holds only this tick's drawing. It is copied
        // because the next Tick clears it again.
        Screen.Frame.Clear();
        Game.LastFrameTime = seconds;
        _script.RaiseTick();
        return new List<object>(Screen.Frame);
    }

    // The card's text elements, the centred credit line left out.
    static IEnumerable<TextElement> CardTexts(List<object> frame)
    {
        // Card texts are told apart by alignment alone: the credit line is the centred one.
        return frame.OfType<TextElement>().Where(t => t.Alignment != Alignment.Center);
    }

    static string[] Texts(List<object> frame)
    {
        return CardTexts(frame).Select(t => t.Caption).ToArray();
    }

    static float CardX(List<object> frame)
    {
        // The first rectangle's X stands for the whole card's position.
        return frame.OfType<ContainerElement>().First().Position.X;
    }

    static bool HasCard(List<object> frame)
    {
        return frame.OfType<ContainerElement>().Any();
    }

    // The first frame of the next card.
    List<object> NextCard()
    {
        Tick(ShowSecondsOver);
        // A zero-length tick shows the next card's first frame without moving its slide on.
        List<object> frame = Tick(0f);
        Assert.True(HasCard(frame));
        return frame;
    }

    [Fact]
    public void ThreeAndTwoFieldLinesBecomeCards()
    {
        // The title is uppercased, the sender gets a colon, and the body's newline becomes a
        // space. A two-field line takes the title MESSAGE.
        Send(B64("chat") + "|" + B64("Sam") + "|" + B64("hi\nthere"), B64("Ana") + "|" + B64("yes"));
        Assert.Equal(new[] { "CHAT", "Sam:", "hi there" }, Texts(Tick(0f)));
        Assert.Equal(new[] { "MESSAGE", "Ana:", "yes" }, Texts(NextCard()));
    }

    [Fact]
    public void BadLinesAreSkippedAndTheConnectionGoesOn()
    {
        // A single field, four fields, and a field that is not base64 are all skipped. Only the
        // last line makes a card, and that card plays the only tone.
        Send(B64("one"), B64("a") + "|" + B64("b") + "|" + B64("c") + "|" + B64("d"), "@@@|" + B64("x"),
            B64("good") + "|" + B64("line"));
        Assert.Equal(new[] { "MESSAGE", "good:", "line" }, Texts(Tick(0f)));
        Tick(ShowSecondsOver);
        Assert.False(HasCard(Tick(0f)));
        Assert.Single(Function.Sounds);
    }

    [Fact]
    public void WithTenWaitingTheEleventhIsDropped()
    {
        string[] lines = new string[11];
        // All eleven lines arrive before any tick, so t10 finds ten waiting and is dropped. Ten
        // cards and ten tones follow.
        for (int i = 0; i < lines.Length; i++) lines[i] = B64("t" + i) + "|" + B64("b");
        Send(lines);
        Assert.Equal("t0:", Texts(Tick(0f))[1]);
        for (int i = 1; i < 10; i++) Assert.Equal("t" + i + ":", Texts(NextCard())[1]);
        Tick(ShowSecondsOver);
        Assert.False(HasCard(Tick(0f)));
        Assert.Equal(10, Function.Sounds.Count);
    }

    [Fact]
    public void CardsSlideInOneAtATimeForSixSecondsWithOneTone()
    {
        Send(B64("first") + "|" + B64("a"), B64("second") + "|" + B64("b"));
        Assert.Equal(Settled + 300f, CardX(Tick(0f)));
        // Halfway through a 0.35 s slide, 75 of the 300 remain, so the motion slows as it settles.
        Assert.Equal(Settled + 75f, CardX(Tick(0.175f)), 2);
        Assert.Equal(Settled, CardX(Tick(0.175f)));
        Assert.Equal("first:", Texts(Tick(5.6f))[1]);
        Assert.Equal(new[] { "Text_Arrive_Tone / Phone_SoundSet_Default" }, Function.Sounds);
        // Elapsed time is now 0.175 + 0.175 + 5.6 + 0.1 = 6.05 s, past six, so the first card is
        // gone before the second shows.
        Assert.False(HasCard(Tick(0.1f)));
        Assert.Equal("second:", Texts(Tick(0f))[1]);
        Assert.Equal(2, Function.Sounds.Count);
    }

    [Fact]
    public void LongTitleAndBodyAreCut()
    {
        string body = new string('w', 40);
        for (int i = 0; i < 25; i++) body += " abcde";
        // The 40-character title is cut to 25 characters plus "...". The body's first word is
        // broken at 34 characters, leaving six w's to start the next line. Only five body lines
        // are kept, and the last ends in "...".
        Send(B64(new string('T', 40)) + "|" + B64(body));
        string[] texts = Texts(Tick(0f));
        Assert.Equal(new string('T', 25) + "...:", texts[1]);
        Assert.Equal(2 + 5, texts.Length);
        Assert.Equal(new string('w', 34), texts[2]);
        Assert.StartsWith("wwwwww abcde", texts[3]);
        Assert.EndsWith("...", texts[6]);
        Assert.True(texts[6].Length <= 34);
    }

    [Fact]
    public void ArabicIsShapedReversedAndRightAligned()
    {
        Send(B64("chat") + "|" + B64("سلام") + "|" + B64("كَتب abc 1.5"), B64("Latin") + "|" + B64("abc 123"));
        List<object> frame = Tick(0f);
        // The expected strings are in presentation forms, reversed, with the colon first. The
        // Latin run and the number keep their reading order.
        Assert.Equal(new[] { "CHAT", ":\uFEE1\uFEFC\uFEB3", "abc 1.5 \uFE90\uFE98\uFEDB" }, Texts(frame));
        Assert.All(CardTexts(frame), t => Assert.Equal(Alignment.Right, t.Alignment));
        frame = NextCard();
        Assert.Equal(new[] { "MESSAGE", "Latin:", "abc 123" }, Texts(frame));
        Assert.All(CardTexts(frame), t => Assert.Equal(Alignment.Left, t.Alignment));
    }

    [Fact]
    public void NothingIsDrawnAndNoTimeRunsWhileHidden()
    {
        Send(B64("hidden") + "|" + B64("card"));
        Assert.Equal(Settled + 300f, CardX(Tick(0f)));
        Game.IsPaused = true;
        Assert.Empty(Tick(10f));
        Game.IsPaused = false;
        foreach (Hash hash in new[] { Hash.IS_CUTSCENE_PLAYING, Hash.IS_PLAYER_SWITCH_IN_PROGRESS,
            Hash.IS_SCREEN_FADED_OUT, Hash.IS_SCREEN_FADING_OUT })
        {
            Function.Answers[hash] = true;
            Assert.Empty(Tick(10f));
            Function.Answers[hash] = false;
        }
        Assert.Equal(Settled + 300f, CardX(Tick(0f)));
    }

    [Fact]
    public void CreditFadesInAndIsGoneAfterSixSeconds()
    {
        TextElement credit = Assert.Single(Tick(0.25f).OfType<TextElement>());
        Assert.Equal("PhoneNotify Mod by : Sam Rivers", credit.Caption);
        // Alpha is 127 at 0.25 s, about half of 255.
        Assert.Equal(127, credit.Color.A);
        Assert.Equal(255, Assert.Single(Tick(3f).OfType<TextElement>()).Color.A);
        Tick(2.75f);
        // The credit line is still expected through 6.0 s and gone at 6.1 s.
        Assert.Empty(Tick(0.1f));
    }

    [Fact]
    public void AbortClosesThePort()
    {
        // Send returning shows the port was accepting before the abort.
        Send("x");
        _script.Abort();
        using (TcpClient client = new TcpClient())
        {
            Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, 8080));
        }
    }
}
