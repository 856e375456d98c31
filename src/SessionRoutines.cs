using System.Web;

namespace Klasses
{
    /// <summary>
    /// A collection of static session-relavant methods.
    /// </summary>
    public static class SessionRoutines
    {
        /// <summary>
        /// Determines whether the specified key has been Set.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><c>true</c> if the specified key has been Set; otherwise, <c>false</c>.</returns>
        public static bool IsSet(string key)
        {
            // All members need a current HTTP context with session state turned on, or
            // HttpContext.Current or Session will be null.
            return HttpContext.Current.Session[key] != null;
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void Set(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public static object Get(string key)
        {
            return HttpContext.Current.Session[key];
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        /// <value>The session id.</value>
        public static string SessionId
        {
            get
            {
                return HttpContext.Current.Session.SessionID;
            }
        }

        /// <summary>
        /// Gets a Session value if one is set.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Returns the value assigned to the key or the int version of null (e.g. 0).</returns>
        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        /// <summary>
        /// Gets a Session value if one is set.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value to substitute if the key doesn't exist.</param>
        /// <returns>Returns the value assigned to the key or the default value.</returns>
        public static int GetInt(string key, int defaultValue)
        {
            int result = defaultValue;
            // A stored null counts as not set, so the default is returned for it.
            if (IsSet(key))
            {
                // Unboxing needs a boxed int; a string or a long stored under the key throws
                // InvalidCastException.
                result = (int)HttpContext.Current.Session[key];
            }
            return (result);

        }

        /// <summary>
        /// Gets a Session value if one is set.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Returns the value assigned to the key or the string version of empty string "".</returns>
        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        /// <summary>
        /// Gets a Session value if one is set.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value to substitute if the key doesn't exist.</param>
        /// <returns>Returns the value assigned to the key or the default value.</returns>
        public static string GetString(string key, string defaultValue)
        {
            string result = defaultValue;
            if (IsSet(key))
            {
                // Any stored object is turned into text with ToString, so values that are not
                // strings come back in their ToString form.
                result = HttpContext.Current.Session[key].ToString();
            }
            return (result);
        }
    }
}
