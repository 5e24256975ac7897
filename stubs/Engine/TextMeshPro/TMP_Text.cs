// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): keep text, size and colour on a UI graphic; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		string _text = "";

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public float fontSize { get; set; } = 36f;

		public float alpha
		{
			get { return color.a; }
			set { Color c = color; c.a = value; color = c; }
		}

		public void SetText(string sourceText) { text = sourceText; }
	}

	/// <summary>The UI (canvas) text component.</summary>
	public class TextMeshProUGUI : TMP_Text { }

	/// <summary>The world-space text component.</summary>
	public class TextMeshPro : TMP_Text { }
}
