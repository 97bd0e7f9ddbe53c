using System;
using System.Linq;

public static class StringHelper  {

    public static string ToUpperFirstLetter (this string source) {
        // Null or empty yields an empty string, never null; the guard keeps letters[0] in range.
        if (string.IsNullOrEmpty(source)) {
            return string.Empty;
        }
        // convert to char array of the string
        char[] letters = source.ToCharArray();
        // upper case the first char
        letters[0] = char.ToUpper(letters[0]);
        // return the array made of the new char array
        return new string(letters);
    }

    public static string randomString(int length = 20) {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        var random = new System.Random();
        // Each position draws one of 36 characters; a negative length throws.
        var result = new string(
            Enumerable.Repeat(chars, length)
                .Select(s => s[random.Next(s.Length)])
                .ToArray());
        return result;
    }
}
