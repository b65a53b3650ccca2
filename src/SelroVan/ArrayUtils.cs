/*
 * Formats lists and arrays as a parenthesised, comma-separated string for logs or messages. The
 * list overload copies the list to an array and hands it to the array overload, so both produce
 * the same format.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelroVan
{
    public static class ArrayUtils
    {
        public static string ToString<T>(List<T> list)
        {
            // The cast makes a null list use the array overload, which gives "(null)".
            return list != null ? ToString(list.ToArray()) : ToString((T[])null);
        }

        public static string ToString<T>(T[] array)
        {
            if (array == null)
            {
                return "(null)";
            }
            StringBuilder result = new StringBuilder();
            result.Append("(");
            // For {1, 2, 3} this gives "(1, 2, 3)", and an empty array gives "()". A null element
            // adds nothing between its commas.
            for (int i = 0; i < array.Length; ++i)
            {
                if (i > 0)
                {                    
                    result.Append(", ");                    
                }
                result.Append(array[i]);                
            }
            result.Append(")");
            return result.ToString();
        }
    }
}
