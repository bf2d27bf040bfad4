using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Kernel.Helpers
{
    /// <summary>
    /// Stateless helper; QuotedSplit holds no shared state between calls.
    /// </summary>
    public class StringHelper
    {
        /// <summary>
        /// Divide una cadena en tokens de acuerdo a las ocurrencias
        /// encontradas con los carácteres de la colección delims. Los
        /// carácteres que se encuentren entre "" no provocan divisiones y
        /// las comillas se conservan dentro del token.
        /// </summary>
        /// <param name="s">La cadena a subdividir</param>
        /// <param name="delims">La colección de carácteres sobre los cuales se
        /// efectuarán las divisiones</param>
        /// <returns>Una colección de las cadenas divididas entendiendose que
        /// el comportamiénto es diferente cuando los carácteres de separación
        /// se encuentran entre "" </returns>
        public static IEnumerable<string> QuotedSplit(string s, char[] delims)
        {
            string item = null;
            // Se crea el StringBuilder que contendrá el token
            StringBuilder sb = new StringBuilder(s.Length);
            int i = 0;
            // The method is an iterator, so nothing runs, not even the read of s.Length, until the
            // result is enumerated.
            while (i < s.Length)
            {
                // Comparación de la igualdad de los carácteres de la cadena
                // y enviados en la colección
                if (delims.Contains(s[i]) && s[i].ToString().SequenceEqual(GetChars(s, i, 1)))
                {
                    // Every delimiter yields the current token, even an empty one, so "a,,b" split
                    // on ',' gives "a", "", "b".
                    item = sb.ToString();
                    yield return item;
                    sb.Clear();
                    i = i + 1;
                }
                // Evalua si el carácter es de tipo "
                else if (s[i] == '"')
                {
                    sb.Append(s[i]);
                    i = i + 1;
                    // Agrega los carácteres hasta encontrar el cierre "
                    while (i < s.Length && s[i] != '"')
                    {
                        sb.Append(s[i]);
                        i = i + 1;
                    }
                    // If the closing quote is missing, the rest of the string is already in the
                    // token, without a trailing quote.
                    if (i < s.Length)
                    {
                        sb.Append(s[i]);
                        i = i + 1;
                    }
                }
                else
                {
                    sb.Append(s[i]);
                    i = i + 1;
                }
            }
            // Devuelve el yield del último token.
            if (sb.Length > 0)
            {
                // A trailing delimiter leaves no final empty token, so "a," gives only "a", while
                // ",a" gives "" and "a". An empty string gives no tokens.
                item = sb.ToString();
                yield return item;
            }
        }

        private static IEnumerable<char> GetChars(string str, int currentPosition, int count)
        {
            for (int index = 0; index < count; index++)
            {
                if (currentPosition + index >= str.Length)
                    yield break;
                yield return str[currentPosition + index];
            }
        }
    }
}
