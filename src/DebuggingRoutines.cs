/*
 * Builds a text listing of an object's properties read through TypeDescriptor, one "DisplayName:
 * value" pair per line ending in a newline, with null values shown as empty text.
 */
using System;
using System.ComponentModel;

namespace Klasses
{
    public static class DebuggingRoutines
    {
        public static string Dump(Object value)
        {
            string result = "";
            PropertyDescriptorCollection col = TypeDescriptor.GetProperties(value);

            foreach (PropertyDescriptor pd in col)
            {
                object tmp = pd.GetValue(value);
                string valStr = tmp != null ? tmp.ToString() : "";
                result += pd.DisplayName + ": " + valStr + "\n";
            }
            return result;
        }
    }
}
