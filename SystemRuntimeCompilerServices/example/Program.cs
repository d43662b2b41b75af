using System;

namespace Example
{
    /// <summary>
    /// An extension method on .NET 2.0, which the ExtensionAttribute of the library makes possible
    /// </summary>
    static class StringExtensions
    {
        public static string Shout(this string text)
        {
            return text.ToUpper() + "!";
        }
    }

    static class Program
    {
        static void Main()
        {
            Console.WriteLine("hello".Shout());
        }
    }
}
