// Part of the plain stand-in for the Unity engine: Canvas, text generation and the UnityEngine.UI components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public int fontSize;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    // Greedy word wrap; every character is fontSize * 0.5 wide.
    public class TextGenerator
    {
        readonly List<UILineInfo> m_Lines = new();

        public IList<UILineInfo> lines => m_Lines;

        public bool Populate(string text, TextGenerationSettings settings)
        {
            text ??= "";
            int fontSize = settings.fontSize > 0 ? settings.fontSize : 20;
            float width = settings.generationExtents.x, charWidth = fontSize * 0.5f;
            int max = width <= 0 ? int.MaxValue : Math.Max(1, (int)Math.Floor(width / charWidth + 1e-4));
            m_Lines.Clear();
            AddLine(0);
            int lineStart = 0, i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n') { lineStart = i + 1; AddLine(lineStart); i++; continue; }
                if (c == ' ') { i++; continue; }
                int end = i;
                while (end < text.Length && text[end] != ' ' && text[end] != '\n') end++;
                if (end - lineStart > max && i > lineStart) { lineStart = i; AddLine(lineStart); }
                while (end - lineStart > max) { lineStart += max; AddLine(lineStart); }
                i = end;
            }
            return true;
        }

        void AddLine(int start) => m_Lines.Add(new UILineInfo { startCharIdx = start });
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 20;
        TextGenerator m_Generator;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public TextGenerator cachedTextGeneratorForLayout => m_Generator ??= new TextGenerator();
        /// <summary>
        /// Only the extents and the font size are set here. Unity's Text also fills its font,
        /// style, alignment and other settings.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { generationExtents = extents, fontSize = m_FontSize };
    }

    public class Image : Graphic { }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Mask : Behaviour { }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }
}
