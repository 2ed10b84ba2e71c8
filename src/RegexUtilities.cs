using System.Text.RegularExpressions;

public static class RegexUtilities
{
	public static bool IsValidEmail(string email)
	{
		// Needs one @, a dot after it, and no spaces or slashes anywhere; null is invalid.
		return email != null && Regex.IsMatch(email, @"^[^@\s/]+@[^@\s/]+\.[^@\s/]+$");
	}
}
