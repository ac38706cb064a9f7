// Part of the plain stand-in for the Unity engine: Canvas, text generation and the UnityEngine.UI components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public int fontSize;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public float height;
        public float topY;
    }

    // Greedy word wrap; every character is fontSize * 0.5 wide.
    public class TextGenerator
    {
        readonly List<UILineInfo> m_Lines = new();

        public IList<UILineInfo> lines => m_Lines;
        public int lineCount => m_Lines.Count;
        public int characterCount { get; private set; }

        public bool Populate(string text, TextGenerationSettings settings)
        {
            text ??= "";
            int fontSize = settings.fontSize > 0 ? settings.fontSize : 20;
            float width = settings.generationExtents.x, charWidth = fontSize * 0.5f;
            int max = width <= 0 ? int.MaxValue : Math.Max(1, (int)Math.Floor(width / charWidth + 1e-4));
            m_Lines.Clear();
            characterCount = text.Length;
            AddLine(0, fontSize);
            int lineStart = 0, i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n') { lineStart = i + 1; AddLine(lineStart, fontSize); i++; continue; }
                if (c == ' ') { i++; continue; }
                int end = i;
                while (end < text.Length && text[end] != ' ' && text[end] != '\n') end++;
                if (end - lineStart > max && i > lineStart) { lineStart = i; AddLine(lineStart, fontSize); }
                while (end - lineStart > max) { lineStart += max; AddLine(lineStart, fontSize); }
                i = end;
            }
            return true;
        }

        void AddLine(int start, int fontSize) =>
            m_Lines.Add(new UILineInfo { startCharIdx = start, height = fontSize, topY = -m_Lines.Count * fontSize });
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 20;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        TextGenerator m_Generator;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public TextGenerator cachedTextGeneratorForLayout => m_Generator ??= new TextGenerator();
        public TextGenerator cachedTextGenerator => cachedTextGeneratorForLayout;
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { generationExtents = extents, fontSize = m_FontSize };
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> m_Listeners = new();
            public void AddListener(Action call) => m_Listeners.Add(call);
            public void RemoveListener(Action call) => m_Listeners.Remove(call);
            public void RemoveAllListeners() => m_Listeners.Clear();
            public void Invoke() { foreach (var call in m_Listeners.ToArray()) call(); }
        }

        [SerializeField] bool m_Interactable = true;
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Mask : Behaviour { }

    public class GridLayoutGroup : Behaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = value; }
    }
}
