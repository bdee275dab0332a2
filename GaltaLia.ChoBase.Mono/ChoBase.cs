using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;

using GaltaLia.ChoBase.Core;

using Newtonsoft.Json;

namespace GaltaLia.ChoBase {
  /// <summary>
  /// データアクセスクラス
  /// </summary>
  public static class ChoBase {
    #region GetS / SetS
    /// <summary>
    /// 文字列を取得します
    /// </summary>
    /// <param name="keyBase">ベースとなるキー文字列</param>
    /// <param name="args">接尾辞のパラメータ</param>
    /// <returns>値</returns>
    public static string GetS(string keyBase, params object[] args) {
      // A missing key throws KeyNotFoundException rather than returning null.
      return KvsAccesser.SelectByKey(GetKey(keyBase, args));
    }
    /// <summary>
    /// 文字列を設定します
    /// </summary>
    /// <param name="keyBase">ベースとなるキー文字列</param>
    /// <param name="val">設定値</param>
    /// <param name="args">接尾辞のパラメータ</param>
    public static void SetS(string keyBase, string val, params object[] args) {
      KvsAccesser.Merge(GetKey(keyBase, args), val);
    }
    #endregion

    #region GetI / SetI
    /// <summary>
    /// 整数を取得します
    /// </summary>
    /// <param name="key">ベースとなるキー文字列</param>
    /// <param name="args">接尾辞のパラメータ</param>
    /// <returns>値</returns>
    public static int GetI(string key, params object[] args) {
      var str = GetS(key, args);
      // The stored text is parsed back into an int. Text written by SetI round-trips, but
      // non-numeric text throws.
      return Convert.ToInt32(str);
    }
    /// <summary>
    /// 整数を設定します
    /// </summary>
    /// <param name="key">ベースとなるキー文字列</param>
    /// <param name="val">設定値</param>
    /// <param name="args">接尾辞のパラメータ</param>
    public static void SetI(string key, int val, params object[] args) {
      // The number is stored as text under the same key space as SetS, so GetS can read it too.
      SetS(key, val.ToString(), args);
    }
    #endregion

    #region GetJ / SetJ

    /// <summary>
    /// Json文字列からオブジェクトを復元する。
    /// Newtonsoftを利用しています。
    /// </summary>
    /// <typeparam name="T">対象のObject</typeparam>
    /// <param name="key">ベースとなるキー文字列</param>
    /// <param name="args">接尾辞のパラメータ</param>
    /// <returns>値</returns>
    public static T GetJ<T>(string key, params object[] args) {
      var str = GetS(key, args);
      // T must be compatible with the type that SetJ serialized under this key.
      return JsonConvert.DeserializeObject<T>(str);
    }

    /// <summary>
    /// Json文字列化してセットする。
    /// Newtonsoftを利用しています。
    /// </summary>
    /// <typeparam name="T">対象のObject</typeparam>
    /// <param name="key">ベースとなるキー文字列</param>
    /// <param name="val">設定値</param>
    /// <param name="args">接尾辞のパラメータ</param>
    public static void SetJ<T>(string key, T val, params object[] args) {
      var json = JsonConvert.SerializeObject(val);
      SetS(key, json, args);
    }
    #endregion

    /// <summary>
    /// インデックススキャンを行います。
    /// </summary>
    /// <param name="key">ベースとなるキー文字列。該当するすべての値が戻ります。</param>
    /// <param name="direction">ソート方向</param>
    /// <returns>該当するすべての値</returns>
    public static IList<string> ScanByKey(string key, SortDirections direction) {
      // The key is used as given, with no suffix joined, and matched as a prefix.
      return KvsAccesser.ScanByKey(key, direction);
    }

    /// <summary>
    /// ベースとなるキー文字列、接尾辞パラメータをもちいてキーを削除します
    /// </summary>
    /// <param name="keyBase">ベースとなるキー文字列。</param>
    /// <param name="args">接尾辞のパラメータ</param>
    /// <returns>削除した件数</returns>
    public static int Remove(string keyBase, params object[] args) {
      return KvsAccesser.DeleteByKey(GetKey(keyBase, args));
    }

    /// <summary>
    /// 複数のキーを指定して一気に削除する。
    /// </summary>
    /// <param name="keys">削除するキー</param>
    /// <returns>削除した件数</returns>
    public static int RemoveByKeys(params string[] keys) {
      int cnt = 0;
      // Each entry in keys is used as a complete key without suffixes. The result is the sum of
      // rows removed, and absent keys add 0.
      using (TransactionScope scope = new TransactionScope()) {
        foreach (var key in keys) {
          cnt += Remove(key);
        }
        scope.Complete();
      }
      return cnt;
    }

    /// <summary>
    /// 指定したキーのデータが存在するかどうかを確認します。
    /// </summary>
    /// <param name="key">ベースとなるキー文字列。</param>
    /// <param name="args">接尾辞のパラメータ</param>
    /// <returns>存在する場合はtrue</returns>
    public static bool ContainsKey(string key, params object[] args) {
      try {
        // Only a missing key is mapped to false; any other exception propagates to the caller.
        GetS(GetKey(key, args));
        return true;
      }
      catch (KeyNotFoundException) {
        return false;
      }
    }

    #region Helper Method

    /// <summary>
    /// ベースとなるキー文字列と接尾辞からキー文字列を作成します。
    /// </summary>
    /// <param name="keyBase">ベースとなるキー文字列</param>
    /// <param name="args">接尾辞のパラメータ</param>
    /// <returns>完成したキー文字列</returns>
    private static string GetKey(string keyBase, params object[] args) {
      // セパレータ
      const string separator = ".";

      // With no suffixes the base is used unchanged: GetKey("user") gives "user".
      if (args == null || args.Length == 0)
        return keyBase;

      // パス作成用バッファ
      StringBuilder buf = new StringBuilder(keyBase);

      // 接尾辞を追加
      foreach (object arg in args) {
        // Each suffix is appended with a "." using its string form: GetKey("user", 1, "name")
        // gives "user.1.name".
        buf.Append(separator + arg);
      }

      return buf.ToString();
    }

    #endregion

  }
  /// <summary>
  /// 降順昇順
  /// </summary>
  public enum SortDirections {
    /// <summary>
    /// The enum names themselves are formatted into the ORDER BY clause, so they must stay valid
    /// SQL keywords.
    /// </summary>
    Asc = 0,
    Desc = 1,
  }
}
