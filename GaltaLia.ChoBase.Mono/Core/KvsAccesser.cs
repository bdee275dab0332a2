using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using GaltaLia.ChoBase;

using Mono.Data.Sqlite;

namespace GaltaLia.ChoBase.Core {
	/// <summary>
	/// KVSアクセスクラス
	/// </summary>
  internal static class KvsAccesser {
    // テーブル（レコード定義）
    internal const string TableName = "ChoBase";
    /// <summary>
    /// These names must match the column names written literally in the query strings and in the
    /// setup SQL in CreateTable.
    /// </summary>
    internal const string ColumnKey = "KvsKey";
    internal const string ColumnValue = "KvsValue";
    internal const string ColumnUpdated = "Updated";

    /// <summary>
    /// ソート方向パラメータ
    /// </summary>
    internal const string OrderParamname = "OrderDirection";

    #region Queries
    /// <summary> 値検索クエリ </summary>
    private const string QueryFindByID = "select KvsValue from ChoBase where KvsKey = :KvsKey";
    /// <summary> 走査クエリ </summary>
    private const string QueryScanByID = "select KvsValue from ChoBase where instr(KvsKey, :KvsKey) = 1 order by KvsKey {0}";
    /// <summary> 件数取得クエリ </summary>
    private const string QueryCountByKey = "select count(KvsValue) from ChoBase where KvsKey like :KvsKey";
    /// <summary> 削除クエリ </summary>
    private const string QueryDeleteByKey = "delete from ChoBase where KvsKey = :KvsKey";
    /// <summary> 登録クエリ </summary>
    private const string QueryReplace = "replace into ChoBase (KvsKey,KvsValue,Updated) values (:KvsKey,:KvsValue,current_timestamp)";
    /// <summary> テーブル存在チェック用クエリ </summary>
    private const string QuerySelectTableName = "SELECT count(*) FROM SQLITE_MASTER WHERE TYPE ='table' AND NAME = '{0}'";
    #endregion

    /// <summary>
    /// DBコネクション 
    /// </summary>
    private static DbConnection _connection;

    /// <summary>
    /// 指定したキーに該当する値を返します。
    /// </summary>
    /// <param name="key">指定キー</param>
    /// <returns>該当する値</returns>
    public static String SelectByKey(String key) {
      // KvsKey is the primary key, so at most one row can match and a single Read is enough.
      using (DbCommand command = Connection.CreateCommand()) {
        // SELECTクエリ
        command.CommandText = QueryFindByID;
        // パラメータを追加
        AddParameter(command, ColumnKey, key);
        // リーダー取得
        using DbDataReader reader = command.ExecuteReader();
        // When no row matches, control falls through to KeyNotFoundException instead of returning
        // null; ContainsKey relies on this.
        if (reader.Read()) {
          // 値を返す
          return (String)reader[ColumnValue];
        }
      }
      // キーに対応した値がない場合は、キー例外を発生させる
      throw new KeyNotFoundException(key.ToString());
    }

    /// <summary>
    /// インデックススキャンを行います。
    /// </summary>
    /// <param name="key">接頭辞キー</param>
    /// <param name="direction">ソート方向</param>
    /// <returns>キーにマッチする値リスト</returns>
    public static IList<String> ScanByKey(String key, SortDirections direction) {
      // Only the enum name ("Asc" or "Desc") is formatted into the SQL text; the key itself stays
      // a bound parameter.
      using (DbCommand command = Connection.CreateCommand()) {
        // If nothing matches, an empty list is returned, never null.
        IList<String> list = new List<String>();
        // SELECTクエリ
        command.CommandText = string.Format(QueryScanByID, direction.ToString());
        // パラメータを追加
        AddParameter(command, ColumnKey, key);
        // リーダー取得
        using var reader = command.ExecuteReader();
        // The match is a plain string prefix: "user" matches "user.1" and "user.2", and also
        // "username".
        while (reader.Read()) {
          // 取得値をListへ追加
          list.Add((String)reader[ColumnValue]);
        }
        return list;
      }
    }

    /// <summary>
    /// 指定したキーの値を削除します。
    /// </summary>
    /// <param name="key">指定キー</param>
    /// <returns>削除した件数</returns>
    public static int DeleteByKey(String key) {
      using (DbCommand command = Connection.CreateCommand()) {
        // DELETE SQLクエリ
        command.CommandText = QueryDeleteByKey;
        // パラメータを追加
        AddParameter(command, ColumnKey, key);

        // クエリ実行
        // Returns 0 when the key is absent and 1 when it existed, since KvsKey is the primary key.
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// 指定したキーに値を登録（置換）します。
    /// </summary>
    /// <param name="key">指定キー</param>
    /// <param name="val">設定値</param>
    public static void Merge(String key, String val) {
      // REPLACE removes any row with the same key and inserts a new one, so a single call both
      // inserts and overwrites, and Updated is reset to the current time.
      using (DbCommand command = Connection.CreateCommand()) {
        // REPLACE SQLクエリ
        command.CommandText = QueryReplace;
        // パラメータを追加
        AddParameter(command, ColumnKey, key);
        AddParameter(command, ColumnValue, val);

        // クエリ実行
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// SQLコマンドにパラメータを追加します。
    /// </summary>
    /// <param name="cmd">コマンド</param>
    /// <param name="columnName">パラメータ名</param>
    /// <param name="value">値</param>
    internal static DbParameter AddParameter(DbCommand cmd, string columnName, object value) {
      // The name is given without the colon that the queries use for their placeholders.
      DbParameter param = cmd.CreateParameter();
      param.ParameterName = columnName;
      param.Value = value;
      cmd.Parameters.Add(param);
      return param;
    }

    /// <summary>
    /// DBコネクションの取得
    /// </summary>
    public static DbConnection Connection {
      get {
        // One connection is created lazily, kept open and shared by every call. The file check has
        // to run before GetNewConnection, because opening the connection creates the file; if
        // checked afterwards, the table would never be created.
        if (_connection == null) {
          // データベースファイルが存在するかを取得
          var existDbFile = ConnectionUtil.ExistDbFile;

          // 新規コネクションを作成
          _connection = ConnectionUtil.GetNewConnection();

          if (existDbFile == false) {
            // 初期化（テーブル作成）
            CreateTable();
          }

        }
        return _connection;
      }
    }

    /// <summary>
    /// データベースファイル作成時にテーブルを作成する。
    /// </summary>
    private static void CreateTable() {
      // This runs only when the database file did not exist before. The primary key on KvsKey is
      // what makes REPLACE overwrite and SelectByKey return at most one row.
      using (var command = _connection.CreateCommand()) {
        string setupSql = "\tcreate table ChoBase(\t\tKvsKey text  not null ,\t\tKvsValue text not null ,\t\tUpdated numeric  not null ,\t\tprimary key (KvsKey)\t)\t";

        // テーブル作成クエリの設定
        command.CommandText = setupSql;
        // テーブル作成クエリの実行
        command.ExecuteNonQuery();
      }
    }
  }
}
