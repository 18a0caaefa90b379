/*
 * Lazily created singleton, guarded by a lock, that counts words: space-separated tokens for
 * locale 1033 and characters for any other locale.
 */
using System;
using Kingdee.BOS.Core;

namespace Kingdee.BOS.MultiLang.Util {
    public class WordHelper {
        private static object lockObject=new object();
        private static WordHelper _instance;

        public static WordHelper Instance {
            get {
                lock (lockObject) {
                    if (_instance == null) {
                        _instance = new WordHelper();
                    }
                    return _instance;
                }
            }
            
        }

        private WordHelper() { }

        public int ComputeWordsCount(string words, int localeId) {
            if (localeId == 1033) {
                // Empty tokens count, so "Save  As" gives 3 and "" gives 1. A null words argument
                // throws.
                return words.Split(' ').Length;
            }
            return words.Length;
        }
    }
}
