using System;
using System.Text;

/// <summary>
/// Encodes a text for a link (the invite code of /inv/): URL-safe base 64 without padding.
/// </summary>
public static class SimpleCrypto
{
	public static string Crypt(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}
}
