using GaltaLia.ChoBase.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;

namespace GaltaLia.ChoBase
{
    /// <summary>
    /// Ordered list scanning direction.
    /// </summary>
    public enum SortDirections
    {
        /// <summary>
        /// Ascending order.
        /// </summary>
        Asc,
        /// <summary>
        /// Descending order.
        /// </summary>
        Desc,
    }

    /// <summary>
    /// Simple Key-Value-Store for DotNet.
    /// </summary>
    public static class ChoBase
    {
        /// <summary>
        /// Get values from database by scanning the interval that keys match a common-prefix.
        /// </summary>
        /// <param name="key">The common-prefix of keys to be hit.</param>
        /// <param name="direction">Sort direction of keys.</param>
        /// <returns>Values the hit keys indicated.</returns>
        public static IList<string> ScanByKey(string key, SortDirections direction)
        {
            // The key is used as a raw prefix with no separator appended, so prefix "a.b" also
            // hits "a.bc".
            return KvsAccesser.ScanByKey(key, direction);
        }

        /// <summary>
        /// Get value from database by key.
        /// </summary>
        /// <param name="keyBase">Base key.</param>
        /// <param name="args">Key-suffixes to identify the value.</param>
        /// <returns>String value.</returns>
        public static string GetS(string keyBase, params object[] args)
        {
            // Throws KeyNotFoundException when no row has this exact key; it never returns null
            // for a missing key.
            return KvsAccesser.SelectByKey(GetKey(keyBase, args));
        }

        /// <summary>
        /// Save value to database by key.
        /// </summary>
        /// <param name="keyBase">Base key.</param>
        /// <param name="val">String value.</param>
        /// <param name="args">Key-suffixes to identify the value.</param>
        public static void SetS(string keyBase, string val, params object[] args)
        {
            // Inserts or fully replaces the row, so the last write wins and the update time is
            // refreshed.
            KvsAccesser.Merge(GetKey(keyBase, args), val);
        }

        /// <summary>
        /// Get any object value from database by key.
        /// Serialize/Deserialize as JSON format.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="key">Base key.</param>
        /// <param name="args">Key-suffixes to identify the value.</param>
        /// <returns>Object <typeparamref name="T"/></returns>
        public static T GetJ<T>(string key, params object[] args)
        {
            var str = GetS(key, args);
            // A missing key throws from GetS before deserializing, so no default value is
            // returned.
            return JsonConvert.DeserializeObject<T>(str);
        }

        /// <summary>
        /// Save any object value to database by key.
        /// Serialize/Deserialize as JSON format.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="key">Base key.</param>
        /// <param name="val">Object to be saved.</param>
        /// <param name="args">Key-suffixes to identify the value.</param>
        public static void SetJ<T>(string key, T val, params object[] args)
        {
            var str = JsonConvert.SerializeObject(val);
            SetS(key, str, args);
        }

        /// <summary>
        /// Remove value from database by key.
        /// </summary>
        /// <param name="keyBase">Base key.</param>
        /// <param name="args">Key-suffixes to identify the value.</param>
        /// <returns>The count of removed rows.</returns>
        public static int Remove(string keyBase, params object[] args)
        {
            return KvsAccesser.DeleteByKey(GetKey(keyBase, args));
        }

        /// <summary>
        /// Remove multiple values from database by specified keys.
        /// </summary>
        /// <param name="keys">Keys to be removed.</param>
        /// <returns>The count of removed rows.</returns>
        public static int RemoveByKeys(params string[] keys)
        {
            var ret = 0;
            using (var scope = new TransactionScope())
            {
                foreach (var k in keys)
                {
                    // Each key is taken literally with no suffixes, and missing keys add zero to
                    // the count.
                    ret += Remove(k);
                }

                scope.Complete();
            }

            return ret;
        }

        /// <summary>
        /// Search keys in table by specified base-key and suffixes.
        /// </summary>
        /// <param name="key">Base key.</param>
        /// <param name="args">Key-suffixes to identify the value.</param>
        /// <returns>Whether data exists or not.</returns>
        public static bool ContainsKey(string key, params object[] args)
        {
            try
            {
                // The key is already built here, and GetS joins it again with no further suffixes,
                // giving the same string.
                GetS(GetKey(key, args));
                return true;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }

        private static string GetKey(string keyBase, params object[] args)
        {
            // Null or empty suffixes leave the base key unchanged.
            if (args == null || args.Length == 0)
            {
                return keyBase;
            }

            var sb = new StringBuilder(keyBase);
            foreach (var o in args)
            {
                // Each suffix is joined with a dot using its string form; for example "user" with
                // 5 and "name" gives "user.5.name", and a null suffix adds only the dot.
                sb.Append("." + o);
            }

            return sb.ToString();
        }
    }
}
