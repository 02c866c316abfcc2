using System;
using System.Linq;

namespace DranoRen.Common
{
    public static class RandomHelper
    {
        /// <summary>
        /// Generates a string containing only uppercase alphabetic characters and numeric chars.
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static string RandomString(int length)
        {
            // Lengths of zero or less throw instead of returning an empty string.
            if (length < 1) throw new ArgumentOutOfRangeException(nameof(length), "Length must be greater than 0.");

            const string validChars = "ABCDEFGHIJKLMNPQRSTUVWXYZ123456789"; // Excluding 0 and O to avoid confusion
            // Each character is drawn uniformly from the 34 allowed characters using the shared
            // generator.
            return new string(Enumerable.Range(0, length)
                .Select(_ => validChars[Random.Shared.Next(0, validChars.Length)]).ToArray());
        }
    }
}
