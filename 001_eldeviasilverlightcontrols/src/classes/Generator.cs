/*
 * Builds random strings of uppercase letters A to Z from one shared generator, lowercasing them on
 * request; also declares the skin option names.
 */
using System;
using System.Linq;
using System.Text;

namespace eldevia.silverlight.controls.classes
{
    public enum SkinOptions { Small, Medium, Large, Standard, Blue, Blog }

    public static class Generator
    {
        // One generator for every call, so calls made close together give different strings.
        private static readonly Random random = new Random();

        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // NextDouble lies in [0,1), so 26 times it plus 65 floors to 65 to 90, A to Z; 0.5
                // gives 78, N. A size of zero or less gives an empty string.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }  
    }
}
