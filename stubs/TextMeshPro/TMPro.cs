// Stand-in for TextMesh Pro (namespace TMPro): text graphics holding `text`, and an input field whose
// label (textComponent) shows its text, masked with '*' for password content.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		public string text = "";
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		public enum ContentType { Standard, Password }

		public TMP_Text textComponent;
		public ContentType contentType;
		[SerializeField] private string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; ForceLabelUpdate(); }
		}

		public void ForceLabelUpdate()
		{
			if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
		}
	}
}
