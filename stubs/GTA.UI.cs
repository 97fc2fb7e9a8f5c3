// Stand-in for the script host's API (version 3), which runs only inside the game. The game's
// renderer is not rebuilt: Draw() only adds the element to the frame's list on Screen.
using System.Collections.Generic;
using System.Drawing;

namespace GTA.UI
{
    public enum Font
    {
        ChaletLondon
    }

    public enum Alignment
    {
        Left,
        Center,
        Right
    }

    public static class Screen
    {
        // A 16:9 screen scaled to 720 high.
        public static float ScaledWidth { get { return 1280f; } }
        // What was drawn this frame, read and cleared by the host.
        public static readonly List<object> Frame = new List<object>();
    }

    public class ContainerElement
    {
        public PointF Position { get; set; }
        public SizeF Size { get; set; }
        public Color Color { get; set; }

        public ContainerElement(PointF position, SizeF size, Color color)
        {
            Position = position;
            Size = size;
            Color = color;
        }

        public void Draw()
        {
            Screen.Frame.Add(this);
        }
    }

    public class TextElement
    {
        public string Caption { get; set; }
        public PointF Position { get; set; }
        public float Scale { get; set; }
        public Color Color { get; set; }
        public Font Font { get; set; }
        public Alignment Alignment { get; set; }
        public bool Shadow { get; set; }

        public TextElement(string caption, PointF position, float scale, Color color, Font font, Alignment alignment)
        {
            Caption = caption;
            Position = position;
            Scale = scale;
            Color = color;
            Font = font;
            Alignment = alignment;
        }

        public void Draw()
        {
            Screen.Frame.Add(this);
        }
    }
}
