// Stand-in for the 2D Toolkit sprite, text, animation, button and font classes: plain, no rendering; names and texts are kept for the printed screen.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The sprite names: every name asked for gets an id and keeps its name (one table for all collections; id 0 is "no sprite").</summary>
public class tk2dSpriteCollectionData
{
	public static readonly tk2dSpriteCollectionData Default = new tk2dSpriteCollectionData();
	static readonly List<string> names = new List<string> { "" };

	public int GetSpriteIdByName(string name)
	{
		if (name == null) name = "";
		int id = names.IndexOf(name);
		if (id < 0) { id = names.Count; names.Add(name); }
		return id;
	}

	/// <summary>The name kept for a sprite id ("" when unknown).</summary>
	public static string GetSpriteName(int id)
	{
		return id >= 0 && id < names.Count ? names[id] : "";
	}
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.Default;
	public int spriteId;
	public Color color = Color.white;

	/// <summary>The name of the shown sprite (for the printed screen).</summary>
	public string spriteName
	{
		get { return tk2dSpriteCollectionData.GetSpriteName(spriteId); }
	}

	public int GetSpriteIdByName(string name)
	{
		return (collection ?? tk2dSpriteCollectionData.Default).GetSpriteIdByName(name);
	}
}

/// <summary>A font asset.</summary>
public class tk2dFontData
{
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Color color2 = Color.white;
	public tk2dFontData font;

	[System.NonSerialized] string committed;

	/// <summary>The text as of the last Commit: what the screen shows. Until the first Commit (or Start) the set text shows, as a built mesh would.</summary>
	public string committedText { get { return committed ?? text ?? ""; } }

	void Start()
	{
		if (committed == null) Commit();
	}

	public void Commit()
	{
		committed = text ?? "";
	}
}

/// <summary>An animated sprite: its clip plays for clipLength seconds from Start, then animationCompleteDelegate is called.</summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	static readonly List<string> clipNames = new List<string>();

	public int clipId;
	public float clipLength = 1f;
	public AnimationCompleteDelegate animationCompleteDelegate;

	bool playing;
	float clipTime;

	public int GetClipIdByName(string name)
	{
		int id = clipNames.IndexOf(name);
		if (id < 0) { id = clipNames.Count; clipNames.Add(name); }
		return id;
	}

	void Start()
	{
		playing = true;
		clipTime = 0f;
	}

	void Update()
	{
		if (!playing) return;
		clipTime += Time.deltaTime;
		if (clipTime < clipLength) return;
		playing = false;
		if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
	}
}

/// <summary>A button: Click() (the host's press or click) sends messageName, with parameter when it is set, to targetObject.</summary>
public class tk2dButton : MonoBehaviour
{
	public GameObject targetObject;
	public string messageName = "";
	public string parameter = "";

	public void Click()
	{
		if (targetObject == null || string.IsNullOrEmpty(messageName))
		{
			Debug.LogError("tk2dButton " + name + ": no target or message");
			return;
		}
		if (string.IsNullOrEmpty(parameter)) targetObject.SendMessage(messageName);
		else targetObject.SendMessage(messageName, parameter);
	}
}
