// Stand-in for the engine's immediate-mode GUI: each OnGUI pass records what it drew into Engine.GuiDrawn; no layout or drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
	}

	public class GUIStyle
	{
		public string name = "";
		public Font font;
		public FontStyle fontStyle;
		public int fontSize;
		public bool wordWrap;
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; font = other.font; fontStyle = other.fontStyle; fontSize = other.fontSize; wordWrap = other.wordWrap;
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
		}
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		internal string Shown => image != null && string.IsNullOrEmpty(text) ? "<" + image.name + ">" : text;
	}

	public sealed class GUILayoutOption
	{
		public readonly string kind;
		public readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		internal static readonly List<string> clicks = new List<string>();
		internal static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
		static int fieldIndex;

		public static bool enabled = true;
		public static Color color = Color.white;

		internal static void BeginPass() { Engine.GuiDrawn.Clear(); fieldIndex = 0; }
		internal static void EndPass() => typed.Clear();

		internal static void Draw(string what, string text) => Engine.GuiDrawn.Add(what + ": " + text);
		internal static string TextureName(Texture t) => "<" + (t == null ? "none" : t.name) + ">";

		internal static bool DoButton(string label)
		{
			Draw("Button", label);
			if (!clicks.Remove(label)) return false;
			return true;
		}

		internal static string DoTextField(string text, int maxLength)
		{
			int index = fieldIndex++;
			if (typed.TryGetValue(index, out var t))
			{
				typed.Remove(index);
				text = maxLength > 0 && t.Length > maxLength ? t.Substring(0, maxLength) : t;
			}
			Draw("TextField[" + index + "]", text);
			return text ?? "";
		}

		public static void Label(Rect position, string text) => Draw("Label", text);
		public static void Label(Rect position, string text, GUIStyle style) => Draw("Label", text);
		public static void Label(Rect position, Texture image) => Draw("Label", TextureName(image));
		public static void Label(Rect position, GUIContent content) => Draw("Label", content.Shown);
		public static void Box(Rect position, string text) => Draw("Box", text);
		public static void DrawTexture(Rect position, Texture image) => Draw("Texture", TextureName(image));
		public static bool Button(Rect position, string text) => DoButton(text);
		public static bool Button(Rect position, string text, GUIStyle style) => DoButton(text);
		public static bool Button(Rect position, Texture image) => DoButton(TextureName(image));
		public static string TextField(Rect position, string text) => DoTextField(text, 0);
		public static string TextField(Rect position, string text, int maxLength) => DoTextField(text, maxLength);
		public static string TextField(Rect position, string text, GUIStyle style) => DoTextField(text, 0);
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => DoTextField(text, maxLength);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Draw("Window", text);
			func(id);
			return clientRect;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
		public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
		public static GUILayoutOption MinWidth(float width) => new GUILayoutOption("MinWidth", width);
		public static GUILayoutOption MinHeight(float height) => new GUILayoutOption("MinHeight", height);
		public static GUILayoutOption MaxWidth(float width) => new GUILayoutOption("MaxWidth", width);
		public static GUILayoutOption MaxHeight(float height) => new GUILayoutOption("MaxHeight", height);
		public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand ? 1 : 0);
		public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption("ExpandHeight", expand ? 1 : 0);

		public static void Label(string text, params GUILayoutOption[] options) => GUI.Draw("Label", text);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw("Label", text);
		public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Draw("Label", GUI.TextureName(image));
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw("Label", GUI.TextureName(image));
		public static void Label(GUIContent content, params GUILayoutOption[] options) => GUI.Draw("Label", content.Shown);
		public static void Box(string text, params GUILayoutOption[] options) => GUI.Draw("Box", text);

		public static bool Button(string text, params GUILayoutOption[] options) => GUI.DoButton(text);
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(text);
		public static bool Button(Texture image, params GUILayoutOption[] options) => GUI.DoButton(GUI.TextureName(image));
		public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.DoButton(content.Shown);

		public static string TextField(string text, params GUILayoutOption[] options) => GUI.DoTextField(text, 0);
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => GUI.DoTextField(text, maxLength);
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoTextField(text, 0);
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) => GUI.DoTextField(text, maxLength);
		public static string TextArea(string text, params GUILayoutOption[] options) => GUI.DoTextField(text, 0);

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
	}
}
