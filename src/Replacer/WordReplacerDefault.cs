/*
 * Implements IReplacer explicitly, so both methods are reachable only through an IReplacer
 * reference. Here spattern is an unescaped regular expression, and replacement may use group
 * references such as $1.
 */
using System;
using System.Text.RegularExpressions;

namespace Kingdee.BOS.MultiLang.Replacer {
    public class WordReplacerDefault : Core.IReplacer {
        bool Core.IReplacer.IsMatch(string input, string spattern, bool isIgnoreCase) {
            var match = Regex.Match(input, spattern, (isIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
            return match.Success;
        }

        string Core.IReplacer.Replace(string input, string spattern, string replacement, bool isIgnoreCase) {
            return Regex.Replace(input,
                spattern,
                replacement,
                (isIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
        }
    }
}
