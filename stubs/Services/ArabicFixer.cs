// Stand-in for ArabicSupport, which shapes Arabic letters for Unity's text: no served package
// shapes Arabic, so the letters are only put in reverse order for left-to-right display, unjoined.
using System.Linq;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) => new string(str.Reverse().ToArray());
    }
}
