/*
 * Takes the text from inside "**" markers by dropping everything up to and including the first
 * "**", then removing a "**" only where it ends the string.
 */
namespace ComanderoMovil.Helpers
{
    public static class Util
    {
        public static string GetTextFromComments(string comments)
        {
            int ini = comments.IndexOf("**");
            if (ini >= 0)
            {
                comments = comments.Substring(ini + 2);
            }
            int fin = comments.LastIndexOf("**");
            // For example, "x**nota**" becomes "nota**" after the first step; fin is 4, and 4 + 2
            // = 6 equals the length, so the result is "nota".
            if (fin >= 0 && fin + 2 == comments.Length)
            {
                comments = comments.Substring(0, fin);
            }
            return comments;
        }
    }
}
