using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A colour of a palette or of the history. A click makes it the fill colour and puts it at the
/// top of the history.
/// </summary>
public class TALTADORColorButton : MonoBehaviour
{
	public Image m_ColorImage;

	public void OnColorButtonClicked()
	{
		// Read first: the history methods swap the colours of the history buttons.
		Color color = m_ColorImage.color;
		ENKUIMainMenu.Instance.m_FillHandler.SetFillColor(color);
		if (Array.IndexOf(ENKUIMainMenu.Instance.m_ColorHistory, gameObject) >= 0)
		{
			ENKUIMainMenu.Instance.setHistoryColorFromHistoryPanel(color);
		}
		else
		{
			ENKUIMainMenu.Instance.setHistoryColor(color);
		}
	}
}
