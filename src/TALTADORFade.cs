/*
 * Fades the alpha of a CanvasGroup, or else of a MeshRenderer's shared material color, toward a
 * target over a set duration. A named coroutine does the work, and OnComplete fires once when it
 * ends.
 */
using System;
using UnityEngine;
using System.Collections;

public class TALTADORFade : MonoBehaviour
{
	private float m_Duration=0.3f;
	private float m_Time;

	public System.Action OnComplete;

	public TALTADORFade Fade(float to,float duration)
	{
		m_Time=0;
		m_Duration = duration;

		// Stopping by name works only because the coroutine is started by its string name, and it
		// keeps two fades from running at once.
		StopCoroutine("fade");
		StartCoroutine("fade",to);

		return this;
	}

	IEnumerator fade(float to)
	{
		while(m_Time<m_Duration)
		{
			m_Time+=Time.deltaTime;

			if(GetComponent<CanvasGroup>()!=null)
			{
				// For example, with a duration of 0.3 and frames of 0.1 seconds, the fractions are
				// 0.33, 0.67 and then 1, which lands exactly on the target.
				GetComponent<CanvasGroup>().alpha= Mathf.Lerp(GetComponent<CanvasGroup>().alpha,to,m_Time/m_Duration);
			}
			else
			{
				var col = GetComponent<MeshRenderer>().sharedMaterial.color;
				col.a = Mathf.Lerp(col.a,to,m_Time/m_Duration);

				GetComponent<MeshRenderer>().sharedMaterial.color=col;
			}
			yield return null;
		}

		if(OnComplete!=null)
		{
			OnComplete();
			// Clearing the handler stops a later fade from calling it again.
			OnComplete=null;
		}
	}
}
