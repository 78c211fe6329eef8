// Stand-in for the EZGUI UI package: a text label; it keeps its text, colour and metrics (not drawn).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Measures text with a fixed advance per character (half the character size, times the
/// spacing), wrapping lines at maxWidth when it is set. Colour tags like [#FF0000] take no room.
/// </summary>
public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public float characterSize = 1f;
	public float characterSpacing = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth;

	private static readonly Regex colorTag = new Regex(@"\[#[0-9A-Fa-f]{6}([0-9A-Fa-f]{2})?\]");

	protected virtual void Awake()
	{
		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	/// <summary>
	/// Height of one line of text.
	/// </summary>
	public float BaseHeight
	{
		get { return characterSize; }
	}

	/// <summary>
	/// Width of the widest displayed line.
	/// </summary>
	public float TotalWidth
	{
		get
		{
			float widest = 0;
			foreach (string line in DisplayLines())
			{
				widest = Mathf.Max(widest, LineWidth(line));
			}
			return widest;
		}
	}

	public int GetDisplayLineCount()
	{
		return DisplayLines().Count;
	}

	private float LineWidth(string line)
	{
		return line.Length * characterSize * 0.5f * characterSpacing;
	}

	/// <summary>
	/// The text without colour tags, split at newlines and, with maxWidth set, between words
	/// where a line would grow wider than maxWidth.
	/// </summary>
	private List<string> DisplayLines()
	{
		List<string> lines = new List<string>();
		string plain = colorTag.Replace(text ?? "", "");
		foreach (string paragraph in plain.Split('\n'))
		{
			if (maxWidth <= 0)
			{
				lines.Add(paragraph);
				continue;
			}
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && LineWidth(candidate) > maxWidth)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line = candidate;
				}
			}
			lines.Add(line);
		}
		return lines;
	}
}
