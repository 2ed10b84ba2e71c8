/*
 * Resamples a texture to a new size with bilinear blending and writes the result back into the
 * same texture. Each target pixel centre is mapped to source coordinates and clamped to the edges,
 * then blended across two source rows and between them.
 */
using UnityEngine;

/// <summary>
/// Resizes a texture in place, blending the four pixels around each.
/// </summary>
public static class TextureScaler
{
	public static void scale(Texture2D tex, int width, int height, FilterMode mode)
	{
		int sw = tex.width, sh = tex.height;
		Color[] src = tex.GetPixels();
		Color[] dst = new Color[width * height];
		for (int y = 0; y < height; y++) {
			// For example, height 4 scaled to 2 gives fy = 0.5 for y = 0, which blends rows 0 and
			// 1 equally.
			float fy = Mathf.Max(0f, (y + 0.5f) * sh / height - 0.5f);
			int y0 = Mathf.Min((int)fy, sh - 1), y1 = Mathf.Min(y0 + 1, sh - 1);
			for (int x = 0; x < width; x++) {
				float fx = Mathf.Max(0f, (x + 0.5f) * sw / width - 0.5f);
				int x0 = Mathf.Min((int)fx, sw - 1), x1 = Mathf.Min(x0 + 1, sw - 1);
				float tx = fx - x0, ty = fy - y0;
				Color top = Color.Lerp(src[y0 * sw + x0], src[y0 * sw + x1], tx);
				Color bottom = Color.Lerp(src[y1 * sw + x0], src[y1 * sw + x1], tx);
				dst[y * width + x] = Color.Lerp(top, bottom, ty);
			}
		}
		// The source pixels were copied before Resize, which does not keep the old contents.
		tex.Resize(width, height);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
