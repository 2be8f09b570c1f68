// Stand-in for ScrapySharp (not served here): CssSelect for a plain tag name, the only selector the product
// uses, and the one-argument GetAttributeValue.
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace ScrapySharp.Extensions
{
    public static class CssQueryExtensions
    {
        public static IEnumerable<HtmlNode> CssSelect(this HtmlNode node, string tagName)
        {
            return node.Descendants(tagName).ToList();
        }

        public static string GetAttributeValue(this HtmlNode node, string name)
        {
            return node.GetAttributeValue(name, string.Empty);
        }
    }
}
