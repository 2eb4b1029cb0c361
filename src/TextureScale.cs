using UnityEngine;

/// <summary>
/// Resizes a texture in place.
/// </summary>
public class TextureScale
{
	/// <summary>
	/// colors holds tex's pixels at its present size. tex is resized to newWidth x newHeight and
	/// each new pixel is blended from the four source pixels around its centre.
	/// </summary>
	public static void Bilinear(Texture2D tex, Color32[] colors, int newWidth, int newHeight)
	{
		int width = tex.width;
		int height = tex.height;
		Color32[] result = new Color32[newWidth * newHeight];
		if (width > 0 && height > 0)
		{
			for (int y = 0; y < newHeight; y++)
			{
				float sy = Mathf.Max(0f, (y + 0.5f) * height / newHeight - 0.5f);
				int y0 = (int)sy;
				int y1 = y0 < height - 1 ? y0 + 1 : y0;
				float fy = sy - y0;
				for (int x = 0; x < newWidth; x++)
				{
					float sx = Mathf.Max(0f, (x + 0.5f) * width / newWidth - 0.5f);
					int x0 = (int)sx;
					int x1 = x0 < width - 1 ? x0 + 1 : x0;
					float fx = sx - x0;
					Color32 a = colors[y0 * width + x0];
					Color32 b = colors[y0 * width + x1];
					Color32 c = colors[y1 * width + x0];
					Color32 d = colors[y1 * width + x1];
					result[y * newWidth + x] = new Color32(
						blend(a.r, b.r, c.r, d.r, fx, fy),
						blend(a.g, b.g, c.g, d.g, fx, fy),
						blend(a.b, b.b, c.b, d.b, fx, fy),
						blend(a.a, b.a, c.a, d.a, fx, fy));
				}
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels32(result);
		tex.Apply();
	}

	static byte blend(byte a, byte b, byte c, byte d, float fx, float fy)
	{
		float top = Mathf.Lerp(a, b, fx);
		float bottom = Mathf.Lerp(c, d, fx);
		return (byte)(Mathf.Lerp(top, bottom, fy) + 0.5f);
	}
}
