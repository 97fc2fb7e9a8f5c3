/*
 * Runs a loopback TCP listener that turns text lines sent by local clients into phone-style
 * notification cards drawn on the game screen. A background thread accepts connections and starts
 * one thread per client, and each client thread decodes, cleans, wraps and renders lines into Msg
 * objects on a concurrent queue. The Tick handler takes one message at a time from that queue,
 * slides its card in, holds it and slides it out within ShowSeconds, and also fades a one-time
 * credit line in and out. Text with Arabic is shaped and put into visual order before it is
 * queued, so drawing only has to choose the alignment. Aborting the script clears the shared
 * running flag and stops the listener so the accept loop ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GTA;
using GTA.Native;
using GTA.UI;

public class PhoneNotify : Script
{
    /// <summary>
    /// The listener binds only to the loopback address, so just processes on the same machine can
    /// connect.
    /// </summary>
    const int Port = 8080;
    /// <summary>
    /// Total time a card stays up; the first and last SlideSeconds of it are spent sliding in and
    /// out.
    /// </summary>
    const float ShowSeconds = 6.0f;
    const float SlideSeconds = 0.35f;
    const float CardW = 270f;
    const string CreditText = "PhoneNotify Mod by : Sam Rivers";
    const float CreditSeconds = 6.0f;
    /// <summary>
    /// Counts up only on frames where the overlay is drawn, so the credit runs for CreditSeconds of
    /// visible time.
    /// </summary>
    float _creditElapsed = 0f;

    // Arabic shaping: contextual presentation forms and lam-alef ligatures.
    const bool DoShape = true;
    // OS-independent visual reversal.
    const bool DoReverse = true;
    const bool RightAlign = true;
    /// <summary>
    /// Body text is wrapped by character count, not by measured glyph width.
    /// </summary>
    const int CharsPerLine = 34;
    const int MaxBodyLines = 5;

    /// <summary>
    /// Written by the server thread and read by OnAborted on the script thread; it is replaced on
    /// every retry of the listen loop.
    /// </summary>
    TcpListener _server;
    Msg _current = null;
    float _elapsed = 0f;
    /// <summary>
    /// Filled by client threads and drained by OnTick on the script thread, which is why a
    /// concurrent queue is used.
    /// </summary>
    readonly ConcurrentQueue<Msg> _queue = new ConcurrentQueue<Msg>();
    /// <summary>
    /// Volatile so background threads see the shutdown flag set by OnAborted without caching it.
    /// </summary>
    volatile bool _running = true;

    public PhoneNotify()
    {
        Tick += OnTick;
        Aborted += OnAborted;
        // Background threads do not keep the process alive if the script host exits without
        // aborting.
        new Thread(ServerLoop) { IsBackground = true, Name = "PhoneNotify-Server" }.Start();
    }

    void ServerLoop()
    {
        while (_running)
        {
            // Any failure, including the exception AcceptTcpClient throws once OnAborted stops the
            // listener, drops to the catch: the listener is stopped and, if still running, the
            // loop waits 2 seconds and builds a new listener.
            try
            {
                _server = new TcpListener(IPAddress.Loopback, Port);
                _server.Start();
                while (_running)
                {
                    TcpClient client = _server.AcceptTcpClient();
                    // Each client gets its own thread, so a slow or idle connection never blocks
                    // accepting others.
                    new Thread(() => ClientLoop(client)) { IsBackground = true }.Start();
                }
            }
            catch { try { _server.Stop(); } catch { } if (_running) Thread.Sleep(2000); }
        }
    }

    void ClientLoop(TcpClient client)
    {
        try
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            {
                string line;
                // One notification per line; the running flag is checked only between lines, so a
                // blocked read ends only when a line arrives or the client disconnects.
                while (_running && (line = reader.ReadLine()) != null)
                {
                    try
                    {
                        string[] parts = line.Split('|');
                        // A line is either "title|body" or "app|title|body", each field Base64 of
                        // UTF-8 text; any other field count is skipped, and bad Base64 throws into
                        // the inner catch, which drops just that line.
                        if (parts.Length != 2 && parts.Length != 3) continue;
                        string app = "", title;
                        int i = 0;
                        // With three fields the first is the app name and the index shifts so
                        // title and body are read from the next two fields.
                        if (parts.Length == 3) { app = Clean(Encoding.UTF8.GetString(Convert.FromBase64String(parts[0])), 20); i = 1; }
                        title = Clean(Encoding.UTF8.GetString(Convert.FromBase64String(parts[i])), 28);
                        string body = Clean(Encoding.UTF8.GetString(Convert.FromBase64String(parts[i + 1])), 170);
                        // Once 10 messages are waiting, new ones are dropped rather than queued.
                        if (_queue.Count >= 10) continue;
                        List<string> wrapped = Wrap(body, CharsPerLine, MaxBodyLines);
                        Msg m = new Msg();
                        // Alignment follows the title and body only; an Arabic app name alone
                        // leaves the card left-aligned.
                        m.Arabic = ContainsArabic(title) || ContainsArabic(body);
                        // An empty app name shows as "MESSAGE"; a title gets a trailing colon, and
                        // an empty one stays empty so OnTick skips drawing it.
                        m.App = app.Length > 0 ? Render(app.ToUpperInvariant()) : "MESSAGE";
                        m.Title = title.Length > 0 ? Render(title + ":") : "";
                        m.Body = new string[wrapped.Count];
                        for (int j = 0; j < wrapped.Count; j++) m.Body[j] = Render(wrapped[j]);
                        _queue.Enqueue(m);
                    }
                    catch { }
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Turns newlines and tabs into spaces, drops other control characters and the bidi marks LRM,
    /// RLM and U+202A to U+202E so they cannot upset the later reversal, trims, and caps the
    /// length.
    /// </summary>
    static string Clean(string s, int max)
    {
        StringBuilder sb = new StringBuilder(s.Length);
        foreach (char c in s)
        {
            if (c == '\n' || c == '\r' || c == '\t') sb.Append(' ');
            else if (char.IsControl(c) || c == 0x200E || c == 0x200F ||
                     (c >= 0x202A && c <= 0x202E)) continue;
            else sb.Append(c);
        }
        string t = sb.ToString().Trim();
        if (t.Length > max)
        {
            // The result is at most max characters including "...": with max 20, a 25-character
            // string becomes 17 characters plus "...". If the cut would split a surrogate pair,
            // one more character goes, giving max minus 1.
            int cut = max - 3;
            if (char.IsHighSurrogate(t[cut - 1])) cut--;
            t = t.Substring(0, cut) + "...";
        }
        return t;
    }

    /// <summary>
    /// Greedy word wrap by character count; runs of spaces collapse because empty split pieces are
    /// skipped.
    /// </summary>
    static List<string> Wrap(string s, int width, int maxLines)
    {
        List<string> lines = new List<string>();
        StringBuilder cur = new StringBuilder();
        foreach (string rawWord in s.Split(' '))
        {
            string word = rawWord;
            if (word.Length == 0) continue;
            // A word wider than a line is cut into width-sized pieces on lines of their own, with
            // the pending line flushed first; the leftover piece carries on as a normal word.
            while (word.Length > width)
            {
                if (cur.Length > 0) { lines.Add(cur.ToString()); cur.Clear(); }
                lines.Add(word.Substring(0, width));
                word = word.Substring(width);
            }
            int gap = cur.Length > 0 ? 1 : 0;
            // With width 34, a pending "hello" (5) plus a 30-character word and one space needs
            // 36, so "hello" is emitted and the word starts a new line.
            if (cur.Length + word.Length + gap > width)
            {
                lines.Add(cur.ToString());
                cur.Clear();
            }
            if (cur.Length > 0) cur.Append(' ');
            cur.Append(word);
        }
        if (cur.Length > 0) lines.Add(cur.ToString());
        // Extra lines are dropped and the last kept line is cut to width minus 3 before "..." is
        // added, so it stays within width.
        if (lines.Count > maxLines)
        {
            lines = lines.GetRange(0, maxLines);
            string last = lines[maxLines - 1];
            if (last.Length > width - 3) last = last.Substring(0, width - 3);
            lines[maxLines - 1] = last + "...";
        }
        return lines;
    }

    // ---- Arabic shaping (contextual presentation forms + ligatures) ----

    // Unshaped char -> {isolated, final, initial, medial} presentation forms
    static readonly Dictionary<char, char[]> Forms = BuildForms();

    /// <summary>
    /// Each entry maps a base Arabic letter to its isolated, final, initial and medial presentation
    /// forms; a 0 marks a form the letter lacks, and letters with no initial form never join to the
    /// following letter.
    /// </summary>
    static Dictionary<char, char[]> BuildForms()
    {
        Dictionary<char, char[]> d = new Dictionary<char, char[]>();
        // {isolated, final, initial, medial}
        Add(d, 0x0621, 0xFE80, 0xFE80, 0, 0);                 // hamza
        Add(d, 0x0622, 0xFE81, 0xFE82, 0, 0);                 // alef maddah
        Add(d, 0x0623, 0xFE83, 0xFE84, 0, 0);                 // alef hamza above
        Add(d, 0x0624, 0xFE85, 0xFE86, 0, 0);                 // waw hamza
        Add(d, 0x0625, 0xFE87, 0xFE88, 0, 0);                 // alef hamza below
        Add(d, 0x0626, 0xFE89, 0xFE8A, 0xFE8B, 0xFE8C);       // yeh hamza
        Add(d, 0x0627, 0xFE8D, 0xFE8E, 0, 0);                 // alef
        Add(d, 0x0628, 0xFE8F, 0xFE90, 0xFE91, 0xFE92);       // beh
        Add(d, 0x0629, 0xFE93, 0xFE94, 0, 0);                 // teh marbuta
        Add(d, 0x062A, 0xFE95, 0xFE96, 0xFE97, 0xFE98);       // teh
        Add(d, 0x062B, 0xFE99, 0xFE9A, 0xFE9B, 0xFE9C);
        Add(d, 0x062C, 0xFE9D, 0xFE9E, 0xFE9F, 0xFEA0);
        Add(d, 0x062D, 0xFEA1, 0xFEA2, 0xFEA3, 0xFEA4);
        Add(d, 0x062E, 0xFEA5, 0xFEA6, 0xFEA7, 0xFEA8);
        Add(d, 0x062F, 0xFEA9, 0xFEAA, 0, 0);
        Add(d, 0x0630, 0xFEAB, 0xFEAC, 0, 0);
        Add(d, 0x0631, 0xFEAD, 0xFEAE, 0, 0);
        Add(d, 0x0632, 0xFEAF, 0xFEB0, 0, 0);
        Add(d, 0x0633, 0xFEB1, 0xFEB2, 0xFEB3, 0xFEB4);
        Add(d, 0x0634, 0xFEB5, 0xFEB6, 0xFEB7, 0xFEB8);
        Add(d, 0x0635, 0xFEB9, 0xFEBA, 0xFEBB, 0xFEBC);
        Add(d, 0x0636, 0xFEBD, 0xFEBE, 0xFEBF, 0xFEC0);
        Add(d, 0x0637, 0xFEC1, 0xFEC2, 0xFEC3, 0xFEC4);
        Add(d, 0x0638, 0xFEC5, 0xFEC6, 0xFEC7, 0xFEC8);
        Add(d, 0x0639, 0xFEC9, 0xFECA, 0xFECB, 0xFECC);
        Add(d, 0x063A, 0xFECD, 0xFECE, 0xFECF, 0xFED0);
        Add(d, 0x0641, 0xFED1, 0xFED2, 0xFED3, 0xFED4);
        Add(d, 0x0642, 0xFED5, 0xFED6, 0xFED7, 0xFED8);
        Add(d, 0x0643, 0xFED9, 0xFEDA, 0xFEDB, 0xFEDC);
        Add(d, 0x0644, 0xFEDD, 0xFEDE, 0xFEDF, 0xFEE0);
        Add(d, 0x0645, 0xFEE1, 0xFEE2, 0xFEE3, 0xFEE4);
        Add(d, 0x0646, 0xFEE5, 0xFEE6, 0xFEE7, 0xFEE8);
        Add(d, 0x0647, 0xFEE9, 0xFEEA, 0xFEEB, 0xFEEC);
        Add(d, 0x0648, 0xFEED, 0xFEEE, 0, 0);                 // waw
        Add(d, 0x0649, 0xFEEF, 0xFEF0, 0, 0);                 // alef maksura
        Add(d, 0x064A, 0xFEF1, 0xFEF2, 0xFEF3, 0xFEF4);       // yeh
        return d;
    }

    static void Add(Dictionary<char, char[]> d, int c, int iso, int fin, int ini, int med)
    {
        d[(char)c] = new char[] { (char)iso, (char)fin, (char)ini, (char)med };
    }

    // Can this char's glyph join to the character AFTER it (visually)?
    static bool ConnectsToNext(char c)
    {
        // A letter joins forward only if it has an initial form; anything outside the table,
        // including spaces, Latin text and letters not listed, breaks joining.
        if (!Forms.ContainsKey(c)) return false;      // not Arabic
        return Forms[c][2] != 0;                      // has initial form
    }
    // Can this char join to the character BEFORE it?
    static bool ConnectsToPrev(char c)
    {
        if (!Forms.ContainsKey(c)) return false;
        // Every letter in the table joins backward except hamza, which stands alone.
        return c != 0x0621;
    }

    /// <summary>
    /// Strips tashkeel so vowel marks do not break joining between letters, then picks each
    /// letter's form from whether its neighbours join toward it.
    /// </summary>
    static string Shape(string input)
    {
        // strip tashkeel first
        StringBuilder cleaned = new StringBuilder();
        foreach (char c in input) { if (!IsMark(c)) cleaned.Append(c); }
        string s = cleaned.ToString();
        StringBuilder sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (!Forms.ContainsKey(c)) { sb.Append(c); continue; }

            // Lam-alef ligatures
            if (c == 0x0644 && i + 1 < s.Length)
            {
                char n = s[i + 1];
                // Lam followed by one of the four alef forms becomes a single ligature glyph, and
                // the alef is consumed by the i++ below. Only isolated and final ligatures exist,
                // because alef never joins forward.
                char iso = (char)0, fin = (char)0;
                if (n == 0x0623) { iso = (char)0xFEF7; fin = (char)0xFEF8; }
                else if (n == 0x0625) { iso = (char)0xFEF9; fin = (char)0xFEFA; }
                else if (n == 0x0627) { iso = (char)0xFEFB; fin = (char)0xFEFC; }
                else if (n == 0x0622) { iso = (char)0xFEF5; fin = (char)0xFEF6; }
                if (iso != 0)
                {
                    // The ligature takes its final form when the letter before it joins forward.
                    bool prevC = (i > 0) && ConnectsToNext(s[i - 1]) && ConnectsToPrev(c);
                    sb.Append(prevC ? fin : iso);
                    i++;
                    continue;
                }
            }

            char[] f = Forms[c];
            bool connectsNext = f[2] != 0;
            // Right means joined to the preceding letter, left means joined to the following one;
            // a letter with no initial form can never be joined on the left.
            bool right = i > 0 && ConnectsToNext(s[i - 1]) && ConnectsToPrev(c);
            bool left = connectsNext && (i + 1 < s.Length) && ConnectsToPrev(s[i + 1]);
            char glyph;
            if (connectsNext)
            {
                // For example beh between two behs is joined on both sides and gets its medial
                // form, while beh at the start of a word before another letter gets its initial
                // form.
                if (right && left) glyph = f[3];
                else if (right) glyph = f[1];
                else if (left) glyph = f[2];
                else glyph = f[0];
            }
            else
            {
                // Letters that join only backward pick the final form when joined, otherwise
                // isolated.
                glyph = right ? f[1] : f[0];
            }
            sb.Append(glyph);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Covers the Arabic, Arabic Supplement and both Arabic presentation-form blocks, so
    /// already-shaped text also counts as Arabic.
    /// </summary>
    static bool IsArabicChar(char c)
    {
        if (c >= 0x0600 && c <= 0x06FF) return true;
        if (c >= 0x0750 && c <= 0x077F) return true;
        if (c >= 0xFB50 && c <= 0xFDFF) return true;
        if (c >= 0xFE70 && c <= 0xFEFF) return true;
        return false;
    }

    // Arabic-Indic and extended Arabic-Indic digits.
    static bool IsArabicDigit(char c)
    {
        return (c >= 0x0660 && c <= 0x0669) || (c >= 0x06F0 && c <= 0x06F9);
    }

    static bool ContainsArabic(string s)
    {
        foreach (char c in s) if (IsArabicChar(c)) return true;
        return false;
    }

    /// <summary>
    /// Harakat range plus the superscript alef; Shape removes these before choosing forms.
    /// </summary>
    static bool IsMark(char c)
    {
        return (c >= 0x064B && c <= 0x0652) || c == 0x0670;   // tashkeel
    }

    // Lines containing Arabic are shaped and then visually reversed;
    // all other lines are returned unchanged.
    static string Render(string line)
    {
        // Latin-only lines pass through untouched; shaping and reversal apply only when an Arabic
        // character is present.
        if (!ContainsArabic(line))
            return line;
        string s = line;
        if (DoShape)    s = Shape(s);
        if (DoReverse)  s = VisualReverse(s);
        return s;
    }

    // strong LTR: Latin letters and digits, Arabic-Indic digits included
    static bool IsLtrChar(char c)
    {
        // Arabic-Indic digits are checked before the general Arabic range so numbers keep their
        // left-to-right order after reversal.
        if (IsArabicDigit(c)) return true;    // digits run left-to-right
        if (IsArabicChar(c)) return false;
        return char.IsLetterOrDigit(c);
    }

    /// <summary>
    /// Reverses the whole line so right-to-left text prints correctly with left-to-right drawing,
    /// then reverses each left-to-right run again so it reads in its own order.
    /// </summary>
    static string VisualReverse(string s)
    {
        char[] arr = s.ToCharArray();
        // reverse the whole line, then restore LTR runs so numbers
        // and English words never end up letter-mirrored
        Array.Reverse(arr);
        int i = 0;
        while (i < arr.Length)
        {
            // After the whole line is reversed, every run of LTR chars is reversed again to
            // restore its own order. Spaces and punctuation between two LTR chars, with no Arabic
            // letter between, belong to the run, so "abc 10:30" inside Arabic reads abc 10:30.
            if (IsLtrChar(arr[i]))
            {
                int e = i, end = i;
                // The scan runs through non-Arabic characters but records the last LTR one, so
                // trailing spaces or punctuation after a run stay where the full reversal put
                // them.
                while (e < arr.Length && (IsLtrChar(arr[e]) || !IsArabicChar(arr[e])))
                {
                    if (IsLtrChar(arr[e])) end = e;
                    e++;
                }
                // Only the span up to that last LTR character is flipped back, and scanning
                // resumes right after it.
                Array.Reverse(arr, i, end + 1 - i);
                i = end + 1;
            }
            // A surrogate pair outside a run was swapped by the reversal: put its halves back.
            else if (char.IsLowSurrogate(arr[i]) && i + 1 < arr.Length && char.IsHighSurrogate(arr[i + 1]))
            {
                char low = arr[i];
                arr[i] = arr[i + 1];
                arr[i + 1] = low;
                i += 2;
            }
            else i++;
        }
        return new string(arr);
    }

    /// <summary>
    /// Covers cutscenes, character switches, the pause menu and fades to black; while hidden, no
    /// timers advance, so a card or the credit resumes where it stopped.
    /// </summary>
    static bool ShouldHide()
    {
        if (Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING)) return true;
        if (Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS)) return true;
        if (Game.IsPaused) return true;
        if (Function.Call<bool>(Hash.IS_SCREEN_FADED_OUT)) return true;
        if (Function.Call<bool>(Hash.IS_SCREEN_FADING_OUT)) return true;
        return false;
    }

    void OnTick(object sender, EventArgs e)
    {
        if (ShouldHide()) return;

        // scripted one-shot credit, starts on first rendered frame
        DrawCredit();

        // Only one card is shown at a time; the next one is taken from the queue on the first tick
        // after the current one expires, and each new card plays the text-arrive sound once.
        if (_current == null)
        {
            Msg next;
            if (!_queue.TryDequeue(out next)) return;
            _current = next;
            _elapsed = 0f;
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Text_Arrive_Tone", "Phone_SoundSet_Default", true);
        }

        _elapsed += Game.LastFrameTime;
        // On expiry nothing is drawn this frame; the next tick picks up the next queued message.
        if (_elapsed >= ShowSeconds) { _current = null; return; }

        float slideOffset = 0f;
        // Offset goes from 1 to 0 over the first SlideSeconds and from 0 to 1 over the last
        // SlideSeconds; squaring eases it, so at 0.175 s the value 0.5 becomes 0.25 and the card
        // sits 75 units right of its resting place.
        if (_elapsed < SlideSeconds) slideOffset = 1f - (_elapsed / SlideSeconds);
        else if (_elapsed > (ShowSeconds - SlideSeconds)) slideOffset = (_elapsed - (ShowSeconds - SlideSeconds)) / SlideSeconds;
        slideOffset = slideOffset * slideOffset;

        float x = Screen.ScaledWidth - CardW - 14f + (slideOffset * 300f);
        float y = 24f;
        // Header space plus 15 units per body line plus padding: five lines give 127, and no body
        // lines give 52, which the minimum raises to 60.
        float cardH = 42f + (_current.Body.Length * 15f) + 10f;
        if (cardH < 60f) cardH = 60f;

        new ContainerElement(new PointF(x, y), new SizeF(CardW, cardH),
            Color.FromArgb(215, 18, 20, 26)).Draw();
        new ContainerElement(new PointF(x, y), new SizeF(5f, cardH),
            Color.FromArgb(255, 70, 190, 90)).Draw();

        bool ar = _current.Arabic;
        Alignment al = ar ? Alignment.Right : Alignment.Left;
        // Arabic cards anchor text 14 units inside the right edge with right alignment; others
        // start 16 units from the left, clear of the 5-unit accent bar.
        float textX = ar ? (x + CardW - 14f) : (x + 16f);

        new TextElement(_current.App, new PointF(textX, y + 6f), 0.30f,
            Color.FromArgb(255, 120, 200, 130), GTA.UI.Font.ChaletLondon, al).Draw();
        if (_current.Title.Length > 0)
            new TextElement(_current.Title, new PointF(textX, y + 20f), 0.46f,
                Color.White, GTA.UI.Font.ChaletLondon, al).Draw();

        for (int i = 0; i < _current.Body.Length; i++)
        {
            float lineY = y + 42f + (i * 15f);
            new TextElement(_current.Body[i], new PointF(textX, lineY), 0.34f,
                Color.FromArgb(255, 210, 210, 215), GTA.UI.Font.ChaletLondon, al).Draw();
        }
    }

    /// <summary>
    /// Fades in over the first 0.5 s and out over the last 0.8 s of CreditSeconds, then is never
    /// drawn again; at 5.6 s the alpha factor is 0.4 / 0.8 = 0.5, giving alpha 127.
    /// </summary>
    void DrawCredit()
    {
        if (_creditElapsed >= CreditSeconds) return;
        _creditElapsed += Game.LastFrameTime;
        float a = 1f;
        if (_creditElapsed < 0.5f) a = _creditElapsed / 0.5f;
        else if (_creditElapsed > (CreditSeconds - 0.8f)) a = (CreditSeconds - _creditElapsed) / 0.8f;
        // Clamping keeps alpha in 0..255 when a long final frame pushes the elapsed time past
        // CreditSeconds.
        if (a < 0f) a = 0f; if (a > 1f) a = 1f;
        int alpha = (int)(255f * a);

        float cx = Screen.ScaledWidth / 2f;
        float cy = 650f;
        new TextElement(CreditText, new PointF(cx, cy), 0.45f,
            Color.FromArgb(alpha, 255, 255, 255), GTA.UI.Font.ChaletLondon, Alignment.Center)
        { Shadow = true }.Draw();
    }

    /// <summary>
    /// Clears the flag first so that when stopping the listener makes AcceptTcpClient throw, the
    /// server loop skips its retry and exits.
    /// </summary>
    void OnAborted(object sender, EventArgs e)
    {
        _running = false;
        try { _server.Stop(); } catch { }
    }

    /// <summary>
    /// Holds one notification already cleaned, wrapped and rendered for display, so OnTick only
    /// lays it out; Arabic selects right alignment.
    /// </summary>
    class Msg
    {
        public string App;
        public string Title;
        public string[] Body;
        public bool Arabic;
    }
}
