/*
 * Lets the user tap-fill regions of a picture on a mesh, with undo, reset, saving and JPG export.
 * SetTexture copies the small image into the working texture m_Tex and caches its pixels in
 * colors. OnTap raycasts a tap, turns the hit UV into a pixel, pushes the old colour on the undo
 * stack, and has TALTADORFloodFill spread the fill colour through colors before writing it back to
 * the texture. The fill reads m_PersistentLayer at every pixel it reaches, so generateBorder must
 * first build it from a border texture at least as large as the image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Lean;

/// <summary>
/// Attach this script to the main image
/// </summary>
public class TALTADORFillHandler : MonoBehaviour
{
	/// <summary>
	/// Raised with the path of the JPG written by SaveToJPG, once its file is written and closed.
	/// </summary>
	public static event Action<string> OnShareFile;

	/// <summary>
	/// Alpha threshold on the 0–255 scale of Color32: below it, a border pixel counts as fillable
	/// and an exported pixel is turned white.
	/// </summary>
	public int			m_Border			= 120;
	public TALTADORLibrary	m_Library;

	private UnityEngine.Texture2D	m_Tex;
	private UnityEngine.Texture2D	m_CurrentImage;
	private UnityEngine.Texture2D	m_CurrentLargeImage;
	public Renderer	LargeImage;
	private UnityEngine.Color		m_FillColor 		= Color.red;
	private Vector2					pos 				= Vector2.zero;
	/// <summary>
	/// One flag per pixel, true where the fill may spread, in the same row-major order as colors.
	/// </summary>
	private bool[]                 m_PersistentLayer;
	/// <summary>
	/// Pixel cache of m_Tex, indexed as x + y * width; fills edit this array and then upload it to
	/// the texture.
	/// </summary>
	private Color32[] colors;
	private	bool					m_Pause				= false;
	private string 					m_CurrentFileName;
	/// <summary>
	/// Each entry holds the colour a tap replaced and the pixel it hit, so Undo can refill that
	/// region with the old colour.
	/// </summary>
	private Stack<UndoData>			m_UndoList			= new Stack<UndoData>();

	private NativeShare				m_Share;

	public void SetFillColor(UnityEngine.Color pColor)
	{
		m_FillColor = pColor;
	}

	/// <summary>
	/// With m_Border 120, a pixel of alpha 50 becomes opaque white and one of alpha 200 keeps its
	/// colour; the caller owns and must destroy the returned texture.
	/// </summary>
	Texture2D getOpaueCurrentImage()
    {
		Texture2D opaqueTex = new Texture2D(m_Tex.width, m_Tex.height);
		Color32[] newTex = new Color32[colors.Length];
		colors.CopyTo(newTex, 0);
		for (int i = 0; i < newTex.Length; i++)
		{
			if (newTex[i].a < m_Border)
			{
				newTex[i] = Color.white;
			}
		}
		opaqueTex.SetPixels32(newTex);
		opaqueTex.Apply();
		newTex = null;
		GC.Collect();
		return opaqueTex;

	}

	IEnumerator waitToShare(string fileName)
    {
		// Raises OnShareFile only after the frame has finished rendering.
		yield return new WaitForEndOfFrame();
		GC.Collect();
		if (OnShareFile != null)
		{
			OnShareFile(fileName);
		}
	}

	/// <summary>
	///  Convert to jpg and save it to application persistentData path
	/// </summary>
	public void SaveToJPG()
	{
        Texture2D opaqueTex = getOpaueCurrentImage();
        byte[] bytes = opaqueTex.EncodeToJPG(100);
		string path = System.IO.Path.Combine(Application.persistentDataPath, "temp.jpg");
		// FileMode.Create overwrites temp.jpg on every export.
		using (var fileStream = System.IO.File.Open(path, System.IO.FileMode.Create))
		using (var binaryWriter = new System.IO.BinaryWriter(fileStream))
		{
			binaryWriter.Write(bytes);
		}
		// Raised after the using blocks have closed the file, so listeners can read it.
		if (OnShareFile != null)
		{
			OnShareFile(path);
		}
		if (!Application.isEditor)
		{
			m_Share.Share("Art Therapy", path, string.Empty, "Art Therapy");
			TALTADORAnalytics.LogShareImage(ENKUIMainMenu.Instance.m_Library.CurrentTextureName);
		}
		// The opaque copy exists only for encoding and is freed here.
		UnityEngine.Object.Destroy(opaqueTex);

	}

	public void Clear()
	{
        // m_Tex is destroyed here, so SetTexture or ResetImage must run before the next fill.
        UnityEngine.Object.Destroy(m_Tex);
        m_CurrentImage = null;
		m_CurrentLargeImage = null;
		m_UndoList.Clear();
		LargeImage.sharedMaterial.mainTexture = null;
		colors = null;
		GetComponent<Renderer>().sharedMaterial.mainTexture = null;
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	///	Generate the mask to indicate the boundary
	/// </summary>
	public void generateBorder(Texture2D	persistentBorder)
	{
		// Cleared first, so a null border leaves no mask at all rather than the previous image's
		// mask.
		m_PersistentLayer = null;
		GC.Collect();
		if (persistentBorder != null)
		{
			// generate the persist list
			int length = persistentBorder.width * persistentBorder.height;
			Color32[] border = persistentBorder.GetPixels32();
			m_PersistentLayer = new bool[length];
			for (int i = 0; i < m_PersistentLayer.Length; i++)
			{
				// Alpha 0 gives true (fillable); alpha 255 gives false (a line the fill stops at).
				m_PersistentLayer[i] = (border[i].a < m_Border);
			}
		}

	}

	/// <summary>
	/// Reset the image back to original
	/// </summary>
	public void ResetImage()
	{
		m_UndoList.Clear();
        colors = new Color32[1];
        // Reloads the picture by the name stored in SetTexture, which discards every fill.
        var sprite = Resources.Load<Sprite>(m_CurrentFileName);
        m_Tex = new Texture2D(sprite.texture.width, sprite.texture.height, m_Library.m_ThumbnailTextureFormat, false);
        m_Tex.SetPixels32(sprite.texture.GetPixels32());
        m_Tex.Apply();
        colors = m_Tex.GetPixels32();
        LargeImage.sharedMaterial.mainTexture = m_CurrentLargeImage;
        GetComponent<Renderer>().sharedMaterial.mainTexture = m_Tex;
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

	public void Undo()
	{
		if (m_UndoList.Count > 0)
		{
			var last = m_UndoList.Pop();
			if (last == null) { return; }
			// Refilling from the stored pixel with its old colour covers the same region, because
			// the spread depends only on the mask, not on colours.
			var tex = (UnityEngine.Texture2D)GetComponent<Renderer>().material.mainTexture;
			var texCoord = last.m_TexCoord;
			TALTADORFloodFill.floodFill(tex, ref colors, (int)texCoord.x, (int)texCoord.y, last.m_Color, m_PersistentLayer);
			tex.Apply();
		}
	}

	#region Private
	private class UndoData
	{
		public UnityEngine.Color m_Color;
		public UnityEngine.Vector2 m_TexCoord;

		public UndoData(UnityEngine.Color color, UnityEngine.Vector2 texCoord)
		{
			m_Color = color;
			m_TexCoord = texCoord;
		}
	}
    #endregion

    void Start()
    {
        LeanTouch.OnFingerTap += OnTap;
		m_Share = gameObject.AddComponent<NativeShare>();
    }

	void OnDestroy()
	{
		LeanTouch.OnFingerTap -= OnTap;
	}

	void OnTap(LeanFinger finger)
	{
		if (ENKUIMainMenu.Instance.Pause || m_Pause) { return; }
		if (LeanTouch.Fingers.Count > 1) { return; }
		if (finger.Up)
		{
			// Taps are ignored in a bottom band of 80 units, or 160 when ads show, and in a top
			// band of 70 units, on a 768-high scale. For example, with Screen.height 1536 and ads
			// shown, taps below y 320 or above 1396 are dropped.
			float h = 80;
			if (TALTADORInAppPurchase.ShowAds)
				h += 80;
			if (finger.ScreenPosition.y < (h * Screen.height / 768)
				|| finger.ScreenPosition.y > (Screen.height - 70 * Screen.height / 768f))
			{
				return;
			}
			var ray = Camera.main.ScreenPointToRay(finger.ScreenPosition);
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit)) { return; }
			var rend = hit.collider.GetComponent<Renderer>();
			var meshCol = hit.collider as MeshCollider;
			// RaycastHit.textureCoord is filled only for a MeshCollider hit, hence that
			// requirement.
			if (rend == null || rend.sharedMaterial == null || rend.sharedMaterial.mainTexture == null || meshCol == null) { return; }

			Texture2D tex = (UnityEngine.Texture2D)rend.material.mainTexture;
			// UV runs from 0 to 1, so u 0.5 on a 512-wide texture gives pixel x 256.
			var texCoord = hit.textureCoord;
			texCoord.x *= tex.width;
			texCoord.y *= tex.height;

			Color colCheck = colors[(int)texCoord.x + (int)texCoord.y * m_Tex.width];
			// Skips taps on the current fill colour, on partly transparent pixels and on pure
			// black.
			if ((colCheck == m_FillColor)
				|| (colCheck.a < 1f && colCheck.a > 0f)
				|| colCheck == Color.black)
			{
				return;
			}

			// Pushed before the fill, while colCheck still holds the colour being replaced.
			m_UndoList.Push(new UndoData(colCheck, texCoord));
			TALTADORFloodFill.floodFill(m_Tex, ref colors, (int)texCoord.x, (int)texCoord.y, m_FillColor, m_PersistentLayer);
			tex.Apply();
		}
	}

	public void SetTexture(Texture2D smallImage, Texture2D largeImage, string fileName)
    {
		m_CurrentImage = smallImage;
		m_CurrentLargeImage = largeImage;
		m_CurrentFileName = fileName;
		m_Tex = new UnityEngine.Texture2D(m_CurrentImage.width, m_CurrentImage.height, m_Library.m_ThumbnailTextureFormat, false);
		m_Tex.SetPixels32(m_CurrentImage.GetPixels32());
		m_Tex.Apply();
		LargeImage.sharedMaterial.mainTexture = m_CurrentLargeImage;
		colors = m_Tex.GetPixels32();
		GetComponent<Renderer>().sharedMaterial.mainTexture = m_Tex;
		m_Pause = true;
		// Taps stay blocked for 0.1 seconds after a new picture loads; the string must match the
		// coroutine's method name.
		StartCoroutine("waitToAllow");
	}

	/// <summary>
	/// Save to the library
	/// </summary>
	public void	SaveCurrentProgress()
	{
		m_Library.SaveProgress(m_Tex);
		// Clear destroys m_Tex right after the library has been handed it.
		Clear();
	}

	// wait 
	IEnumerator waitToAllow()
	{
		yield return new WaitForSeconds(0.1f);
		m_Pause = false;
	}
}

/// <summary>
/// Scanline flood fill over a cached Color32 array, bounded by a per-pixel mask of fillable pixels.
/// </summary>
public class TALTADORFloodFill
{
	protected class FloodFillRange
	{
		public FloodFillRange(int startX, int endX, int y)
		{
			this.startX = startX;
			this.endX = endX;
			this.Y = y;
		}

		public int startX;
		public int endX;
		public int Y;
	}

	/// <summary>
	/// Scanline fill: each span found is queued, and the rows above and below it are scanned.
	/// pixelsChecked marks visited pixels, so no pixel is filled twice and the loop ends.
	/// </summary>
	public static void floodFill(Texture2D mTex, ref Color32[] colors, int x, int y, Color fillColor, bool[] persist)
	{
		int width = mTex.width;
		int height = mTex.height;

		Queue<FloodFillRange> ranges = new Queue<FloodFillRange>();

		// A fresh visited array each call, so earlier fills don't block this one.
		bool[]	pixelsChecked = new bool[width * height];
		LinearFill(x, y, width, ref colors, fillColor, ref pixelsChecked, persist, ref ranges);

		while (ranges.Count > 0)
		{
			FloodFillRange range = ranges.Dequeue();

			// Both indices start under and over the span's first pixel and step with i along the
			// span.
			int downPxIdx = (width * (range.Y + 1)) + range.startX;
			int upPxIdx = (width * (range.Y - 1)) + range.startX;
			int upY = range.Y - 1;
			int downY = range.Y + 1;

			for (int i = range.startX; i <= range.endX; i++)
			{
				if (range.Y > 0 && (!pixelsChecked[upPxIdx] && persist[upPxIdx]))
				{
					LinearFill(i, upY, width, ref colors, fillColor, ref pixelsChecked, persist, ref ranges);
				}

				if (range.Y < (height - 1) && (!pixelsChecked[downPxIdx] && persist[downPxIdx]))
				{
					LinearFill(i, downY, width, ref colors, fillColor, ref pixelsChecked, persist, ref ranges);
				}
				downPxIdx++;
				upPxIdx++;
			}
		}

		mTex.SetPixels32(colors);
	}

	/// <summary>
	/// Fills left from x, then right from x, until the row edge, a visited pixel or a masked-off
	/// pixel, and queues the span. The start pixel is filled without a mask check. For example,
	/// with width 10 and row 2 fillable from x 2 to 7, a start at x 4 fills 4, 3, 2 and then 4 to
	/// 7, queuing span [2, 7].
	/// </summary>
	protected static void LinearFill(int x, int y, int width, ref Color32[] pixels, UnityEngine.Color fillColor, ref bool[] pixelsChecked, bool[] persist, ref Queue<FloodFillRange> ranges)
	{
		int lFillLoc = x;
		int pxIdx = (width * y) + x;
		while (true)
		{
			pixels[pxIdx] = fillColor;
			pixelsChecked[pxIdx] = true;
			--lFillLoc;
			--pxIdx;
			// The bound is tested first, so the short-circuit skips reading a pixel before the
			// row's start.
			if (lFillLoc < 0 || (pixelsChecked[pxIdx] || !persist[pxIdx]))
				break;
		}
		lFillLoc++;

		int rFillLoc = x;
		pxIdx = (width * y) + x;
		while (true)
		{
			pixels[pxIdx] = fillColor;
			pixelsChecked[pxIdx] = true;
			++rFillLoc;
			++pxIdx;
			// As on the left, the bound test keeps the check from reading past the row's end.
			if (rFillLoc >= width || (pixelsChecked[pxIdx] || !persist[pxIdx]))
				break;
		}
		rFillLoc--;

		FloodFillRange r = new FloodFillRange(lFillLoc, rFillLoc, y);
		ranges.Enqueue(r);
	}
}
