/*
 * Adds a string extension that drops every Char.IsWhiteSpace character, inner ones too; null input
 * throws.
 */
using System;
using System.Linq;
using System.Web;

namespace Common
{
  public static class StringHelper
  {
    public static string RemoveWhitespace(this string input)
    {
      return new string(input.ToCharArray()
          .Where(c => !Char.IsWhiteSpace(c))
          .ToArray());
    }
  }
}
