/*
 * Declares a static method that takes an image URL and an approximate size.
 */
namespace eBay.Common.eBay.API.Support
{
    public class ImageUrlRewriter
    {
        public static string RewriteUrl(string url, double approxSize)
        {
            return null;
        }
    }
}
