/*
 * Parses JSON by recursive descent, with one position passed by ref through every helper; each
 * helper starts at its token and leaves the position just past it. readValue chooses the reader
 * from the first character, and objects and arrays call readValue again for each member. Any
 * mismatch throws a FormatException that gives the position and the text length.
 */
using System;
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
    /// <summary>Reads JSON text (RFC 8259) into nodes: whole numbers become JSONLong, other numbers JSONNumber.</summary>
    public static class JSON
    {
        /// <summary>The value the text holds; null for blank text. Malformed text throws a FormatException.</summary>
        public static JSONNode Parse(string text)
        {
            int pos = 0;
            skipSpace(text, ref pos);
            if (pos == text.Length)
                return null;
            JSONNode node = readValue(text, ref pos);
            skipSpace(text, ref pos);
            // Anything but whitespace after the value is rejected, so "1 2" fails at position 2.
            if (pos != text.Length)
                throw error(text, pos);
            return node;
        }

        /// <summary>
        /// The literal null gives a null node, so Parse("null") returns the same as blank text and
        /// a null in an array or object is stored as a null entry.
        /// </summary>
        private static JSONNode readValue(string text, ref int pos)
        {
            if (pos >= text.Length)
                throw error(text, pos);
            char c = text[pos];
            if (c == '{')
                return readObject(text, ref pos);
            if (c == '[')
                return readArray(text, ref pos);
            if (c == '"')
                return new JSONString(readString(text, ref pos));
            if (readWord(text, ref pos, "true"))
                return new JSONBool(true);
            if (readWord(text, ref pos, "false"))
                return new JSONBool(false);
            if (readWord(text, ref pos, "null"))
                return null;
            // Any other first character goes to readNumber, which throws when no number characters
            // follow.
            return readNumber(text, ref pos);
        }

        /// <summary>
        /// Expects pos on the opening brace.
        /// </summary>
        private static JSONObject readObject(string text, ref int pos)
        {
            var result = new JSONObject();
            pos++;
            skipSpace(text, ref pos);
            // An empty object ends here; otherwise the loop needs a pair, so "{,}" or a trailing
            // comma before "}" fails at the key check.
            if (pos < text.Length && text[pos] == '}')
            {
                pos++;
                return result;
            }
            while (true)
            {
                skipSpace(text, ref pos);
                if (pos >= text.Length || text[pos] != '"')
                    throw error(text, pos);
                string key = readString(text, ref pos);
                skipSpace(text, ref pos);
                expect(text, ref pos, ':');
                skipSpace(text, ref pos);
                // A repeated key takes the later value but keeps the place of its first
                // appearance.
                result.Add(key, readValue(text, ref pos));
                skipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                expect(text, ref pos, '}');
                return result;
            }
        }

        private static JSONArray readArray(string text, ref int pos)
        {
            var result = new JSONArray();
            pos++;
            skipSpace(text, ref pos);
            // A trailing comma, as in "[1,]", sends "]" to readNumber, which throws.
            if (pos < text.Length && text[pos] == ']')
            {
                pos++;
                return result;
            }
            while (true)
            {
                skipSpace(text, ref pos);
                result.Add(readValue(text, ref pos));
                skipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                expect(text, ref pos, ']');
                return result;
            }
        }

        /// <summary>
        /// Expects pos on the opening quote and leaves it just after the closing one.
        /// </summary>
        private static string readString(string text, ref int pos)
        {
            var sb = new StringBuilder();
            pos++;
            while (pos < text.Length)
            {
                char c = text[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                // A backslash as the last character ends the loop and falls through to the error.
                if (pos >= text.Length)
                    break;
                c = text[pos++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > text.Length)
                            throw error(text, pos);
                        // The four hex digits become one UTF-16 unit; a surrogate pair arrives as
                        // two escapes, each appended as it stands.
                        sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    // Any other escaped character is taken literally, which covers \", \\ and \/.
                    default: sb.Append(c); break;
                }
            }
            // Reached only when the text ends before a closing quote.
            throw error(text, pos);
        }

        private static JSONNode readNumber(string text, ref int pos)
        {
            int start = pos;
            bool whole = true;
            // Takes the longest run of sign, digit, dot and exponent characters; the parsers below
            // decide whether that run is valid.
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
            {
                if (text[pos] == '.' || text[pos] == 'e' || text[pos] == 'E')
                    whole = false;
                pos++;
            }
            string number = text.Substring(start, pos - start);
            long longValue;
            // Whole numbers that fit become JSONLong, for example "42"; a whole number too large
            // for a long, for example "99999999999999999999", falls through and becomes a
            // JSONNumber.
            if (whole && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out longValue))
                return new JSONLong(longValue);
            double doubleValue;
            // An empty run, as for "x", reports the error at the start of the token.
            if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                throw error(text, start);
            return new JSONNumber(doubleValue);
        }

        private static bool readWord(string text, ref int pos, string word)
        {
            // Case-sensitive ordinal match, so "True" is not read as a boolean.
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                return false;
            pos += word.Length;
            return true;
        }

        private static void expect(string text, ref int pos, char c)
        {
            if (pos >= text.Length || text[pos] != c)
                throw error(text, pos);
            pos++;
        }

        private static void skipSpace(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        private static FormatException error(string text, int pos)
        {
            return new FormatException("Bad JSON at character " + pos + " of " + text.Length);
        }
    }
}
