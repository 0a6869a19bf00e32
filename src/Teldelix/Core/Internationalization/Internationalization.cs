/*
 * Keeps a process-wide table of translated strings, matched case-insensitively because keys are
 * lowercased on both insert and lookup. Text is registered with AddText, read with Translate with
 * optional $token$ substitution, and cleared with Unload.
 */
using System.Collections.Generic;

namespace Teldelix.Core.Internationalization
{
    public static class Internationalization
    {
        // Local Variables
        private static readonly Dictionary<string, string> _text = new Dictionary<string, string>();

        // Public Functions
        public static void AddText(string key, string value)
        {
            // The first registration wins: adding "Title" after "TITLE" is ignored, because both
            // lowercase to the same key.
            string local_key = key.ToLower();

            if (_text.ContainsKey(local_key))
                return;

            _text.Add(local_key, value);
        }

        public static string Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
                return "%NULL_KEY%";

            string local_key = key.ToLower();

            // A missing key returns the key in its original case wrapped in percent signs, e.g.
            // "Menu.Start" gives "%Menu.Start%".
            if (!_text.ContainsKey(local_key))
                return string.Format("%{0}%", key);

            return _text[local_key];
        }

        public static string Translate(string key, TokenValuePair[] tokens)
        {
            if (string.IsNullOrEmpty(key))
                return "%NULL_KEY%";

            string local_key = key.ToLower();

            if (!_text.ContainsKey(local_key))
                return string.Format("%{0}%", key);

            string translated_string = _text[local_key];

            if (tokens != null && tokens.Length > 0)
            {
                // Each pair replaces every $Token$ occurrence in turn, e.g. "You have $count$
                // items" with (count, 3) gives "You have 3 items"; a replaced value containing a
                // later token's marker is replaced again.
                for (int i = 0; i < tokens.Length; i++)
                    translated_string = translated_string.Replace(string.Format("${0}$", tokens[i].Token), tokens[i].Value);
            }

            return translated_string;
        }

        public static void Unload()
        {
            _text.Clear();
        }
    }

    /// <summary>
    /// Pairs a placeholder name, written without dollar signs, with its replacement text.
    /// </summary>
    public struct TokenValuePair
    {
        public TokenValuePair(string token, string value)
        {
            Token = token;
            Value = value;
        }

        public string Token { get; set; }
        public string Value { get; set; }
    }
}
