/*
 * Two checks for non-Latin text. ChaLang reports any UTF-16 unit above 255, while HasChineseLetter
 * looks only for code points in U+4E00 to U+9FFF.
 */
using System;

namespace Kingdee.BOS.MultiLang.Util {
    public static class StringLibUtil {

        /// <summary>
        /// 是否含有中文字符
        /// </summary>
        /// <param name="strtext"></param>
        /// <returns></returns>
        public static bool ChaLang(string strtext) {
            // There is no null check here, so null input throws. "é" (233) gives false and "一"
            // gives true.
            char[] charArray = strtext.ToCharArray();
            foreach (char c in charArray) {
                if (System.Convert.ToInt32(c) > 255)
                    return true;
            }
            return false;
        }
        public static bool HasChineseLetter(string input, bool ignoreArgumentException = true) {
            if (string.IsNullOrEmpty(input)) {
                return false;
            }

            // This range is the CJK Unified Ideographs block.
            int minCode = Convert.ToInt32("4e00", 16); //一  
            int maxCode = Convert.ToInt32("9fff", 16);

            for (int i = 0; i < input.Length; i++) {
                try {
                    // An unpaired surrogate makes ConvertToUtf32 throw ArgumentException. By
                    // default the method then returns false, even if a Chinese character appears
                    // later in the string.
                    int code = char.ConvertToUtf32(input, i);
                    if (code >= minCode && code <= maxCode) {
                        return true;
                    }
                    // Skips the low half of a surrogate pair so it is not read as a separate code
                    // unit.
                    if (char.IsSurrogatePair(input, i)) {
                        i++;
                    }
                }
                catch (ArgumentException aex) {
                    if (!ignoreArgumentException) {
                        throw aex;
                    }
                    return false;
                }
            }

            return false;

        }

    }
}
