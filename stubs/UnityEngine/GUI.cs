// Stand-in for the engine's immediate-mode GUI: each OnGUI pass records what it drew into Engine.GuiDrawn; no layout or drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold }

	public class RectOffset
	{
		public int top;
	}

	public class GUIStyle
	{
		public Font font;
		public FontStyle fontStyle;
		public int fontSize;
		public RectOffset padding = new RectOffset();
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		internal static readonly List<string> clicks = new List<string>();
		internal static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
		static int fieldIndex;

		internal static void BeginPass() { Engine.GuiDrawn.Clear(); fieldIndex = 0; }
		/// <summary>Typed text and clicks reach only what this pass drew; the rest are dropped.</summary>
		internal static void EndPass() { typed.Clear(); clicks.Clear(); }

		internal static void Draw(string what, string text) => Engine.GuiDrawn.Add(what + ": " + text);
		internal static string TextureName(Texture t) => "<" + (t == null ? "none" : t.name) + ">";

		internal static bool DoButton(string label)
		{
			Draw("Button", label);
			return clicks.Remove(label);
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
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();

		public static void Label(string text, params GUILayoutOption[] options) => GUI.Draw("Label", text);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw("Label", text);
		public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Draw("Label", GUI.TextureName(image));

		public static bool Button(string text, params GUILayoutOption[] options) => GUI.DoButton(text);

		public static string TextField(string text, params GUILayoutOption[] options) => GUI.DoTextField(text, 0);

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// This stub returns the scroll position unchanged, so the view never scrolls, unlike
		/// Unity, which returns the position as the user has scrolled it.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
	}
}
