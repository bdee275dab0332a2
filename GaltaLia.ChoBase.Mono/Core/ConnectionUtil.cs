/*
 * Resolves the SQLite database path in the user's Personal folder and opens connections to it.
 * ExistDbFile and GetNewConnection share that path, so a caller checking existence must do so
 * before opening, because SQLite creates a missing file on open.
 */
using System;

using System.Data.Common;

using Mono.Data.Sqlite;

namespace GaltaLia.ChoBase.Core {
  /// <summary>
  /// DB接続クラス
  /// </summary>
  internal class ConnectionUtil {
    /// <summary>
    /// データベースファイルが存在するかを取得
    /// </summary>
    public static bool ExistDbFile {
      get {
        // データベースパスを取得
        var filePath = GetDbPath();
        return System.IO.File.Exists(filePath);
      }
    }

    /// <summary>
    /// データベースファイルのパスを取得する
    /// </summary>
    /// <returns>データベースファイルのパス</returns>
    private static string GetDbPath() {
      var dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
      return System.IO.Path.Combine(dir, "ChoBase.db");
    }

    /// <summary>
    /// 新規にコネクションを作成する
    /// </summary>
    /// <returns>コネクション</returns>
    public static SqliteConnection GetNewConnection() {
      var path = GetDbPath();
      string connectionStr = "Data Source=" + path;

      SqliteConnection connection = new SqliteConnection(connectionStr);
      // The connection is returned already open, so callers can run commands on it directly.
      connection.Open();
      return connection;
    }
  }
}
