/*
 * Holds the product name and web address as compile-time string constants.
 */
namespace App.Events
{
    internal class ProductInfo
    {
        public const string Name = "Calrilio";

        public const string Url = "http://calrilio.com";
    }
}
