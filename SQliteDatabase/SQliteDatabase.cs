/*
 * Maps plain C# classes onto SQLite tables by reflection: properties carrying DBColumnAttribute
 * become columns, and the class's simple type name becomes the table name. SQLiteWrapper builds
 * CREATE, INSERT, SELECT, UPDATE and DELETE statements from those properties and binds values as
 * named @parameters. Writes go through ExecuteQuery, and reads go through ExecuteReader, which
 * turns each row into a column-name dictionary that GetList copies back into new instances. The
 * constructor calls a subclass's OnCreate, then checks a one-row DBVersion table and calls
 * OnUpdateVersion only when the stored version is absent or differs, then calls
 * OnFinishInitialize. Between BeginTransaction and Commit or Rollback, writes share one open
 * connection; otherwise each call opens and closes its own.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SQliteDatabase
{
    /// <summary>
    /// プロパティの属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DBColumnAttribute : Attribute
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DBColumnAttribute()
        {
            // IsColumn starts as true, and the other four flags keep their default of false, so a
            // bare [DBColumn()] gives a plain nullable column with no constraints.
            this.IsColumn = true;
        }
        /// <summary>
        /// テーブルのフィールドであるかどうかのフラグ
        /// </summary>
        public bool IsColumn { get; set; }
        /// <summary>
        /// プライマリキーを指すかどうかのフラグ
        /// </summary>
        public bool IsPrimary { get; set; }
        /// <summary>
        /// 値がかならず入っていることを指すかどうかのフラグ
        /// </summary>
        public bool IsNotNull { get; set; }
        /// <summary>
        /// 自動インクリメントであることを指すかどうかのフラグ
        /// </summary>
        public bool IsAutoincrement { get; set; }
        /// <summary>
        /// ユニークであることを指すかどうかのフラグ
        /// </summary>
        public bool IsUnique { get; set; }
    }

    /// <summary>
    /// SQLite3の入出力のラッパー
    /// </summary> 
    abstract class SQLiteWrapper
    {
        /// <summary>
        /// Path handed to every connection GetConnection builds; each read and each write outside a
        /// transaction opens a fresh connection from it.
        /// </summary>
        private string dataSource;
        /// <summary>
        /// Version last read from or written to the DBVersion table; stays null on a first run
        /// until UpdateDatabaseVersion is called.
        /// </summary>
        private string dataVersion;

        /// <summary>
        /// Non-null only between BeginTransaction and CommitTransaction or RollbackTransaction;
        /// while set, ExecuteQuery sends every write through it instead of opening a new
        /// connection.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// Paired with connection above; both are cleared together when the transaction ends.
        /// </summary>
        private SQLiteTransaction transaction;

        /// <summary>
        /// DBの中身を初期化する
        /// </summary>
        /// <returns></returns>
        protected abstract int OnCreate();
        /// <summary>
        /// DBの初期化、もしくは、バージョンが違うときに起動される処理を登録
        /// </summary>
        /// <param name="oldVersion">oldVersion="" なら初訪問</param>
        protected abstract void OnUpdateVersion(string newVersion, string oldVersion);
        /// <summary>
        /// 初期化後の追加の処理
        /// </summary>
        protected abstract void OnFinishInitialize();

        /// <summary>
        /// DBのバージョン情報
        /// </summary>
        public class DBVersion
        {
            /// <summary>
            /// バージョン情報
            /// </summary>
            [DBColumn()]
            public string Version { get; set; }
            /// <summary>
            /// 作成日時
            /// </summary>
            [DBColumn()]
            public string CreatedDate { get; set; }
            /// <summary>
            /// 最終更新
            /// </summary>
            [DBColumn()]
            public string LastModified { get; set; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dataSource">データファイル</param>
        /// <param name="newVersion">バージョン情報</param>
        public SQLiteWrapper(string dataSource, string newVersion)
        {
            // Must be set before anything else, because OnCreate and InitDBVersion already run
            // queries and GetConnection reads this field.
            this.dataSource = dataSource;

            // The subclass creates its tables here, before the version check, so OnUpdateVersion
            // can assume they exist; the returned value is not used.
            OnCreate();
            // May call OnUpdateVersion, so a subclass's migration code runs inside the
            // constructor, before OnFinishInitialize and before the object is returned to the
            // caller.
            InitDBVersion(newVersion);
            OnFinishInitialize();
        }

        /// <summary>
        /// バージョンの初期化処理
        /// 
        /// バージョン情報がまだ登録されていないときは、旧バージョンを空文字としてOnUpdateVersionが呼ばれる
        /// バージョンが同じときは何もしない
        /// バージョンが違うときはOnUpdateVersionが呼ばれる
        /// </summary>
        private void InitDBVersion(string newVersion)
        {
            // CREATE TABLE IF NOT EXISTS makes this a no-op once the DBVersion table exists.
            this.CreateTable<DBVersion>();
            // A fresh DBVersion has every property null, so no WHERE clause is built and all rows
            // are read.
            var list = this.GetList<DBVersion>(new DBVersion());
            // An empty table is treated as a first run: OnUpdateVersion receives "" as the old
            // version, and dataVersion stays null.
            if (list.Count == 0)
            {
                OnUpdateVersion(newVersion, "");
                return;
            }
            // Only the first row is consulted; UpdateDatabaseVersion keeps the table to one row by
            // clearing it before each insert.
            dataVersion = list[0].Version;
            // Plain string comparison, so "1.0" and "1.00" count as different versions and trigger
            // OnUpdateVersion.
            if (dataVersion != newVersion)
            {
                OnUpdateVersion(newVersion, dataVersion);
            }
        }

        /// <summary>
        /// DBのバージョンアップにともないUpdateVersionから呼ばれてDBのバージョンを登録する
        /// </summary>
        /// <param name="newVersion">新しいバージョン情報</param>
        public void UpdateDatabaseVersion(string newVersion)
        {
            // Clearing every row first keeps the version table to a single row, which
            // InitDBVersion relies on when it reads list[0].
            this.DeleteAll<DBVersion>();
            // CreatedDate and LastModified both get the current local time, so CreatedDate is
            // reset on every version change rather than kept from the first run.
            this.Insert<DBVersion>(
                new DBVersion()
                {
                    Version = newVersion,
                    CreatedDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    LastModified = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
            // Cached so later comparisons in this instance see the new version without reading the
            // table again.
            dataVersion = newVersion;
        }

        /// <summary>
        /// データファイルを返します
        /// </summary>
        /// <returns>データファイル</returns>
        public string GetDataSource() { return dataSource; }


        /// <summary>
        /// SQLite3の接続
        /// </summary>
        /// <returns>接続されたオブジェクト</returns>
        private SQLiteConnection GetConnection()
        {
            // Works on a local copy so dataSource itself, returned by GetDataSource, keeps the
            // caller's form.
            string ds = dataSource;
            // A path starting with two backslashes gets two more put in front; any other path is
            // passed to the builder unchanged.
            if (ds.StartsWith(@"\\")) { ds = @"\\" + dataSource; }

            // 接続
            var con = new SQLiteConnection(new SQLiteConnectionStringBuilder
            {
                DataSource = ds,
            }.ToString());
            // Returned unopened; each caller opens it and owns its disposal.
            return con;
        }

        /// <summary>
        /// トランザクション開始
        ///   setterを使うとトランザクション中は自動更新になりパフォーマンスが低下するため
        /// </summary>
        public void BeginTransaction()
        {
            // Nested transactions are refused: a second BeginTransaction before commit or rollback
            // throws a plain Exception.
            if (this.connection != null)
            {
                throw new Exception("DB Connection has already started.");
            }
            FenteRix.Log.Trace("BeginTransaction()");
            // This connection stays open until CommitTransaction or RollbackTransaction disposes
            // it, so each Begin must be matched by one of them to release the file.
            this.connection = GetConnection();
            this.connection.Open();
            this.transaction = this.connection.BeginTransaction();
        }

        /// <summary>
        /// トランザクションコミット
        /// </summary>
        public void CommitTransaction()
        {
            // Callable when no transaction is open; both null checks then skip, and nothing
            // happens apart from the trace line.
            FenteRix.Log.Trace("CommitTransaction()");
            if (this.transaction != null)
            {
                // Commit runs before the connection is disposed; disposing first would end the
                // transaction without committing it.
                this.transaction.Commit();
                this.transaction = null;
            }
            if (this.connection != null)
            {
                // Disposing and nulling the connection is what lets the next BeginTransaction
                // succeed and sends later ExecuteQuery calls back to short-lived connections.
                this.connection.Dispose();
                this.connection = null;
            }
        }

        /// <summary>
        /// トランザクションロールバック
        /// </summary>
        public void RollbackTransaction()
        {
            FenteRix.Log.Trace("RollbackTransaction()");
            if (this.transaction != null)
            {
                // Undoes every ExecuteQuery write made since BeginTransaction; reads made through
                // ExecuteReader used their own connections and are unaffected.
                this.transaction.Rollback();
                this.transaction = null;
            }
            if (this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }
        }

        /// <summary>
        /// テーブルを削除する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>成功すると1</returns>
        public int DropTable<T>()
        {
            var t = typeof(T);
            // The table name is the type's simple Name, so two classes with the same name in
            // different namespaces map to the same table.
            var new_sql = "DROP TABLE IF EXISTS " + t.Name + ";";
            return ExecuteQuery(new_sql, null);
        }

        /// <summary>
        /// テーブルを削除してから、作成する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>成功すると1</returns>
        public int DropAndCreateTable<T>()
        {
            // The drop result is not checked; the return value comes only from CreateTable.
            DropTable<T>();
            return CreateTable<T>();
        }

        /// <summary>
        /// テーブルを作成する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>成功すると1</returns>
        public int CreateTable<T>()
        {
            var t = typeof(T);
            // Names of IsUnique columns, collected so they can be emitted as one table-level
            // constraint after the column list.
            List<String> uniqueList = new List<string>();
            // クラスのプロパティを取得
            PropertyInfo[] pArray = t.GetProperties();
            // SQL文を作成
            StringBuilder sql = new StringBuilder();
            sql.Append("CREATE TABLE ");
            sql.Append("IF NOT EXISTS ");
            sql.Append(t.Name);
            sql.Append("(");
            // Columns appear in the order GetProperties returns them; properties without
            // DBColumnAttribute are skipped entirely.
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    bool isPrimaryKey = false;
                    bool isNotNull = false;
                    bool isAutoincrement = false;
                    var propAttr = Attribute.GetCustomAttribute(pArray[i], typeof(DBColumnAttribute)) as DBColumnAttribute;
                    if (propAttr != null)
                    {
                        // A primary key always gets NOT NULL as well, so IsNotNull next to
                        // IsPrimary, as on BasicData, adds nothing.
                        if (propAttr.IsPrimary)
                        {
                            isPrimaryKey = true;
                            isNotNull = true;
                        }
                        if (propAttr.IsAutoincrement)
                        {
                            isAutoincrement = true;
                        }
                        if (propAttr.IsNotNull)
                        {
                            isNotNull = true;
                        }
                        // IsUnique also forces NOT NULL and adds the column to uniqueList, so
                        // several unique properties on one type form one combined UNIQUE(...)
                        // rather than a separate constraint per column.
                        if (propAttr.IsUnique)
                        {
                            isNotNull = true;
                            uniqueList.Add(pArray[i].Name);
                        }
                    }

                    if (i != 0) { sql.Append(", "); }
                    // Only three CLR types are mapped: string to TEXT, int or int? to INTEGER,
                    // double or double? to REAL; any other property type is logged and gets no
                    // column definition.
                    if (pArray[i].PropertyType == typeof(string))
                    {
                        sql.Append(pArray[i].Name).Append(" TEXT");
                        if (isPrimaryKey) { sql.Append(" PRIMARY KEY"); }
                        if (isAutoincrement) { sql.Append(" AUTOINCREMENT"); }
                        if (isNotNull) { sql.Append(" NOT NULL"); }
                    }
                    else if (pArray[i].PropertyType == typeof(int)
                            || pArray[i].PropertyType == typeof(int?))
                    {
                        sql.Append(pArray[i].Name).Append(" INTEGER");
                        // SQLite accepts AUTOINCREMENT only right after INTEGER PRIMARY KEY, so
                        // IsAutoincrement works only on an int or int? property that is also
                        // IsPrimary; elsewhere SQLite rejects the statement and ExecuteQuery
                        // returns -1.
                        if (isPrimaryKey) { sql.Append(" PRIMARY KEY"); }
                        if (isAutoincrement) { sql.Append(" AUTOINCREMENT"); }
                        if (isNotNull) { sql.Append(" NOT NULL"); }
                    }
                    else if (pArray[i].PropertyType == typeof(double)
                        || pArray[i].PropertyType == typeof(double?))
                    {
                        sql.Append(pArray[i].Name).Append(" REAL");
                        if (isPrimaryKey) { sql.Append(" PRIMARY KEY"); }
                        if (isAutoincrement) { sql.Append(" AUTOINCREMENT"); }
                        if (isNotNull) { sql.Append(" NOT NULL"); }
                    }
                    else
                    {
                        FenteRix.Log.Warn("Warnning! Unknown type. {0}", pArray[i].PropertyType.Name);
                    }
                }
            }
            // For BasicDataUnit, BasicDataCode and UnitOrder are both unique, so the statement
            // ends with ", UNIQUE(BasicDataCode, UnitOrder));" in property order: the pair must be
            // unique, and each value alone may repeat.
            if (uniqueList.Count > 0)
            {
                sql.Append(", UNIQUE(");
                for (int i = 0; i < uniqueList.Count; i++)
                {
                    if (i != 0) { sql.Append(", "); }
                    sql.Append(uniqueList[i]);
                }
                sql.Append(")");
            }
            sql.Append(");");

            // Goes through ExecuteQuery, so inside a transaction the table is created on the
            // transaction's connection, and a rejected statement yields -1 instead of an
            // exception.
            return ExecuteQuery(sql.ToString(), null);
        }

        /// <summary>
        /// テーブルの内容を複製する
        /// 全部読み取ってから、登録する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        public int CopyTable<T>(SQLiteWrapper src)
        {
            // Every row of the source table is materialised before the first insert, so memory
            // grows with table size.
            var list = src.GetList<T>(); // メモリに展開される
            foreach (T r in list)
            {
                // Each Insert opens and closes its own connection unless this wrapper is inside
                // BeginTransaction, which keeps the whole copy on one connection and lets
                // RollbackTransaction undo it.
                this.Insert<T>(r);
            }
            // Insert results are not inspected; the method returns 1 once the loop finishes.
            return 1; // 成功
        }

        /// <summary>
        /// 結果を返さないクエリを実行する
        /// </summary>
        /// <param name="sql">実行するSQL文</param>
        /// <param name="parameter">パラメータ</param>
        /// <returns>影響を受けた行数、エラー時は-1</returns>
        public int ExecuteQuery(string sql, params SQLiteParameter[] parameter)
        {
            // The SQL text is logged before execution, and each bound value is logged later in
            // ExecuteNonQuery.
            FenteRix.Log.Trace("ExecuteQuery() sql={0}", sql);
            // Inside a transaction the shared connection is reused and left open; its lifetime
            // belongs to Commit or Rollback.
            if (this.connection != null)
            {
                return ExecuteNonQuery(this.connection, sql, parameter);
            }
            // Outside a transaction a connection is opened for this one statement and disposed
            // when the using block ends, also when an exception escapes.
            using (var con = GetConnection())
            {
                con.Open();
                return ExecuteNonQuery(con, sql, parameter);
            }
        }

        /// <summary>
        /// ExecuteQueryの実処理
        /// </summary>
        private int ExecuteNonQuery(SQLiteConnection con, string sql, SQLiteParameter[] parameter)
        {
            // コマンドの作成
            using (var cmd = new SQLiteCommand(sql, con))
            {
                // SQLインジェクション対策
                try
                {
                    // Callers such as DropTable, CreateTable and DeleteAll<T>() pass null, which
                    // binds nothing.
                    if (parameter != null)
                    {
                        foreach (var p in parameter)
                        {
                            FenteRix.Log.Trace(">param {0}={1}", p.ParameterName, p.Value);
                        }
                        // Values are bound by name, so every @name in the SQL text needs a
                        // parameter with the same ParameterName.
                        cmd.Parameters.AddRange(parameter);
                    }
                    // The result is SQLite's changed-row count, for example the number of rows a
                    // DELETE removed.
                    return cmd.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    Log.Error(e);
                    // Only SQLiteException is caught and turned into -1; any other exception type
                    // reaches the caller.
                    return -1;
                }
            }
        }

        /// <summary>
        /// テーブルの中身を参照するクエリを実行する
        /// </summary>
        /// <param name="sql">実行するSQL文</param>
        /// <param name="parameter">パラメータ</param>
        /// <returns>実行した結果のデータのリスト</returns>
        public List<IDictionary<String, Object>> ExecuteReader(string sql, params SQLiteParameter[] parameter)
        {
            FenteRix.Log.Trace("ExecuteReader() sql={0}", sql);
            // Rows are collected here as they are read, so on a non-busy error the partly filled
            // list is what the method returns.
            var result = new List<IDictionary<string, object>>();
            // Reads always open their own connection and release it before returning, so no reader
            // outlives this call.
            using (var con = GetConnection())
            {
                con.Open();
                // コマンドの作成
                using (var cmd = new SQLiteCommand(sql, con))
                {
                    // SQLインジェクション対策
                    try
                    {
                        if (parameter != null)
                        {
                            foreach (var p in parameter)
                            {
                                FenteRix.Log.Trace(">param {0}={1}", p.ParameterName, p.Value);
                            }
                            cmd.Parameters.AddRange(parameter);
                        }

                        // SQL文を実行
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var dict = new Dictionary<string, object>();
                                int fieldCount = reader.FieldCount;
                                for (int i = 0; i < fieldCount; i++)
                                {
                                    // Each row becomes a dictionary keyed by column name; a SQL
                                    // NULL arrives as DBNull.Value, and if two columns share a
                                    // name the later one overwrites the earlier.
                                    dict[reader.GetName(i)] = reader.GetValue(i);
                                }

                                dict.Select(kvp => kvp.Key + ": " + kvp.Value.ToString());
                                result.Add(dict);
                            }
                        }
                    }
                    catch (SQLiteException e)
                    {
                        // A busy or locked file is passed on to the caller. On other errors the
                        // rows read so far are still returned, so an empty list can mean either
                        // no rows or a failed query.
                        Log.Error(e);
                        if (e.ResultCode == SQLiteErrorCode.Busy || e.ResultCode == SQLiteErrorCode.Locked)
                        {
                            throw;
                        }
                    }
                }
            }
            // Logs the row count that is about to be returned.
            FenteRix.Log.Trace(">result {0}", result.Count);
            return result;
        }

        /// <summary>
        /// 全レコードを読み込みます
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>レコードのリスト</returns> 
        public List<T> GetList<T>()
        {
            // Null WHERE, parameters and ORDER BY produce a plain SELECT * of the whole table.
            return GetList<T>(null, (SQLiteParameter[])null, null);
        }

        /// <summary>
        /// プロパティの値をもとにレコードを絞り込んで読み込みます
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <param name="entity">レコード値一致条件文字列</param>
        /// <returns>レコードのリスト</returns> 
        public List<T> GetList<T>(T entity)
        {
            return GetList<T>(entity, null);
        }
        public List<T> GetList<T>(T entity, string orderBy)
        {
            Type t = typeof(T);
            var whereParams = new List<SQLiteParameter>();
            StringBuilder sql = new StringBuilder();
            // A null entity leaves sql empty, and the core overload then omits the WHERE clause
            // and reads every row.
            if (entity != null)
            {
                PropertyInfo[] pArray = t.GetProperties();
                for (int i = 0; i < pArray.Length; i++)
                {
                    if (IsColumn(pArray[i]))
                    {
                        string name = pArray[i].Name;
                        object data = pArray[i].GetValue(entity);
                        // Only non-null values become conditions, so an entity with every property
                        // null matches all rows. A non-nullable int or double is never null and
                        // always filters, even when it only holds its default 0.
                        if (data != null)
                        {
                            if (sql.Length != 0) { sql.Append(" AND "); }
                            // Conditions are equality tests joined by AND; for BasicData with Year
                            // = 2020 and Grade = 3 set, this yields "Year=@Year AND Grade=@Grade"
                            // with two bound parameters.
                            sql.Append(name).Append("=@").Append(name);
                            whereParams.Add(new SQLiteParameter("@" + name, data));
                        }
                    }
                }
            }
            return GetList<T>(sql.ToString(), whereParams.ToArray(), orderBy);
        }

        /// <summary>
        /// WHERE条件をもとに作成されたパラメータからレコードを絞り込んで読み込みます
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <param name="where">WHERE条件でレコードを絞り込む</param>
        /// <returns>レコードのリスト</returns> 
        public List<T> GetList<T>(DBParameter where)
        {
            // When DBParameter.New found no values, Where and Parameters are both null, and the
            // query reads the whole table.
            return GetList<T>(where.Where, where.Parameters, null);
        }
        public List<T> GetList<T>(DBParameter where, string orderBy)
        {
            return GetList<T>(where.Where, where.Parameters, orderBy);
        }

        /// <summary>
        ///WHERE条件文字列をもとに作成されたパラメータからレコードを絞り込んで読み込みます
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <param name="where">WHERE条件でレコードを絞り込む</param>
        /// <param name="parameters">パラメータ</param>
        /// <returns>レコードのリスト</returns>        
        public List<T> GetList<T>(string where, params SQLiteParameter[] parameters)
        {
            return GetList<T>(where, parameters, null);
        }

        /// <summary>
        ///WHERE条件文字列をもとに作成されたパラメータからレコードを絞り込んで読み込みます
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <param name="where">WHERE条件でレコードを絞り込む</param>
        /// <param name="parameters">パラメータ</param>
        /// <returns>レコードのリスト</returns>        
        public List<T> GetList<T>(string where, SQLiteParameter[] parameters, string orderBy)
        {
            var list = new List<T>();
            Type t = typeof(T);
            // The table name comes from typeof(T).Name, matching the name CreateTable used.
            string sql = "SELECT * FROM " + t.Name;
            if (where != null && where.Length > 0)
            {
                // The where text is inserted as raw SQL inside parentheses; only the values in
                // parameters are bound, so the caller owns what goes into the where and orderBy
                // strings.
                sql += " WHERE(" + where + ")";
            }
            if (orderBy != null && orderBy.Length > 0)
            {
                // orderBy is raw SQL as well, for example "UnitOrder DESC".
                sql += " ORDER BY " + orderBy;
            }
            sql += ";";
            foreach (var result in ExecuteReader(sql, parameters))
            {
                // Activator.CreateInstance needs a public parameterless constructor on T; every
                // property starts at its default and is set only from matching columns.
                T entity = (T)Activator.CreateInstance(t);
                foreach (var key in result.Keys)
                {
                    // Type.GetProperty matches names case-sensitively, so a column whose name
                    // differs from its property only in letter case is reported as not found.
                    PropertyInfo pi = t.GetProperty(key);
                    if (pi != null)
                    {
                        // Properties without DBColumnAttribute are skipped silently, and NULL or
                        // DBNull values leave the property at its default, so a NULL int? column
                        // stays null.
                        if (IsColumn(pi) && result[key] != null && !(result[key] is System.DBNull))
                        {
                            if (pi.PropertyType == typeof(string))
                            {
                                // Any stored value is converted with ToString, so a numeric value
                                // in a TEXT property arrives as its string form.
                                pi.SetValue(entity, result[key].ToString());
                            }
                            else if (pi.PropertyType == typeof(int) || pi.PropertyType == typeof(int?))
                            {
                                try
                                {
                                    // SQLite returns INTEGER values as 64-bit, so the value is
                                    // parsed from its string; 3000000000 exceeds int range,
                                    // int.Parse throws, the warning is logged, and the property
                                    // keeps its default.
                                    pi.SetValue(entity, int.Parse(result[key].ToString()));
                                }
                                catch (Exception e)
                                {
                                    Log.Warn(e);
                                }
                            }
                            else if (pi.PropertyType == typeof(double) || pi.PropertyType == typeof(double?))
                            {
                                try
                                {
                                    // Parsed from ToString as well, so both conversion steps use
                                    // the current culture's number format.
                                    pi.SetValue(entity, double.Parse(result[key].ToString()));
                                }
                                catch (Exception e)
                                {
                                    Log.Warn("Warnning! Set DB Value. key={0} {1}:{2}", key, e.GetType().Name, e.Message);
                                }
                            }
                            else
                            {
                                // Covers property types that CreateTable also leaves unmapped; the
                                // row is still added, only this property is left unset.
                                Log.Warn("Warnning! Unknown type. type={0}", pi.PropertyType.Name);
                            }
                        }
                    }
                    else
                    {
                        // A column with no matching property, such as one added by hand to the
                        // table, is logged and ignored, and the rest of the row is still mapped.
                        Log.Warn("Warnning! Not Found Property. key={0} ", key);
                    }
                }
                // The entity is added even when some properties failed to convert, so a partly
                // filled object is possible.
                list.Add(entity);
            }
            return list;
        }

        /// <summary>
        /// レコードの件数を取得する
        /// </summary>
        public long GetCount<T>(T entity)
        {
            Type t = typeof(T);
            var sqpList = new List<SQLiteParameter>();
            StringBuilder w = new StringBuilder();
            // Builds the same AND-joined equality filter as GetList<T>(T), so a count and a list
            // taken with the same entity select the same rows.
            if (entity != null)
            {
                PropertyInfo[] pArray = t.GetProperties();
                for (int i = 0; i < pArray.Length; i++)
                {
                    if (IsColumn(pArray[i]))
                    {
                        string name = pArray[i].Name;
                        object data = pArray[i].GetValue(entity);
                        if (data != null)
                        {
                            if (w.Length != 0) { w.Append(" AND "); }
                            w.Append(name).Append("=@").Append(name);
                            sqpList.Add(new SQLiteParameter("@" + name, data));
                        }
                    }
                }
            }
            var where = w.ToString();
            string sql = "SELECT Count(*) FROM " + t.Name;
            if (where != null && where.Length > 0)
            {
                sql += " WHERE(" + where + ")";
            }
            sql += ";";
            // Count(*) always yields exactly one row on success; an empty result means
            // ExecuteReader caught a non-busy error.
            var data2 = ExecuteReader(sql, sqpList.ToArray());
            if (data2.Count == 0)
            {
                // 0 is also what a failed query produces, so this value cannot tell a failed count
                // from an empty table.
                return 0;
            }
            // The single column value is cast straight to long because SQLite returns Count(*) as
            // a 64-bit integer.
            return ((long)data2[0].First().Value);
        }

        /// <summary>
        /// レコードを作成する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>成功すると1</returns>
        public int Insert<T>(T entity)
        {
            Type t = typeof(T);
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO ").Append(t.Name);
            sql.Append("(");

            // Every column property is written, including null ones, which are bound as null
            // parameters.
            PropertyInfo[] pArray = t.GetProperties();
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    if (i != 0) { sql.Append(","); }
                    sql.Append(pArray[i].Name);
                }
            }
            sql.Append(")");
            sql.Append(" VALUES(");
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    if (i != 0) { sql.Append(","); }
                    sql.Append("@" + pArray[i].Name);
                }
            }
            sql.Append(");");

            // Parameters follow the same property order and the same IsColumn filter as the two
            // name lists above, so each @name in VALUES has its value.
            var parameter = new List<SQLiteParameter>();
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    parameter.Add(new SQLiteParameter("@" + pArray[i].Name, pArray[i].GetValue(entity)));
                }
            }

            // For DBVersion this runs "INSERT INTO DBVersion(Version,CreatedDate,LastModified)
            // VALUES(@Version,@CreatedDate,@LastModified);" with three parameters.
            return ExecuteQuery(sql.ToString(), parameter.ToArray());
        }

        /// <summary>
        /// プライマリキーが一致するレコードを削除する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>成功すると1</returns>
        public int Delete<T>(T entity)
        {
            Type t = typeof(T);
            // プライマリキーを検索
            List<String> primaryList = new List<string>();
            PropertyInfo[] pArray = t.GetProperties();
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    // Only IsPrimary identifies the row here; IsUnique columns are not used as a
                    // key.
                    var propAttr = Attribute.GetCustomAttribute(pArray[i], typeof(DBColumnAttribute)) as DBColumnAttribute;
                    if (propAttr != null && propAttr.IsPrimary)
                    {
                        primaryList.Add(pArray[i].Name);
                    }
                }
            }

            // Types without an IsPrimary column, such as AppData or BasicDataUnit, cannot be
            // deleted this way; -1 is returned and no SQL runs, so use DeleteAll with an entity
            // instead.
            if (primaryList.Count == 0)
            {
                FenteRix.Log.Error("Delete() Error! No fond Primary keys");
                return -1;
            }
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM ").Append(t.Name);
            sql.Append(" WHERE(");
            for (int i = 0; i < primaryList.Count; i++)
            {
                if (i != 0) { sql.Append(" AND "); }
                // Composite keys are joined with AND, so every key property must hold the row's
                // value; a null key value gives "=NULL", which never matches, and 0 rows are
                // deleted.
                sql.Append(primaryList[i]).Append("=@").Append(primaryList[i]);
            }
            sql.Append(");");

            // パラメータの設定
            var parameter = new SQLiteParameter[primaryList.Count];
            for (int i = 0; i < primaryList.Count; i++)
            {
                // Only key values are read from the entity; every other property is ignored.
                parameter[i] = new SQLiteParameter("@" + primaryList[i], t.GetProperty(primaryList[i]).GetValue(entity));
            }

            return ExecuteQuery(sql.ToString(), parameter);
        }

        /// <summary>
        /// プロパティの値に一致するレコードをすべて削除する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>削除された行数</returns>
        public int DeleteAll<T>(T entity)
        {
            // DBParameter.New turns the non-null column values into an AND filter; an entity with
            // every property null gives no filter and deletes every row in the table.
            return DeleteAll<T>(DBParameter.New(entity));
        }

        /// <summary>
        /// 条件に一致するレコードをすべて削除する
        /// </summary>
        /// <param name="where">削除するレコードの条件とパラメータを指定する</param>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>削除された行数</returns>
        public int DeleteAll<T>(DBParameter where)
        {
            // Where and Parameters are null for an empty DBParameter, which the next overload
            // treats as "no WHERE".
            return DeleteAll<T>(where.Where, where.Parameters);
        }

        /// <summary>
        /// 条件に一致するレコードをすべて削除する
        /// </summary>
        /// <param name="where">文字列で削除するレコードの条件文を指定する</param>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>削除された行数</returns>
        public int DeleteAll<T>(string where, SQLiteParameter[] parameters)
        {
            Type t = typeof(T);
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM ").Append(t.Name);
            // A null or empty where leaves out the WHERE clause, so the statement removes all
            // rows.
            if (where != null && where.Length > 0)
            {
                sql.Append(" WHERE(" + where + ")");
            }
            sql.Append(";");
            return ExecuteQuery(sql.ToString(), parameters);
        }

        /// <summary>
        /// テーブルの中身をすべて削除する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>削除された行数</returns>
        public int DeleteAll<T>()
        {
            // Clears the table but keeps its definition; UpdateDatabaseVersion uses this to empty
            // DBVersion before inserting the new row.
            return DeleteAll<T>(null, null);
        }

        /// <summary>
        /// レコードを更新する
        /// </summary>
        /// <typeparam name="T">テーブル</typeparam>
        /// <returns>成功すると1</returns>
        public int Update<T>(T entity)
        {
            Type t = typeof(T);
            // プライマリキーを検索
            List<String> primaryList = new List<string>();
            List<String> updateList = new List<string>();
            PropertyInfo[] pArray = t.GetProperties();
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    var propAttr = Attribute.GetCustomAttribute(pArray[i], typeof(DBColumnAttribute)) as DBColumnAttribute;
                    // IsPrimary properties go to the WHERE clause; every other column goes to SET
                    // only when its value is non-null, so Update cannot set a column to NULL.
                    if (propAttr != null && propAttr.IsPrimary)
                    {
                        primaryList.Add(pArray[i].Name);
                    }
                    else if (pArray[i].GetValue(entity) != null)
                    {
                        // A non-nullable int or double is never null, so it is always written, 0
                        // included.
                        updateList.Add(pArray[i].Name);
                    }
                }
            }

            // As in Delete, a type with no IsPrimary column gets -1 and no SQL is run.
            if (primaryList.Count == 0)
            {
                FenteRix.Log.Error("Update() Error! No fond Primary keys");
                return -1;
            }
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE ").Append(t.Name);
            sql.Append(" SET ");
            // At least one non-key property must be non-null; otherwise nothing follows SET,
            // SQLite rejects the statement, and the result is -1.
            for (int i = 0; i < updateList.Count; i++)
            {
                if (i != 0) { sql.Append(","); }
                // For PrintInfo with PrintCode "P1" and ImageWidth 640 set, the statement becomes
                // "UPDATE PrintInfo SET ImageWidth=@ImageWidth WHERE(PrintCode=@PrintCode);".
                sql.Append(updateList[i]).Append("=").Append("@" + updateList[i]);
            }
            sql.Append(" WHERE(");
            for (int i = 0; i < primaryList.Count; i++)
            {
                if (i != 0) { sql.Append(" AND "); }
                sql.Append(primaryList[i]).Append("=").Append("@" + primaryList[i]);
            }
            sql.Append(");");

            // パラメータの設定
            var parameter = new List<SQLiteParameter>();
            // SET parameters are added first and key parameters second; binding is by name, so
            // this order only needs to cover every @name once.
            for (int i = 0; i < updateList.Count; i++)
            {
                parameter.Add(new SQLiteParameter("@" + updateList[i], t.GetProperty(updateList[i]).GetValue(entity)));
            }
            for (int i = 0; i < primaryList.Count; i++)
            {
                parameter.Add(new SQLiteParameter("@" + primaryList[i], t.GetProperty(primaryList[i]).GetValue(entity)));
            }

            return ExecuteQuery(sql.ToString(), parameter.ToArray());
        }

        /// <summary>
        /// フィールドに対応しているプロパティかどうかを調べます
        /// </summary>
        /// <param name="pi">プロパティ属性</param>
        private bool IsColumn(PropertyInfo pi)
        {
            // A property counts as a column whenever it carries DBColumnAttribute; the attribute's
            // IsColumn value is not consulted here.
            if (pi.GetCustomAttribute<DBColumnAttribute>() == null)
            {
                return false;
            }
            return true;
        }

    }

    /// <summary>
    /// SQliteCommandのパラメータ用ラッパー
    /// </summary>
    class DBParameter
    {
        /// <summary>
        /// Raw SQL condition text placed inside WHERE(...); null when built from an entity with no
        /// non-null column values.
        /// </summary>
        public string Where;
        public SQLiteParameter[] Parameters;
        public static DBParameter New<T>(T entity)
        {
            Type t = typeof(T);
            var sqpList = new List<SQLiteParameter>();
            StringBuilder w = new StringBuilder();
            PropertyInfo[] pArray = t.GetProperties();
            for (int i = 0; i < pArray.Length; i++)
            {
                if (IsColumn(pArray[i]))
                {
                    string name = pArray[i].Name;
                    object data = pArray[i].GetValue(entity);
                    // A null entity is not handled here; GetValue on a null target for an instance
                    // property throws.
                    if (data != null)
                    {
                        if (w.Length != 0) { w.Append(" AND "); }
                        w.Append(name).Append("=@").Append(name);
                        sqpList.Add(new SQLiteParameter("@" + name, data));
                    }
                }
            }
            // Returning an instance with both fields null, not an empty string, lets callers skip
            // the WHERE clause entirely.
            if (w.Length > 0)
            {
                return new DBParameter() { Where = w.ToString(), Parameters = sqpList.ToArray() };
            }
            return new DBParameter();
        }

        /// <summary>
        /// Same test as SQLiteWrapper's private IsColumn: presence of DBColumnAttribute alone
        /// decides.
        /// </summary>
        private static bool IsColumn(PropertyInfo pi)
        {
            if (pi.GetCustomAttribute<DBColumnAttribute>() == null)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// アプリケーション情報テーブル
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// No IsPrimary property, so Delete and Update return -1 for this type; rows are changed
        /// with DeleteAll and Insert.
        /// </summary>
        [DBColumn()]
        public string Version { get; set; }
        [DBColumn()]
        public string SupportUrl { get; set; }
        [DBColumn()]
        public string DownloadUrl { get; set; }
        [DBColumn()]
        public string CreatedDate { get; set; }
    }

    /// <summary>
    /// 基本情報テーブル
    /// </summary>
    internal class BasicData
    {
        /// <summary>
        /// The only key of BasicData, stored as TEXT PRIMARY KEY NOT NULL, and the value Delete and
        /// Update use to find the row.
        /// </summary>
        [DBColumn(IsPrimary = true, IsNotNull = true)]
        public string BasicDataCode { get; set; }
        [DBColumn()]
        public string Material { get; set; }
        [DBColumn()]
        public string Subject { get; set; }
        [DBColumn()]
        public int? Year { get; set; }
        [DBColumn()]
        public int? Grade { get; set; }
        [DBColumn()]
        public string Textbook { get; set; }
        [DBColumn()]
        public int? Grade2 { get; set; }
        [DBColumn()]
        public string Textbook2 { get; set; }
        [DBColumn()]
        public int? NumberOfUnit { get; set; }
    }

    /// <summary>
    /// 基本情報単元テーブル
    /// </summary>
    internal class BasicDataUnit
    {
        /// <summary>
        /// Together with UnitOrder this forms one UNIQUE(BasicDataCode, UnitOrder) constraint, so
        /// one code may hold many units as long as their orders differ.
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public string BasicDataCode { get; set; }
        [DBColumn()]
        public string UnitNumber { get; set; }
        [DBColumn()]
        public string UnitName { get; set; }
        /// <summary>
        /// int? keeps the type nullable in C#, but CreateTable adds NOT NULL to this column, so
        /// inserting with UnitOrder null fails with -1.
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? UnitOrder { get; set; }
        [DBColumn()]
        public int? Semester { get; set; }
        [DBColumn()]
        public int? RevisionYear { get; set; }
        [DBColumn()]
        public int? HasPortfolio { get; set; }
    }

    /// <summary>
    /// 基本情報帳票情報
    ///   例) 計算8
    /// </summary>
    internal class BasicDataUnitInfo
    {
        /// <summary>
        /// Same composite uniqueness as BasicDataUnit: one row per BasicDataCode and UnitOrder
        /// pair, with no primary key, so Delete and Update return -1.
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public string BasicDataCode { get; set; }
        /// <summary>
        /// Second half of the combined UNIQUE constraint; CreateTable also adds NOT NULL to it.
        /// </summary>
        [DBColumn(IsNotNull = true, IsUnique = true)]
        public int? UnitOrder { get; set; }
        [DBColumn()]
        public string UnitNumber { get; set; }
        [DBColumn()]
        public string UnitName { get; set; }
        [DBColumn()]
        public int? CountOfPage { get; set; }
        [DBColumn()]
        public string FrontPrintCode { get; set; }
        [DBColumn()]
        public string BackPrintCode { get; set; }
        [DBColumn()]
        public int? ScoreOfKnowledge { get; set; }
        [DBColumn()]
        public int? ScoreOfThinking { get; set; }
        [DBColumn()]
        public string ScoreOfSubjective { get; set; }
        [DBColumn()]
        public string AbBoundaryOfKnowledge { get; set; }
        [DBColumn()]
        public string BcBoundaryOfKnowledge { get; set; }
        [DBColumn()]
        public string AbBoundaryOfThinking { get; set; }
        [DBColumn()]
        public string BcBoundaryOfThinking { get; set; }
        [DBColumn()]
        public string AimOfKnowledge { get; set; }
        [DBColumn()]
        public string AimOfThinking { get; set; }
        [DBColumn()]
        public string AimOfSubjective { get; set; }
        [DBColumn()]
        public string AdviceAOfKnowledge { get; set; }
        [DBColumn()]
        public string AdviceBOfKnowledge { get; set; }
        [DBColumn()]
        public string AdviceCOfKnowledge { get; set; }
        [DBColumn()]
        public string AdviceAOfThinking { get; set; }
        [DBColumn()]
        public string AdviceBOfThinking { get; set; }
        [DBColumn()]
        public string AdviceCOfThinking { get; set; }
        [DBColumn()]
        public string AdviceAOfSubjective { get; set; }
        [DBColumn()]
        public string AdviceBOfSubjective { get; set; }
        [DBColumn()]
        public string AdviceCOfSubjective { get; set; }
        [DBColumn()]
        public int? MaxKnowledgeFront { get; set; }
        [DBColumn()]
        public int? MaxKnowledgeBack { get; set; }
        [DBColumn()]
        public int? MaxThinkingFront { get; set; }
        [DBColumn()]
        public int? MaxThinkingBack { get; set; }
    }

    /// <summary>
    /// 5段階評定の換算表
    /// </summary>
    internal class FiveStageConversion
    {
        /// <summary>
        /// All five columns are nullable INTEGER with no key, so rows are told apart only by their
        /// values.
        /// </summary>
        [DBColumn()]
        public int? Semester { get; set; }
        [DBColumn()]
        public int? BoundaryOf5and4 { get; set; }
        [DBColumn()]
        public int? BoundaryOf4and3 { get; set; }
        [DBColumn()]
        public int? BoundaryOf3and2 { get; set; }
        [DBColumn()]
        public int? BoundaryOf2and1 { get; set; }

        /// <summary>
        /// 各フィールドを複製する
        /// </summary>
        /// <param name="dest"></param>
        public void Copy(FiveStageConversion dest)
        {
            // Copies every column value into dest, including nulls, so dest ends up with the same
            // values as this object.
            dest.Semester = Semester;
            dest.BoundaryOf2and1 = BoundaryOf2and1;
            dest.BoundaryOf3and2 = BoundaryOf3and2;
            dest.BoundaryOf4and3 = BoundaryOf4and3;
            dest.BoundaryOf5and4 = BoundaryOf5and4;
        }
    }

    /// <summary>
    /// 5段階評定
    /// </summary>
    internal class FiveStageRating
    {
        /// <summary>
        /// No key or unique column here either, so stored rows are removed with DeleteAll and a
        /// matching entity.
        /// </summary>
        [DBColumn()]
        public int? Score { get; set; }
        [DBColumn()]
        public int? RatingOf1st { get; set; }
        [DBColumn()]
        public int? RatingOf2nd { get; set; }
        [DBColumn()]
        public int? RatingOf3rd { get; set; }
        [DBColumn()]
        public int? RatingOfYear { get; set; }

        /// <summary>
        /// 各フィールドを複製する
        /// </summary>
        /// <param name="dest"></param>
        public void Copy(FiveStageRating dest)
        {
            // Same full copy as FiveStageConversion.Copy: each of the five columns is overwritten
            // in dest, nulls included.
            dest.Score = Score;
            dest.RatingOf1st = RatingOf1st;
            dest.RatingOf2nd = RatingOf2nd;
            dest.RatingOf3rd = RatingOf3rd;
            dest.RatingOfYear = RatingOfYear;
        }
    }

    /// <summary>
    /// 印刷情報
    /// </summary>
    public class PrintInfo
    {
        /// <summary>
        /// IsPrimary makes PrintCode a TEXT PRIMARY KEY NOT NULL and the key for Delete and Update.
        /// </summary>
        [DBColumn(IsPrimary = true)]
        public string PrintCode { get; set; }
        [DBColumn()]
        public string MaterialName { get; set; }
        [DBColumn()]
        public string SubjectName { get; set; }
        [DBColumn()]
        public int? Year { get; set; }
        [DBColumn()]
        public string SchoolYear { get; set; }
        [DBColumn()]
        public string TextbookName { get; set; }
        [DBColumn()]
        public int? NumberOfTimes { get; set; }
        [DBColumn()]
        public int? FrontOrBack { get; set; }
        [DBColumn()]
        public string ImageFile { get; set; }
        [DBColumn()]
        public int? ImageWidth { get; set; }
        [DBColumn()]
        public int? ImageHeight { get; set; }
        [DBColumn()]
        public string UpdateDate { get; set; }

        /// <summary>
        /// Static fields are not properties, so GetProperties never returns them and none of these
        /// three become columns.
        /// </summary>
        public static string DateTimeFormat = "yyyy/MM/ddThh:mm:ss.fff";
        public static int PRINT_FRONT = 1;
        public static int PRINT_BACK = 2;
    }
}
