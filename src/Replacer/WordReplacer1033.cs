/*
 * Matches and replaces a literal substring, with optional case-insensitivity. When a match begins
 * or ends with a space, the replacement gets the same leading or trailing space.
 */
using System;
using System.Text.RegularExpressions;
using Kingdee.BOS.MultiLang.Core;

namespace Kingdee.BOS.MultiLang.Replacer {
    public class WordReplacer1033:IReplacer
    {
        public bool IsMatch(string input, string spattern, bool isIgnoreCase) {
            // Escaping makes spattern a literal, so "a.b" matches only the text "a.b" and not
            // "axb".
            string word = Regex.Escape(spattern);
            var match = Regex.Match(input,word, (isIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
            return match.Success;
        }

        public string Replace(string input, string spattern, string replacement, bool isIgnoreCase) {
            string word = Regex.Escape(spattern);

            var ret = Regex.Replace(input,
                            word,
                            (match) =>
                            {
                                string newrepl = replacement;
                                // The match equals the escaped literal, so it starts or ends with
                                // a space only when spattern does; spattern " ok " with
                                // replacement "x" yields " x ".
                                if (match.Value.StartsWith(" ")) {
                                    newrepl = " " + newrepl;
                                }


                                if (match.Value.EndsWith(" ")) {
                                    newrepl = newrepl + " ";
                                }

                                return newrepl;
                            }, (isIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
            return ret;
        }

        private string patternStart = @"(^|\s)";
        private string patternEnd = @"(\s|$)";
    }
}
