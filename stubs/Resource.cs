// Stand-in for the host platform's SDK: resource strings, given back as the text passed.
namespace Kingdee.BOS.Resource
{
    public enum SubSystemType { BASE, BOS, SL, ML, YYDEV }

    public static class ResManager
    {
        public static string LoadKDString(string text, string id, SubSystemType subSystem, params object[] args)
        {
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
