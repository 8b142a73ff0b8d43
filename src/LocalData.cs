/*
 * Keeps a local SQLite store of projects, routes (trasy), their markers, attached file records,
 * name/value parameters and cached users, all in one database file next to the executable.
 * CreateDB has to run first: it puts the file path into the shared App.dbPath, then either builds
 * every table on a new file or adds missing columns to an existing one. Every other method opens
 * its own short-lived connection from that path. Readers map each row onto a model object, turning
 * NULL text into empty strings, GUID text into Guid values and the "A" flag into a true boolean;
 * writers do the reverse through named parameters. Inserts return the new localid and also write
 * it into the passed object, while updates and deletes return the affected row count.
 */
using MarkerDatabase.Models;
using System;
using System.Data.SQLite;
using System.Security.Principal;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;

namespace MarkerDatabase
{
	/// <summary>
	/// SQLite Database for local processing subory, trasa, marker, subory markera, parametre, users
	/// </summary>
	public static class LocalData
	{
		/// <summary>
		/// Create SQLite Database if no exist
		/// </summary>
		/// <param name="overwrite">put allow allway create new database, yes you overwrite database.db3</param>
		public static void CreateDB(bool overwrite)
		{
			//Path of database file
			var dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "database.db3");
			// Every other method in this class connects through App.dbPath, and in this class only
			// this line assigns it, so CreateDB must run before any read or write here.
			App.dbPath = dir;

			// Both branches open their own connection and close it before returning; none is kept
			// for later calls.
			SQLiteConnection connection;
			//Create database and all tables
			if(!System.IO.File.Exists(App.dbPath) | overwrite)
			{
				//Create SQLIte Database
				SQLiteConnection.CreateFile(App.dbPath);

				// This branch runs when the file is missing or overwrite is true. The single |
				// evaluates both operands, so the existence check runs even when overwrite is set.
				// CreateFile leaves an empty database at the path, and every table is then built
				// on this new connection.
				connection = new SQLiteConnection("Data Source=" + App.dbPath);
				connection.Open();

				// No table declares a foreign key, so the order of these six calls does not
				// matter. Each runs one CREATE TABLE statement. In all of them except
				// CreateTableUsers, a failure escapes CreateDB and the later tables are not
				// created.
				CreateTableTrasy(connection);
				CreateTableMarkre(connection);
				CreateTableParametre(connection);
				CreateTableUsers(connection);
				CreateTableSubory(connection);
				CreateTableProjekty(connection);

				connection.Close();
			}
			else
			{
				// With an existing file the schema is extended rather than rebuilt. Both update
				// methods try to add columns and swallow the error when a column is already there,
				// so repeating this on each start changes nothing after the first success.
				connection = new SQLiteConnection("Data Source=" + App.dbPath);
				connection.Open();
				// Its password move reads and writes the users table through connections of its
				// own while this connection stays open.
				UpdateTableUsers(connection);
				UpdateTableProjects(connection);
				connection.Close();
			}
		}

		/// <summary>
		/// Create SQLite table trasy
		/// </summary>
		/// <param name="connection">SQLite connection</param>
		private static void CreateTableTrasy(SQLiteConnection connection)
		{
			// localid INTEGER PRIMARY KEY makes localid the table's rowid, so last_insert_rowid
			// returns it after an insert. The separate id column is never generated here. tuid and
			// puid hold GUIDs as text, selected holds the "A" flag, and mca, mcr, mcg and mcb hold
			// the alpha, red, green and blue channels of the map color.
			string sql = "CREATE TABLE [trasy] (localid INTEGER PRIMARY KEY, [localowner] nvarchar(64) not null, id INTEGER not null, [tracename] [nvarchar](256) NOT NULL, [description][nvarchar](1024) NOT NULL, [readers] [nvarchar] (1024) NULL,[editors] [nvarchar] (256) NULL, [linetype] [nvarchar] (32) NULL, [modifiedby] [nvarchar] (64) NULL, [lastmodify] [datetime] NULL,[lineadmin] [nvarchar] (64) NULL, [adminemail] [nvarchar] (64) NULL, [depth] [nvarchar] (32) NULL, [material] [nvarchar] (32) NULL,[diameter] [nvarchar] (32) NULL, [pressure] [nvarchar] (32) NULL, [cabletype] [nvarchar] (32) NULL, [cablescount] [nvarchar] (32) NULL,[tuid] [nvarchar] (64) NULL,[puid] [nvarchar] (64) NULL,[selected] [nvarchar] (1) NULL,[mca] [int] NULL,[mcr] [int] NULL,[mcg] [int] NULL,[mcb] [int] NULL);";
			using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				// The returned count is not used; a schema error surfaces as an exception from
				// ExecuteNonQuery.
				var res = command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Create SQLite table markery
		/// </summary>
		/// <param name="connection">SQLite connection</param>
		private static void CreateTableMarkre(SQLiteConnection connection)
		{
			// localtrasaid links a marker to the localid of its route row, and GetMarkery,
			// MarkersCount and DeleteMarkers filter on it; trasaid and trasa are separate route
			// values. muid is the marker's GUID as text and is compared with subor.prepojid for
			// the file count. depth is numeric decimal(5,2), while the route's depth column is
			// text.
			string sql = "CREATE TABLE [markery] (localid INTEGER PRIMARY KEY, id INTEGER not null, [localtrasaid] [int] NOT NULL,[trasaid] [int] NOT NULL, [trasa] [nvarchar] (256) NOT NULL, [rownumber] [nvarchar] (4) NOT NULL, [markerid] [nvarchar] (16) NULL,[markerdesc] [nvarchar] (64) NULL, [gpsdlzka] [nvarchar] (16) NULL, [gpssirka] [nvarchar] (16) NULL,[advancedtext] [nvarchar] (256) NULL, [lastmodify] [datetime] NULL,[muid] [nvarchar] (64) NULL,[tuid] [nvarchar] (64) NULL,[depth] decimal (5,2) null, [depth2] [nvarchar] (2) null);";
			using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				var res = command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Create SQLite table subory
		/// </summary>
		/// <param name="connection">SQLite connection</param>
		private static void CreateTableSubory(SQLiteConnection connection)
		{
			// prepojid holds the GUID text of the route (tuid) or the marker (muid) that a file
			// record belongs to, and the count joins group on it. The subor column holds the file
			// name, which is read back into Subor.fileName.
			string sql = "CREATE TABLE [subor] (localid INTEGER PRIMARY KEY, id INTEGER not null, [prepoj] nvarchar (32) not null, [prepojid] [nvarchar] (64) null, [popis] nvarchar(1024) not null, [subor] nvarchar(256) not null, [zmena] datetime null);";
			using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				var res = command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Create SQLite table projekty
		/// </summary>
		/// <param name="connection">SQLite connection</param>
		private static void CreateTableProjekty(SQLiteConnection connection)
		{
            // puid is the project GUID as text that GetProjekt matches on, admin is compared with
            // the signed-in user's email in GetProjekty, and expanded holds "A" for an expanded
            // project. Because lastmodify is in this statement, UpdateTableProjects only has to
            // add it to an existing file that lacks it.
            string sql = "CREATE TABLE [projekt] (localid INTEGER PRIMARY KEY, id INTEGER not null, [puid] [nvarchar] (64) null, [name] nvarchar(64) not null, [desc] nvarchar(1024) not null,[admin] nvarchar(64) not null, [lastmodify] [datetime] NULL,[expanded] [nvarchar] (1) NULL);";
            using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				var res = command.ExecuteNonQuery();
			}
		}

		#region Projekty
		/// <summary>
		/// Lists the projects whose admin column equals the signed-in user's email, in the order
		/// SQLite returns them. With no user set it returns an empty list and never opens the
		/// database. An error during the query stops the loop, and the projects read up to that
		/// point are returned.
		/// </summary>
		public static List<Models.Project> GetProjekty()
        {
            List<Models.Project> ps = new List<Models.Project>();

            //if not exist user for login, no load data
            if (App.VmParametre.User == null) 
				return ps;

            SQLiteConnection connection;
            using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
            {

                // Open is inside the using but outside the try, so a failure to open skips the
                // empty catch and propagates to the caller; the using still disposes the
                // connection.
                connection.Open();

                try
                {
                    string sql = "select localid,id,puid,name,desc,admin,expanded " +
                                 " from projekt where admin=@admin";
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;

                        SQLiteParameter _admin = new SQLiteParameter("@admin", System.Data.DbType.String);
                        // The filter value comes from App.VmParametre.User, which the check above
                        // has confirmed is not null.
                        _admin.Value = App.VmParametre.User.email;
                        command.Parameters.Add(_admin);

                        SQLiteDataReader reader = command.ExecuteReader();
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                Project p = new Project();
                                p.localid = reader.GetInt32(0);
                                p.id = reader.GetInt32(1);

                                var puid1 = !reader.IsDBNull(2) ? reader.GetString(2) : "";
                                // A NULL or malformed puid gives TryParse a string it cannot
                                // parse, so p.puid keeps the value Project's constructor gave it.
                                if (Guid.TryParse(puid1, out Guid puid))
                                    p.puid = puid;

                                p.name = !reader.IsDBNull(3) ? reader.GetString(3) : "";
                                p.desc = !reader.IsDBNull(4) ? reader.GetString(4) : "";
                                p.admin = !reader.IsDBNull(5) ? reader.GetString(5) : "";

                                var exp = !reader.IsDBNull(6) ? reader.GetString(6) : "";
                                // Only the exact text "A" counts as expanded; NULL, the empty
                                // string or any other text leave IsExpanded unchanged.
                                // UpdateProjekt writes "A" or "" to match this.
                                if (exp == "A")
                                    p.IsExpanded = true;

                                ps.Add(p);
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // The finally closes the connection even when reading throws, before the using
                    // disposes it.
                    connection.Close();
                }
            }

            return ps;
        }
        /// <summary>
        /// Looks up one project by its GUID text. When no row matches or the query throws, the
        /// empty Project created below is returned. If several rows share the puid, the last one
        /// read wins, because each row replaces p.
        /// </summary>
        public static Project GetProjekt(Guid puid)
		{
            Project p = new Project { };
            SQLiteConnection connection;

            using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{
				connection.Open();

				try
				{
					string sql = "select localid,id,puid,name,desc,admin,expanded "+
								 " from projekt where puid=@puid";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteParameter _puid = new SQLiteParameter("@puid", System.Data.DbType.String);
						// Guid.ToString gives the lowercase hyphenated form, the same form the
						// insert and update methods store, so the text comparison in the WHERE
						// clause can match.
						_puid.Value = puid.ToString();
						command.Parameters.Add(_puid);

						SQLiteDataReader reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							while (reader.Read())
							{
								Project item = new Project();
								item.localid = reader.GetInt32(0);
								item.id = reader.GetInt32(1);
                                        
								// A NULL puid column becomes the empty string, which TryParse
								// rejects, leaving item.puid at its default.
								if(Guid.TryParse(!reader.IsDBNull(2) ? reader.GetString(2) : "", out Guid puid1))
									item.puid = puid1;
								item.name=!reader.IsDBNull(3) ? reader.GetString(3) : "";
								item.desc = !reader.IsDBNull(4) ? reader.GetString(4) : "";
								item.admin = !reader.IsDBNull(5) ? reader.GetString(5) : "";
							 
								var exp = !reader.IsDBNull(6) ? reader.GetString(6) : "";
								if(exp == "A")
									item.IsExpanded = true;

								p = item;
							}
						}
					}
				}
				catch (Exception)
				{
					
				}
				finally
				{
					connection.Close();
				}
			}

			return p;
		}
		/// <summary>
		/// Adds a project row and returns the generated localid, also storing it in item.localid so
		/// the caller's object points at the new row. expanded is not inserted, so a new project
		/// starts with NULL there, which GetProjekty reads as not expanded. On any error a message
		/// box names the method and 0 is returned.
		/// </summary>
		public static long InsertProjekt(Project item)
		{
			//local id 
			long res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				// The SELECT runs after the insert on the same connection, and last_insert_rowid
				// is kept per connection. Because it has a FROM clause it yields one row per table
				// row, each carrying the same value, and ExecuteScalar takes the first.
				string sql = "insert into projekt (id,puid,name,desc,admin) values (@id,@puid,@name,@desc,@admin); SELECT last_insert_rowid() FROM projekt ";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _puid = new SQLiteParameter("@puid", System.Data.DbType.String);
					// The GUID is stored as text in its lowercase hyphenated form, which
					// GetProjekt later compares against.
					_puid.Value = item.puid.ToString();
					command.Parameters.Add(_puid);

					SQLiteParameter _name = new SQLiteParameter("@name", System.Data.DbType.String);
					_name.Value = item.name;
					command.Parameters.Add(_name);

					SQLiteParameter _desc = new SQLiteParameter("@desc", System.Data.DbType.String);
					_desc.Value = item.desc;
					command.Parameters.Add(_desc);

					SQLiteParameter _admin = new SQLiteParameter("@admin", System.Data.DbType.String);
					_admin.Value = item.admin;
					command.Parameters.Add(_admin);

					SQLiteParameter _lastmodify = new SQLiteParameter("@lastmodify", System.Data.DbType.DateTime);
					_lastmodify.Value = item.lastmodify;
					command.Parameters.Add(_lastmodify);

					// SQLite returns the rowid as a 64-bit integer, which is why the result is
					// cast to long; the value is also written into the caller's object.
					res = (long)command.ExecuteScalar();
					item.localid = res;
				}

				connection.Close();

				return res;
			}
			catch (Exception ex)
			{
				var _info = String.Format("InsertProject: {0}", ex.Message);
				MessageBox.Show(_info, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				// Generated rowids start at 1, so 0 cannot be a real localid and marks the
				// failure.
				return 0;
			}
			finally
			{
				// Dispose runs on success and on error; on success the connection has already been
				// closed above.
				if (connection != null)
					connection.Dispose();
			}
		}
        /// <summary>
        /// Rewrites the listed columns of the row whose localid equals item.localid and returns the
        /// number of rows changed, 1 for a match and 0 for none. An error also returns 0, and
        /// unlike the insert it shows no message.
        /// </summary>
        public static long UpdateProjekt(Project item)
        {
            int res;

            SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
            try
            {
                connection.Open();

                string sql = "update projekt set id=@id,puid=@puid,name=@name,desc=@desc,admin=@admin," +
                             "expanded=@expanded where  localid=@localid";
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					// localid is the only match key; the id and puid values below are written over
					// the row's stored ones, not used to find it.
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _puid = new SQLiteParameter("@puid", System.Data.DbType.String);
					_puid.Value = item.puid.ToString();
					command.Parameters.Add(_puid);

					SQLiteParameter _name = new SQLiteParameter("@name", System.Data.DbType.String);
					_name.Value = item.name;
					command.Parameters.Add(_name);

					SQLiteParameter _desc = new SQLiteParameter("@desc", System.Data.DbType.String);
					_desc.Value = item.desc;
					command.Parameters.Add(_desc);

					SQLiteParameter _admin = new SQLiteParameter("@admin", System.Data.DbType.String);
					_admin.Value = item.admin;
					command.Parameters.Add(_admin);

					SQLiteParameter _expanded = new SQLiteParameter("@expanded", System.Data.DbType.String);
					// IsExpanded is stored as the one-letter flag: true becomes "A" and false the
					// empty string, which the readers treat as not expanded.
					if (item.IsExpanded)
						_expanded.Value = "A";
					else
						_expanded.Value = "";
					command.Parameters.Add(_expanded);

					SQLiteParameter _lastmodify = new SQLiteParameter("@lastmodify", System.Data.DbType.DateTime);
					_lastmodify.Value = item.lastmodify;
					command.Parameters.Add(_lastmodify);
					res = command.ExecuteNonQuery();
                }

                connection.Close();

                return res;
            }
            catch (Exception)
            {
                // A failure returns the same 0 as an update that matched no row.
                return 0;
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }
        /// <summary>
        /// Removes the project row with item.localid and returns the number deleted. Routes whose
        /// puid points at this project remain in trasy; this method deletes from projekt only.
        /// </summary>
        public static int DeleteProjekt(Project item)
        {
            int res;

            SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
            try
            {
                connection.Open();

                string sql = "delete from projekt where localid=@localid";
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);
                    // ExecuteNonQuery gives the number of rows deleted, 1 for a matching localid
                    // and 0 otherwise.
                    res = command.ExecuteNonQuery();
                }

                connection.Close();

                return res;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }
    #endregion

		#region Subory 
		/// <summary>
		/// Counts the file records attached to prepojid under exactly this file name, so a result
		/// above 0 means a record with that name is already attached. Both the GUID text and the
		/// name are compared as exact text. Any error returns -1, which keeps a failure apart from
		/// a real count of 0.
		/// </summary>
		public static long SuboryCount(Guid prepojid,string filename)
		{
			long count;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "select count(*) from subor where prepojid=@prepojid and subor=@filename";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _prepojid = new SQLiteParameter("@prepojid", System.Data.DbType.String);
					// The GUID is bound in the same text form InsertSubor stores, so the
					// comparison can match.
					_prepojid.Value = prepojid.ToString();
					command.Parameters.Add(_prepojid);

					SQLiteParameter _filename = new SQLiteParameter("@filename", System.Data.DbType.String);
					_filename.Value = filename;
					command.Parameters.Add(_filename);

					var res = command.ExecuteScalar();
					// count(*) always yields one row, and SQLite returns it as a 64-bit integer,
					// hence the cast to long.
					count = (long)res;
				}

				connection.Close();

				return count;
			}
			catch (Exception)
			{
				// -1 tells the caller the count could not be taken, as opposed to no matching
				// files.
				return -1;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Get SQLite file for Trasa or Marker 
		/// </summary>
		/// <param name="prepojid">identifikety of Trasa or Marker</param>
		/// <returns>List od Subor</returns>
		public static List<Subor> GetSubory(string prepojid)
		{
			// Unlike SuboryCount, prepojid arrives as a string and is bound unchanged, so it
			// matches only rows whose stored text is identical, such as the output of
			// Guid.ToString.
			List<Subor> ss = new List<Subor>();

			SQLiteConnection connection;
			using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{

				// As in the other readers, a failure to open propagates to the caller, while
				// errors while reading leave the records gathered so far.
				connection.Open();

				try
				{
					string sql = "select localid,id,prepoj,prepojid,popis,subor,zmena " +
								 " from subor where prepojid=@prepojid";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteParameter _prepojid = new SQLiteParameter("@prepojid", System.Data.DbType.String);
						_prepojid.Value = prepojid;
						command.Parameters.Add(_prepojid);

						SQLiteDataReader reader = command.ExecuteReader();
						// The empty-result case skips the loop and returns the empty list created
						// above.
						if (reader.HasRows)
						{
							Subor s;

							while (reader.Read())
							{
								s = new Subor();
								s.localid = reader.GetInt32(0);
								s.id = reader.GetInt32(1);
								// prepoj is read with no NULL check because the schema declares it
								// NOT NULL.
								s.prepoj = reader.GetString(2);

								var pid = !reader.IsDBNull(3) ? reader.GetString(3) : "";
								if (System.Guid.TryParse(pid, out Guid pguid))
									s.prepojid = pguid;

								s.popis = !reader.IsDBNull(4) ? reader.GetString(4) : "";
								s.fileName= !reader.IsDBNull(5) ? reader.GetString(5) : "";
								// A NULL zmena leaves s.zmena at the default from Subor's
								// constructor.
								if (!reader.IsDBNull(6))
									s.zmena = reader.GetDateTime(6);

								ss.Add(s);
							}
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					connection.Close();
				}
			}

			return ss;
		}

		/// <summary>
		/// Insert SQLite file
		/// </summary>
		/// <param name="item">Subor</param>
		/// <returns>LocalID from database</returns>
		public static long InsertSubor(Subor item)
		{
			//local id 
			long res;

			// Returns the new localid and writes it into item.localid; on error it shows a message
			// box naming InsertSubor and returns 0.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "insert into subor (id,prepoj,prepojid,popis,subor,zmena) values (@id,@prepoj,@prepojid,@popis,@subor,@zmena); SELECT last_insert_rowid() FROM subor ";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _prepoj = new SQLiteParameter("@prepoj", System.Data.DbType.String);
					_prepoj.Value = item.prepoj;
					command.Parameters.Add(_prepoj);

					SQLiteParameter _prepojid = new SQLiteParameter("@prepojid", System.Data.DbType.String);
					// prepojid is stored as GUID text so the count joins in GetTrasy and the
					// marker readers can compare it with tuid or muid text.
					_prepojid.Value = item.prepojid.ToString();
					command.Parameters.Add(_prepojid);

					SQLiteParameter _popis = new SQLiteParameter("@popis", System.Data.DbType.String);
					_popis.Value = item.popis;
					command.Parameters.Add(_popis);

					SQLiteParameter _subor = new SQLiteParameter("@subor", System.Data.DbType.String);
					_subor.Value = item.fileName;
					command.Parameters.Add(_subor);

					SQLiteParameter _zmena = new SQLiteParameter("@zmena", System.Data.DbType.DateTime);
					// zmena is bound as a DateTime; GetSubory reads it back with GetDateTime when
					// the column is not NULL.
					_zmena.Value = item.zmena;
					command.Parameters.Add(_zmena);

					res = (long)command.ExecuteScalar();
					// The generated rowid is also copied into the caller's object, so a later
					// UpdateSubor or DeleteSubor on the same object finds this row.
					item.localid = res;
				}

				connection.Close();

				return res;
			}
			catch (Exception ex)
			{
				var _info = String.Format("InsertSubor: {0}", ex.Message);
				MessageBox.Show(_info, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Update row in SQLite table Subory
		/// </summary>
		/// <param name="item">Subor</param>
		/// <returns>if 1 was update, if 0 nothing was updated</returns>
		public static long UpdateSubor(Subor item)
		{
			// Replaces every column of the row with item.localid, including prepojid, so an update
			// can also move the record to another route or marker. It returns the rows changed, or
			// 0 when nothing matched or an error occurred.
			int res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "update subor set id=@id,prepoj=@prepoj,prepojid=@prepojid,popis=@popis,subor=@subor,zmena=@zmena where  localid=@localid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _prepoj = new SQLiteParameter("@prepoj", System.Data.DbType.String);
					_prepoj.Value = item.prepoj;
					command.Parameters.Add(_prepoj);

					SQLiteParameter _prepojid = new SQLiteParameter("@prepojid", System.Data.DbType.String);
					_prepojid.Value = item.prepojid.ToString();
					command.Parameters.Add(_prepojid);

					SQLiteParameter _popis = new SQLiteParameter("@popis", System.Data.DbType.String);
					_popis.Value = item.popis;
					command.Parameters.Add(_popis);

					SQLiteParameter _subor = new SQLiteParameter("@subor", System.Data.DbType.String);
					_subor.Value = item.fileName;
					command.Parameters.Add(_subor);

					SQLiteParameter _zmena = new SQLiteParameter("@zmena", System.Data.DbType.DateTime);
					_zmena.Value = item.zmena;
					command.Parameters.Add(_zmena);

					// 1 means the row with this localid was rewritten; 0 means no row has that
					// localid.
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}
        
		/// <summary>
		/// Remove Subor
		/// </summary>
		/// <param name="item">Subor</param>
		/// <returns>if 1 delete was with success, if 0 something was wrong</returns>
		public static int DeleteSubor(Subor item)
		{
			// Deletes one file record by localid. The count is 1 on a match and 0 when nothing
			// matched or the delete failed.
			int res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "delete from subor where localid=@localid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);
					// Only the database row is removed; this method touches no file on disk.
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Remove all Subory form Trasa or Maker
		/// </summary>
		/// <param name="prepojid">identifikety of Trasa or Marker</param>
		/// <returns>if equal or higher is ok, else was somthing worng</returns>
		public static int DeleteSubory(Guid prepojid)
		{
			// Removes every file record attached to one route or marker and returns how many went.
			// A route or marker without files returns 0, the same value an error gives.
			int res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "delete from subor where prepojid=@prepojid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _prepojid = new SQLiteParameter("@prepojid", System.Data.DbType.String);
					_prepojid.Value = prepojid;
					command.Parameters.Add(_prepojid);
					// The returned count is the number of subor rows deleted, which can be above
					// 1.
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}
		#endregion

		#region Trasy
		/// <summary>
		/// Get collecton of TrasaLocal from SQLite DB
		/// </summary>
		/// <returns>List of TrasaLocal</returns>
		public static List<TrasaLocal> GetTrasy()
		{
			//Collection for trasy
			var trasy = new List<TrasaLocal>();

			//if not exist user for login, no load data
			if (App.VmParametre.User == null)
				return trasy;

			// Only routes whose localowner equals the signed-in user's email are read; the early
			// return above covers the case with no user.
			using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{

				connection.Open();

				try
				{
					// The left join adds subcount, the number of subor rows whose prepojid equals
					// the route's tuid text; a route with no files gets NULL there. The
					// GetXxx(index) calls below depend on the position of each column in this
					// list, with subcount at 19 between tuid and puid, so adding a column means
					// renumbering every later index.
					string sql = "select localid,localowner,id,tracename,description,readers,editors,linetype,modifiedby,lastmodify," +
								 "lineadmin,adminemail,depth,material,diameter,pressure,cabletype,cablescount,tuid,subcount,puid,selected," +
								 "mca,mcr,mcg,mcb " +
								 " from trasy " +					
								 " left join (select prepojid,count(*) as subcount  from subor group by prepojid) as subory on tuid=subory.prepojid"+
								 " where localowner=@localowner";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteParameter _localowner = new SQLiteParameter("@localowner", System.Data.DbType.String);
						// localowner is filled with the signed-in user's email, so each user sees
						// only the routes stored under that email.
						_localowner.Value = App.VmParametre.User.email;
						command.Parameters.Add(_localowner);

						SQLiteDataReader reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							Models.TrasaLocal item;

							while (reader.Read())
							{
								item = new Models.TrasaLocal();
								item.localid = reader.GetInt32(0);
								item.localowner = reader.GetString(1);
								item.id = reader.GetInt32(2);
								// localowner, tracename and description are read with no NULL
								// check because the schema declares them NOT NULL.
								item.tracename = reader.GetString(3);
								item.description = reader.GetString(4);
								item.readers = !reader.IsDBNull(5) ? reader.GetString(5) : "";
								item.editors = !reader.IsDBNull(6) ? reader.GetString(6) : "";
								item.linetype = !reader.IsDBNull(7) ? reader.GetString(7) : "";
								item.modifiedby = !reader.IsDBNull(8) ? reader.GetString(8) : "";
								//lastmodify local to UTC
								if (!reader.IsDBNull(9))
								{
									var _lastmodify = reader.GetDateTime(9);
									// The stored value is rebuilt to whole seconds, marked as
									// local time and then converted to UTC. For example, a stored
									// 12:30:45.500 becomes 12:30:45 local, and on a machine at
									// UTC+02:00 that is 10:30:45 UTC; the milliseconds are
									// dropped.
									item.lastmodify = new DateTime(_lastmodify.Year, _lastmodify.Month, _lastmodify.Day, _lastmodify.Hour, _lastmodify.Minute, _lastmodify.Second, DateTimeKind.Local).ToUniversalTime();
								}
								item.lineadmin= !reader.IsDBNull(10) ? reader.GetString(10) : "";
								item.adminemail= !reader.IsDBNull(11) ? reader.GetString(11) : "";
								item.depth= !reader.IsDBNull(12) ? reader.GetString(12) : "";
								item.material= !reader.IsDBNull(13) ? reader.GetString(13) : "";
								item.diameter= !reader.IsDBNull(14) ? reader.GetString(14) : "";
								item.pressure= !reader.IsDBNull(15) ? reader.GetString(15) : "";
								item.cabletype= !reader.IsDBNull(16) ? reader.GetString(16) : "";
								item.cablescount= !reader.IsDBNull(17) ? reader.GetString(17) : "";

								// tuid is the route's GUID as text; it is the key that the file
								// count joins on and that markers carry in their own tuid column.
								var tuid= !reader.IsDBNull(18) ? reader.GetString(18) : "";
								if (Guid.TryParse(tuid, out Guid tuid1))
									item.tuid=tuid1;

								// subcount is NULL when the join found no file for this tuid; 0 is
								// used in that case.
								item.subcount = !reader.IsDBNull(19) ? reader.GetInt32(19) : 0;

                                var puid = !reader.IsDBNull(20) ? reader.GetString(20) : "";
                                if (Guid.TryParse(puid, out Guid puid1))
                                    item.puid = puid1;

                                // Only the exact text "A" marks the route as selected; InsertTrasa
                                // and UpdateTrasa write "A" or "".
                                var selected = !reader.IsDBNull(21) ? reader.GetString(21) : "";
                                if (selected == "A")
                                    item.IsSelected = true;

                                //mapcolor
                                int ma = !reader.IsDBNull(22) ? reader.GetInt32(22) : 0;
                                int mr = !reader.IsDBNull(23) ? reader.GetInt32(23) : 0;
                                int mg = !reader.IsDBNull(24) ? reader.GetInt32(24) : 0;
                                int mb = !reader.IsDBNull(25) ? reader.GetInt32(25) : 0;

                                // A color is built only when some channel is non-zero, so a stored
                                // color with all four channels at zero, or all four NULL, reads
                                // back as null. For example, stored values 255, 0, 128, 0 give an
                                // opaque color with red 0, green 128 and blue 0.
                                if (ma != 0 || mr != 0 || mg != 0 || mb != 0)
                                    item.mapColor = Color.FromArgb((byte)ma, (byte)mr, (byte)mg, (byte)mb);
                                else
                                    item.mapColor = null;

                                // When an error occurs during reading, the routes added before it
                                // are still returned.
                                trasy.Add(item);
							}
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					connection.Close();
				}
			}

			return trasy;
		}

		/// <summary>
		/// Insert new row to SQLite Database for Trasa
		/// </summary>
		/// <param name="item">TrasaLocal</param>
		/// <returns>LocalID from database</returns>
		public static long InsertTrasa(TrasaLocal item)
		{
			//local id 
			long res;

			// Inserts a route with every column except localid, returns the new localid and copies
			// it into item.localid. An error shows a message box naming InsertTrasa and returns 0.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "insert into trasy (id,localowner,tracename,description,readers,editors,linetype,modifiedby,lastmodify," +
					  "lineadmin,adminemail,depth,material,diameter,pressure,cabletype,cablescount,tuid,puid,selected," +
								 "mca,mcr,mcg,mcb " +
							 ") values (@id,@localowner,@tracename,@description,@readers,@editors,@linetype,@modifiedby,@lastmodify,@lineadmin,@adminemail,@depth,@material,@diameter,@pressure,@cabletype,@cablescount,@tuid,@puid,@selected,@mca,@mcr,@mcg,@mcb); SELECT last_insert_rowid() FROM trasy ";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _localowner = new SQLiteParameter("@localowner", System.Data.DbType.String);
					_localowner.Value = item.localowner;
					command.Parameters.Add(_localowner);

					SQLiteParameter _tracename = new SQLiteParameter("@tracename", System.Data.DbType.String);
					_tracename.Value = item.tracename;
					command.Parameters.Add(_tracename);

					SQLiteParameter _description = new SQLiteParameter("@description", System.Data.DbType.String);
					_description.Value = item.description;
					command.Parameters.Add(_description);

					SQLiteParameter _readers = new SQLiteParameter("@readers", System.Data.DbType.String);
					_readers.Value = item.readers;
					command.Parameters.Add(_readers);

					SQLiteParameter _editors = new SQLiteParameter("@editors", System.Data.DbType.String);
					_editors.Value = item.editors;
					command.Parameters.Add(_editors);

					SQLiteParameter _linetype = new SQLiteParameter("@linetype", System.Data.DbType.String);
					_linetype.Value = item.linetype;
					command.Parameters.Add(_linetype);

					SQLiteParameter _modifiedby = new SQLiteParameter("@modifiedby", System.Data.DbType.String);
					_modifiedby.Value = item.modifiedby;
					command.Parameters.Add(_modifiedby);

					SQLiteParameter _lastmodify = new SQLiteParameter("@lastmodify", System.Data.DbType.DateTime);
					_lastmodify.Value = item.lastmodify;
					command.Parameters.Add(_lastmodify);

					SQLiteParameter _lineadmin = new SQLiteParameter("@lineadmin", System.Data.DbType.String);
					_lineadmin.Value = item.lineadmin;
					command.Parameters.Add(_lineadmin);

					SQLiteParameter _adminemail = new SQLiteParameter("@adminemail", System.Data.DbType.String);
					_adminemail.Value = item.adminemail;
					command.Parameters.Add(_adminemail);

					SQLiteParameter _depth = new SQLiteParameter("@depth", System.Data.DbType.String);
					_depth.Value = item.depth;
					command.Parameters.Add(_depth);

					SQLiteParameter _material = new SQLiteParameter("@material", System.Data.DbType.String);
					_material.Value = item.material;
					command.Parameters.Add(_material);

					SQLiteParameter _diameter = new SQLiteParameter("@diameter", System.Data.DbType.String);
					_diameter.Value = item.diameter;
					command.Parameters.Add(_diameter);

					SQLiteParameter _pressure = new SQLiteParameter("@pressure", System.Data.DbType.String);
					_pressure.Value = item.pressure;
					command.Parameters.Add(_pressure);

					SQLiteParameter _cabletype = new SQLiteParameter("@cabletype", System.Data.DbType.String);
					_cabletype.Value = item.cabletype;
					command.Parameters.Add(_cabletype);

					SQLiteParameter _cablescount = new SQLiteParameter("@cablescount", System.Data.DbType.String);
					_cablescount.Value = item.cablescount;
					command.Parameters.Add(_cablescount);

					SQLiteParameter _tuid = new SQLiteParameter("@tuid", System.Data.DbType.String);
					// tuid and puid go in as lowercase hyphenated GUID text, which GetTrasy parses
					// back and the file-count join compares.
					_tuid.Value = item.tuid.ToString();
					command.Parameters.Add(_tuid);

                    SQLiteParameter _puid = new SQLiteParameter("@puid", System.Data.DbType.String);
                    _puid.Value = item.puid.ToString();
                    command.Parameters.Add(_puid);

                    SQLiteParameter _selected = new SQLiteParameter("@selected", System.Data.DbType.String);
                    // IsSelected is stored as the flag "A" for true and an empty string for false.
                    if (item.IsSelected)
                        _selected.Value = "A";
                    else
                        _selected.Value = "";
                    command.Parameters.Add(_selected);

                    //MapColor
                    SQLiteParameter _mca = new SQLiteParameter("@mca", System.Data.DbType.Byte);
                    SQLiteParameter _mcr = new SQLiteParameter("@mcr", System.Data.DbType.Byte);
                    SQLiteParameter _mcg = new SQLiteParameter("@mcg", System.Data.DbType.Byte);
                    SQLiteParameter _mcb = new SQLiteParameter("@mcb", System.Data.DbType.Byte);
                    // Without a map color the four parameters are added with no value, so the
                    // channel columns get no color and GetTrasy reads that back as null. With a
                    // color, each channel goes in as a byte, for example A=255, R=0, G=128, B=0.
                    if (item.mapColor != null)
                    {
                        _mca.Value = item.mapColor.Value.A;
                        _mcr.Value = item.mapColor.Value.R;
                        _mcg.Value = item.mapColor.Value.G;
                        _mcb.Value = item.mapColor.Value.B;
                    }
                    command.Parameters.Add(_mca);
                    command.Parameters.Add(_mcr);
                    command.Parameters.Add(_mcg);
                    command.Parameters.Add(_mcb);

                    // The SELECT of last_insert_rowid gives the rowid just generated on this
                    // connection; it is copied into item.localid.
                    res = (long)command.ExecuteScalar();
					item.localid = res;
				}

				connection.Close();

				return res;
			}
			catch (Exception ex)
			{
				var _info = String.Format("InsertTrasa: {0}", ex.Message);
				MessageBox.Show(_info, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Update row in SQLite table Trasa
		/// </summary>
		/// <param name="item">TrasaLocal</param>
		/// <returns>if 1 was update, if 0 nothing was updated</returns>
		public static long UpdateTrasa(TrasaLocal item)
		{
			int res;

			// Writes the listed columns of the route with item.localid. localowner and puid are
			// not in the set list, so an update keeps the owner and project link the row already
			// had. It returns the rows changed, or 0 when nothing matched or an error occurred.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "update trasy set id=@id,tracename=@tracename,description=@description,readers=@readers,editors=@editors,linetype=@linetype,"+
								 "modifiedby=@modifiedby,lastmodify=@lastmodify,lineadmin=@lineadmin,adminemail=@adminemail,depth=@depth,"+
								 "material=@material,diameter=@diameter,pressure=@pressure,cabletype=@cabletype,cablescount=@cablescount,"+
								 "tuid=@tuid,selected=@selected,mca=@mca,mcr=@mcr,mcg=@mcg,mcb=@mcb where localid=@localid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _tracename = new SQLiteParameter("@tracename", System.Data.DbType.String);
					_tracename.Value = item.tracename;
					command.Parameters.Add(_tracename);

					SQLiteParameter _description = new SQLiteParameter("@description", System.Data.DbType.String);
					_description.Value = item.description;
					command.Parameters.Add(_description);

					SQLiteParameter _readers = new SQLiteParameter("@readers", System.Data.DbType.String);
					_readers.Value = item.readers;
					command.Parameters.Add(_readers);

					SQLiteParameter _editors = new SQLiteParameter("@editors", System.Data.DbType.String);
					_editors.Value = item.editors;
					command.Parameters.Add(_editors);

					SQLiteParameter _linetype = new SQLiteParameter("@linetype", System.Data.DbType.String);
					_linetype.Value = item.linetype;
					command.Parameters.Add(_linetype);

					SQLiteParameter _modifiedby = new SQLiteParameter("@modifiedby", System.Data.DbType.String);
					_modifiedby.Value = item.modifiedby;
					command.Parameters.Add(_modifiedby);

					SQLiteParameter _lastmodify = new SQLiteParameter("@lastmodify", System.Data.DbType.DateTime);
					_lastmodify.Value = item.lastmodify;
					command.Parameters.Add(_lastmodify);

					SQLiteParameter _lineadmin = new SQLiteParameter("@lineadmin", System.Data.DbType.String);
					_lineadmin.Value = item.lineadmin;
					command.Parameters.Add(_lineadmin);

					SQLiteParameter _adminemail = new SQLiteParameter("@adminemail", System.Data.DbType.String);
					_adminemail.Value = item.adminemail;
					command.Parameters.Add(_adminemail);

					SQLiteParameter _depth = new SQLiteParameter("@depth", System.Data.DbType.String);
					_depth.Value = item.depth;
					command.Parameters.Add(_depth);

					SQLiteParameter _material = new SQLiteParameter("@material", System.Data.DbType.String);
					_material.Value = item.material;
					command.Parameters.Add(_material);

					SQLiteParameter _diameter = new SQLiteParameter("@diameter", System.Data.DbType.String);
					_diameter.Value = item.diameter;
					command.Parameters.Add(_diameter);

					SQLiteParameter _pressure = new SQLiteParameter("@pressure", System.Data.DbType.String);
					_pressure.Value = item.pressure;
					command.Parameters.Add(_pressure);

					SQLiteParameter _cabletype = new SQLiteParameter("@cabletype", System.Data.DbType.String);
					_cabletype.Value = item.cabletype;
					command.Parameters.Add(_cabletype);

					SQLiteParameter _cablescount = new SQLiteParameter("@cablescount", System.Data.DbType.String);
					_cablescount.Value = item.cablescount;
					command.Parameters.Add(_cablescount);

					SQLiteParameter _tuid = new SQLiteParameter("@tuid", System.Data.DbType.String);
					_tuid.Value = item.tuid.ToString();
					command.Parameters.Add(_tuid);

					SQLiteParameter _selected = new SQLiteParameter("@selected", System.Data.DbType.String);
					if (item.IsSelected)
						_selected.Value = "A";
					else
						_selected.Value = "";
					command.Parameters.Add(_selected);

                    //MapColor
                    SQLiteParameter _mca = new SQLiteParameter("@mca", System.Data.DbType.Byte);
                    SQLiteParameter _mcr = new SQLiteParameter("@mcr", System.Data.DbType.Byte);
                    SQLiteParameter _mcg = new SQLiteParameter("@mcg", System.Data.DbType.Byte);
                    SQLiteParameter _mcb = new SQLiteParameter("@mcb", System.Data.DbType.Byte);
                    // Same color handling as InsertTrasa: a null mapColor leaves all four
                    // parameters without a value, and GetTrasy reads that as no color.
                    if (item.mapColor != null)
                    {
                        _mca.Value = item.mapColor.Value.A;
                        _mcr.Value = item.mapColor.Value.R;
                        _mcg.Value = item.mapColor.Value.G;
                        _mcb.Value = item.mapColor.Value.B;
                    }
                    command.Parameters.Add(_mca);
                    command.Parameters.Add(_mcr);
                    command.Parameters.Add(_mcg);
                    command.Parameters.Add(_mcb);

                    res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Remove Trasa
		/// </summary>
		/// <param name="item">TrasaLocal</param>
		/// <returns>if 1 delete was with success, if 0 somthing was wrong</returns>
		public static int DeleteTrasa(TrasaLocal item)
		{
			int res;

			// Deletes the route row only. Its markers, matched by localtrasaid, and its file
			// records, matched by tuid, stay in their tables unless DeleteMarkers and DeleteSubory
			// are also called.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "delete from trasy where localid=@localid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}
		#endregion

		#region Markre
		/// <summary>
		/// Get instance of MarkerLocal
		/// </summary>
		/// <param name="markerid">Local marker</param>
		/// <returns>MarkerLocal</returns>
		public static MarkerLocal GetMarker(long markerid)
		{
			// This empty MarkerLocal is what the caller gets back when no marker has this localid
			// or the query fails.
			MarkerLocal item = new MarkerLocal();



			SQLiteConnection connection;

			using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{

				connection.Open();

				try
				{
					// Uses the same column list and file-count join as GetMarkery, but keyed on
					// localid; subcount counts the subor rows whose prepojid equals the marker's
					// muid text. The indexes read below follow this list, with subcount at 13 and
					// tuid last at 16.
					string sql = "select localid,id,localtrasaid,trasaid,trasa,rownumber,markerid,markerdesc,gpsdlzka,gpssirka,advancedtext,lastmodify,muid,subcount,depth,depth2,tuid " +
								 " from markery "+
								 " left join (select prepojid,count(*) as subcount  from subor group by prepojid) as subory on muid=subory.prepojid" +
								 " where localid=@localmarkerid";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteParameter _localmarkerid = new SQLiteParameter("@localmarkerid", System.Data.DbType.Int32);
						_localmarkerid.Value = markerid;
						command.Parameters.Add(_localmarkerid);

						SQLiteDataReader reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							Models.MarkerLocal marker;

							while (reader.Read())
							{
								marker = new Models.MarkerLocal();
								marker.localid = reader.GetInt32(0);
								marker.id = reader.GetInt32(1);
								marker.localtrasaid = reader.GetInt32(2);
								marker.trasaid = reader.GetInt32(3);
								// trasa is read with no NULL check because the schema declares it
								// NOT NULL.
								marker.trasa = reader.GetString(4);
								marker.rownumber = !reader.IsDBNull(5) ? reader.GetString(5) : "";
								marker.markerid = !reader.IsDBNull(6) ? reader.GetString(6) : "";
								marker.markerdesc = !reader.IsDBNull(7) ? reader.GetString(7) : "";
								marker.gpsdlzka = !reader.IsDBNull(8) ? reader.GetString(8) : "";
								marker.gpssirka = !reader.IsDBNull(9) ? reader.GetString(9) : "";
								marker.advancedtext = !reader.IsDBNull(10) ? reader.GetString(10) : "";
								if (!reader.IsDBNull(11))
									marker.lastmodify = reader.GetDateTime(11).ToUniversalTime();

								var muid= !reader.IsDBNull(12) ? reader.GetString(12) : "";
								if (Guid.TryParse(muid, out Guid muid1))
									marker.muid = muid1;
								marker.subcount = !reader.IsDBNull(13) ? reader.GetInt32(13) : 0;
								// A NULL depth leaves marker.depth at its default; otherwise the
								// decimal(5,2) column is read with GetDecimal.
								if (!reader.IsDBNull(14))
									marker.depth = reader.GetDecimal(14);
								if(!reader.IsDBNull(15))
									marker.depth2=reader.GetString(15);

                                var tuid = !reader.IsDBNull(16) ? reader.GetString(16) : "";
                                if (Guid.TryParse(tuid, out Guid tuid1))
									marker.tuid = tuid1;

								// localid is the primary key, so at most one row matches and the
								// loop runs once or not at all.
								item = marker;
							} //while (reader.Read())
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					connection.Close();
				}
			}

			return item;
		}

		/// <summary>
		/// Get collecton of MarkerLocal from SQLite DB
		/// </summary>
		/// <param name="trasaid">Local trase</param>
		/// <returns>List of MarkerLocal</returns>
		public static List<MarkerLocal> GetMarkery(long trasaid)
		{
			//Collection for markery
			var markery = new List<MarkerLocal>();

			SQLiteConnection connection;

			// Reads every marker whose localtrasaid equals the given route localid, in the order
			// SQLite returns them. An empty list means either no markers or a failed query, while
			// a failure to open the connection propagates to the caller.
			using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{

				connection.Open();

				try
				{
					string sql = "select localid,id,localtrasaid,trasaid,trasa,rownumber,markerid,markerdesc,gpsdlzka,gpssirka,advancedtext,lastmodify,muid,subcount,depth,depth2,tuid " +
								 " from markery" +
								 " left join (select prepojid,count(*) as subcount  from subor group by prepojid) as subory on muid=subory.prepojid" +
								 " where localtrasaid=@localtrasaid";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteParameter _localtrasaid = new SQLiteParameter("@localtrasaid", System.Data.DbType.Int32);
						_localtrasaid.Value = trasaid;
						command.Parameters.Add(_localtrasaid);

						// Each row becomes a new MarkerLocal, filled the same way as in GetMarker,
						// with NULL text becoming the empty string.
						SQLiteDataReader reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							while (reader.Read())
							{
								Models.MarkerLocal marker = new Models.MarkerLocal();
								marker.localid = reader.GetInt32(0);
								marker.id = reader.GetInt32(1);
								marker.localtrasaid = reader.GetInt32(2);
								marker.trasaid = reader.GetInt32(3);
								marker.trasa = reader.GetString(4);
								marker.rownumber = !reader.IsDBNull(5) ? reader.GetString(5) : "";
								marker.markerid = !reader.IsDBNull(6) ? reader.GetString(6) : "";
								marker.markerdesc = !reader.IsDBNull(7) ? reader.GetString(7) : "";
								marker.gpsdlzka = !reader.IsDBNull(8) ? reader.GetString(8) : "";
								marker.gpssirka = !reader.IsDBNull(9) ? reader.GetString(9) : "";
								marker.advancedtext = !reader.IsDBNull(10) ? reader.GetString(10) : "";
								if (!reader.IsDBNull(11))
									marker.lastmodify = reader.GetDateTime(11).ToUniversalTime();

                                var muid = !reader.IsDBNull(12) ? reader.GetString(12) : "";
                                if (Guid.TryParse(muid, out Guid muid1))
                                    marker.muid = muid1;
								// subcount is NULL when no subor row has this muid as prepojid; 0
								// is used then.
								marker.subcount = !reader.IsDBNull(13) ? reader.GetInt32(13) : 0;
								if(!reader.IsDBNull(14))
									marker.depth = reader.GetDecimal(14);
								if (!reader.IsDBNull(15))
									marker.depth2 = reader.GetString(15);

                                var tuid = !reader.IsDBNull(16) ? reader.GetString(16) : "";
                                if (Guid.TryParse(tuid, out Guid tuid1))
                                    marker.tuid = tuid1;

                                markery.Add(marker);
							}
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					connection.Close();
				}
			}
		
		      return markery;
		}

		/// <summary>
		/// Get count Marker
		/// </summary>
		/// <param name="localtrasaid">Local trase</param>
		/// <returns>0 and no count else count>0</returns>
		public static long MarkersCount(long localtrasaid)
		{
			// Counts the markers of one route localid. 0 is returned both for a route with no
			// markers and on error.
			long res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "select count(*) from markery where localtrasaid=@localtrasaid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localtrasaid = new SQLiteParameter("@localtrasaid", System.Data.DbType.Int32);
					_localtrasaid.Value = localtrasaid;
					command.Parameters.Add(_localtrasaid);

					var value =  command.ExecuteScalar();
					// count(*) always yields a single 64-bit integer, hence the cast to long.
					res = (long)value;
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Insert new marker to SQLite Database of Markery
		/// </summary>
		/// <param name="item">MarkerLocal</param>
		/// <returns>LocalID from database</returns>
		public static long InsertMarker(MarkerLocal item)
		{
			//local id 
			long res;

			// Inserts a marker and returns its new localid, which it also sets on item.localid. An
			// error shows a message box naming InsertMarker and returns 0.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "insert into markery (id,localtrasaid,trasaid,trasa,rownumber,markerid,markerdesc,gpsdlzka,gpssirka,advancedtext,lastmodify,muid,tuid,depth,depth2) values (@id,@localtrasaid,@trasaid,@trasa,@rownumber,@markerid,@markerdesc,@gpsdlzka,@gpssirka,@advancedtext,@lastmodify,@muid,@tuid,@depth,@depth2); SELECT last_insert_rowid() FROM markery ";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _localtrasaid = new SQLiteParameter("@localtrasaid", System.Data.DbType.Int32);
					// localtrasaid must hold the parent route's localid, otherwise GetMarkery and
					// MarkersCount will not find this marker.
					_localtrasaid.Value = item.localtrasaid;
					command.Parameters.Add(_localtrasaid);

					SQLiteParameter _trasaid = new SQLiteParameter("@trasaid", System.Data.DbType.Int32);
					_trasaid.Value = item.trasaid;
					command.Parameters.Add(_trasaid);

					SQLiteParameter _trasa = new SQLiteParameter("@trasa", System.Data.DbType.String);
					_trasa.Value = item.trasa;
					command.Parameters.Add(_trasa);

					SQLiteParameter _rownumber = new SQLiteParameter("@rownumber", System.Data.DbType.String);
					_rownumber.Value = item.rownumber;
					command.Parameters.Add(_rownumber);

					SQLiteParameter _markerid = new SQLiteParameter("@markerid", System.Data.DbType.String);
					_markerid.Value = item.markerid;
					command.Parameters.Add(_markerid);

					SQLiteParameter _markerdesc = new SQLiteParameter("@markerdesc", System.Data.DbType.String);
					_markerdesc.Value = item.markerdesc;
					command.Parameters.Add(_markerdesc);

					SQLiteParameter _gpsdlzka = new SQLiteParameter("@gpsdlzka", System.Data.DbType.String);
					_gpsdlzka.Value = item.gpsdlzka;
					command.Parameters.Add(_gpsdlzka);

					SQLiteParameter _gpssirka = new SQLiteParameter("@gpssirka", System.Data.DbType.String);
					_gpssirka.Value = item.gpssirka;
					command.Parameters.Add(_gpssirka);

					SQLiteParameter _advancedtext = new SQLiteParameter("@advancedtext", System.Data.DbType.String);
					_advancedtext.Value = item.advancedtext;
					command.Parameters.Add(_advancedtext);

					SQLiteParameter _lastmodify = new SQLiteParameter("@lastmodify", System.Data.DbType.DateTime);
					_lastmodify.Value = item.lastmodify;
					command.Parameters.Add(_lastmodify);

					SQLiteParameter _muid = new SQLiteParameter("@muid", System.Data.DbType.String);
					// muid and tuid are stored as GUID text, the form the readers parse back and
					// the subor count join compares.
					_muid.Value = item.muid.ToString();
					command.Parameters.Add(_muid);

					SQLiteParameter _tuid = new SQLiteParameter("@tuid", System.Data.DbType.String);
					_tuid.Value = item.tuid.ToString();
					command.Parameters.Add(_tuid);

					SQLiteParameter _depth = new SQLiteParameter("@depth", System.Data.DbType.Decimal);
					// depth is bound as Decimal into the decimal(5,2) column, which the readers
					// fetch with GetDecimal.
					_depth.Value = item.depth;
					command.Parameters.Add(_depth);

					SQLiteParameter _depth2 = new SQLiteParameter("@depth2", System.Data.DbType.String);
					_depth2.Value = item.depth2;
					command.Parameters.Add(_depth2);

					res = (long)command.ExecuteScalar();
					item.localid = res;
				}

				connection.Close();

				return res;
			}
			catch (Exception ex)
			{
				var _info = String.Format("InsertMarker: {0}", ex.Message);
				MessageBox.Show(_info, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Update row in SQLite table Markery
		/// </summary>
		/// <param name="item">MarkerLocal</param>
		/// <returns>if 1 was update, if 0 nothing was updated</returns>
		public static int UpdateMarker(MarkerLocal item)
		{
			int res;

			// Rewrites the columns in the set list for the marker with item.localid and returns
			// the rows changed, or 0 when nothing matched or an error occurred.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "update markery set id=@id,localtrasaid=@localtrasaid,trasaid=@trasaid,trasa=@trasa,rownumber=@rownumber,markerid=@markerid,markerdesc=@markerdesc,gpsdlzka=@gpsdlzka,gpssirka=@gpssirka,advancedtext=@advancedtext,lastmodify=@lastmodify,muid=@muid,depth=@depth,depth2=@depth2 where localid=@localid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);

					SQLiteParameter _id = new SQLiteParameter("@id", System.Data.DbType.Int32);
					_id.Value = item.id;
					command.Parameters.Add(_id);

					SQLiteParameter _localtrasaid = new SQLiteParameter("@localtrasaid", System.Data.DbType.Int32);
					_localtrasaid.Value = item.localtrasaid;
					command.Parameters.Add(_localtrasaid);

					SQLiteParameter _trasaid = new SQLiteParameter("@trasaid", System.Data.DbType.Int32);
					_trasaid.Value = item.trasaid;
					command.Parameters.Add(_trasaid);

					SQLiteParameter _trasa = new SQLiteParameter("@trasa", System.Data.DbType.String);
					_trasa.Value = item.trasa;
					command.Parameters.Add(_trasa);

					SQLiteParameter _rownumber = new SQLiteParameter("@rownumber", System.Data.DbType.String);
					_rownumber.Value = item.rownumber;
					command.Parameters.Add(_rownumber);

					SQLiteParameter _markerid = new SQLiteParameter("@markerid", System.Data.DbType.String);
					_markerid.Value = item.markerid;
					command.Parameters.Add(_markerid);

					SQLiteParameter _markerdesc = new SQLiteParameter("@markerdesc", System.Data.DbType.String);
					_markerdesc.Value = item.markerdesc;
					command.Parameters.Add(_markerdesc);

					SQLiteParameter _gpsdlzka = new SQLiteParameter("@gpsdlzka", System.Data.DbType.String);
					_gpsdlzka.Value = item.gpsdlzka;
					command.Parameters.Add(_gpsdlzka);

					SQLiteParameter _gpssirka = new SQLiteParameter("@gpssirka", System.Data.DbType.String);
					_gpssirka.Value = item.gpssirka;
					command.Parameters.Add(_gpssirka);

					SQLiteParameter _advancedtext = new SQLiteParameter("@advancedtext", System.Data.DbType.String);
					_advancedtext.Value = item.advancedtext;
					command.Parameters.Add(_advancedtext);

					SQLiteParameter _lastmodify = new SQLiteParameter("@lastmodify", System.Data.DbType.DateTime);
					_lastmodify.Value = item.lastmodify;
					command.Parameters.Add(_lastmodify);

					SQLiteParameter _muid = new SQLiteParameter("@muid", System.Data.DbType.String);
					_muid.Value = item.muid.ToString();
					command.Parameters.Add(_muid);

					SQLiteParameter _tuid = new SQLiteParameter("@tuid", System.Data.DbType.String);
					_tuid.Value = item.tuid.ToString();
					command.Parameters.Add(_tuid);

					SQLiteParameter _depth = new SQLiteParameter("@depth", System.Data.DbType.Decimal);
					_depth.Value = item.depth;
					command.Parameters.Add(_depth);

					SQLiteParameter _depth2 = new SQLiteParameter("@depth2", System.Data.DbType.String);
					_depth2.Value = item.depth2;
					command.Parameters.Add(_depth2);

					// 1 means the marker with this localid was rewritten; 0 means no row had it.
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Remove Marker
		/// </summary>
		/// <param name="item">MarkerLocal</param>
		/// <returns>if 1 delete was with success, if 0 somthing was wrong</returns>
		public static int DeleteMarker(MarkerLocal item)
		{
			int res;

			// Deletes one marker by localid and returns 1 on a match, 0 when nothing matched or
			// the delete failed. Its file records in subor, keyed by muid, are not touched.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "delete from markery where localid=@localid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localid = new SQLiteParameter("@localid", System.Data.DbType.Int32);
					_localid.Value = item.localid;
					command.Parameters.Add(_localid);
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Remove Markers of traca
		/// </summary>
		/// <param name="localtrasaid">Local trase</param>
		/// <returns>count of removed markers, 0 if somthing was wrong</returns>
		public static int DeleteMarkers(long localtrasaid)
		{
			int res;

			// Removes every marker of one route in a single statement and returns how many went.
			// Their file records in subor stay unless they are removed separately with
			// DeleteSubory for each muid.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "delete from markery where localtrasaid=@localtrasaid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _localtrasaid = new SQLiteParameter("@localtrasaid", System.Data.DbType.Int32);
					_localtrasaid.Value = localtrasaid;
					command.Parameters.Add(_localtrasaid);
					// The count can be any number from 0 up, since every marker with this
					// localtrasaid is removed together.
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}
		#endregion

		#region Parameter
		/// <summary>
		/// Create SQLite table parametre
		/// </summary>
		/// <param name="connection">SQLite connection</param>
		private static void CreateTableParametre(SQLiteConnection connection)
		{
			// id is the rowid alias, nazov is the name SaveParameter looks rows up by, and hodnota
			// holds the value. No unique constraint is declared on nazov; SaveParameter's count
			// check keeps one row per name as long as all writes go through it.
			string sql = "CREATE TABLE [parametre] (id INTEGER PRIMARY KEY, [nazov] [nvarchar] (256) NOT NULL, [hodnota] [nvarchar] (256) NOT NULL);";
			using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				var res = command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Get collecton of Parameter from SQLite DB
		/// </summary>
		/// <returns>List<Parameter></returns>
		public static List<Parameter> GetParametre()
		{
			//Collection for parametre
			var parametre = new List<Parameter>();

			SQLiteConnection connection;

			// Reads every name/value pair in table order; errors during reading leave the pairs
			// gathered so far, and a failure to open propagates.
			using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{

				connection.Open();

				try
				{
					string sql = "select id,nazov,hodnota" +
								 " from parametre";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteDataReader reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							while (reader.Read())
							{
								Parameter item = new Parameter();
								// Only nazov and hodnota are copied; the selected id is not set on
								// Parameter. Both columns are NOT NULL, so no NULL check is made.
								item.nazov = reader.GetString(1);
								item.hodnota = reader.GetString(2);
								parametre.Add(item);
							}
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					connection.Close();
				}
			}

			return parametre;
		}

		/// <summary>
		/// Save Parameter to SQLite database. Insert or Update
		/// </summary>
		/// <param name="item">Parameter</param>
		/// <returns>equal 0 no save, greater than 0 parameter was saved</returns>
		public static long SaveParameter(Parameter item)
		{
			//value to return
			long res;

			// Works as an upsert keyed on nazov: it counts the rows with that name on the open
			// connection, then runs an update when at least one exists and an insert otherwise.
			// For example, a name not yet stored gives a count of 0, the insert runs, and res
			// becomes 1. The count and the write are two separate commands with no transaction
			// around them.
			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				//find parameter if exists
				string sql = "select count(*) from parametre where nazov=@nazov";
				long count;
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _nazov = new SQLiteParameter("@nazov", System.Data.DbType.String);
					_nazov.Value = item.nazov;
					command.Parameters.Add(_nazov);
					// count(*) returns a single 64-bit integer, hence the cast; this value decides
					// between the update and the insert below.
					count = (long)command.ExecuteScalar();
				}

				//find exist
				if (count > 0)
					sql = "update parametre set nazov=@nazov,hodnota=@hodnota where nazov=@nazov";
				else
					sql = "insert into parametre (nazov,hodnota) values (@nazov,@hodnota); SELECT last_insert_rowid() FROM parametre ";
				// In the update branch every row with this name has hodnota rewritten, and nazov
				// is set to itself.
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _nazov = new SQLiteParameter("@nazov", System.Data.DbType.String);
					_nazov.Value = item.nazov;
					command.Parameters.Add(_nazov);

					SQLiteParameter _hodnota = new SQLiteParameter("@hodnota", System.Data.DbType.String);
					_hodnota.Value = item.hodnota;
					command.Parameters.Add(_hodnota);

					// ExecuteNonQuery reports the rows changed by the command text. In the insert
					// branch the trailing SELECT changes nothing, so res is 1 for a new name; in
					// the update branch res is the number of rows with that name.
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception ex)
			{
				var _info = String.Format("SaveParameter: {0}", ex.Message);
				System.Windows.MessageBox.Show(_info, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}
		#endregion

		#region Users
		/// <summary>
		/// Create SQLite table users
		/// </summary>
		/// <param name="connection">SQLite connection</param>
		private static void CreateTableUsers(SQLiteConnection connection)
		{

			// Unlike the other create methods, an error here is swallowed, so CreateDB goes on to
			// the remaining tables. users has no primary key: UpdateUser matches rows on userid
			// and Deleteuser on username. heslos and heslov are blob columns filled from byte
			// arrays.
			try
			{
				string sql = "CREATE TABLE [users] (userid INTEGER not null, [username] [nvarchar] (256) NOT NULL, [email] [nvarchar] (256) NOT NULL, [heslo] [nvarchar] (256) NOT NULL, [heslos] blob NULL, [heslov] blob NULL);";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					var res = command.ExecuteNonQuery();
				}
			}
			catch (Exception)
			{

			}
		}
		/// <summary>
		/// Adds the heslos and heslov blob columns to an existing users table. It then loads every
		/// user, and for each non-empty heslo it copies the value into heslo2 on the loaded object,
		/// clears heslo and saves the user with UpdateUser. When the columns already exist the
		/// ALTER throws and the catch ends the method, so the copy step runs only in the call that
		/// actually adds the columns.
		/// </summary>
		private static void UpdateTableUsers(SQLiteConnection connection)
		{
			try
			{
				// Both ALTER statements share one command text; if the first fails, the exception
				// skips the second and everything after it.
				string sql = "alter table users add column heslos blob null; alter table users add column heslov blob NULL";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					var res = command.ExecuteNonQuery();

					//move old password from heslo to heslo2
					List<Models.UserCache> users = GetLocalUsers();
					foreach (var item in users)
					{
						if (!string.IsNullOrEmpty(item.heslo))
						{
							item.heslo2 = item.heslo;
							item.heslo = "";
							// UpdateUser matches on UserId and writes heslo, now empty, together
							// with name, email and both blobs.
							UpdateUser(item);
						}
					}
				}
			}
			catch (Exception)
			{

			}
		}
		private static void UpdateTableProjects(SQLiteConnection connection)
		{
			try
			{
				// Adds lastmodify to projekt. On a database that already has the column the ALTER
				// throws and the catch ignores it, so the table stays unchanged.
				string sql = "alter table projekt add column lastmodify datetime null";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					var res = command.ExecuteNonQuery();
				}
			}
			catch (Exception)
			{

			}
		}
		/// <summary>
		/// Create new user for local computer
		/// </summary>
		/// <param name="item">User</param>
		/// <returns>1 if user was inserted, 0 if something was wrong</returns>
		public static long InsertUser(UserCache item)
		{
			// Adds a cached user and returns the rows inserted, 1 on success. The table declares
			// no key, so inserting an existing userid adds a second row rather than failing. An
			// error shows a message box naming InsertUser and returns 0.
			int res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "insert into users (userid,username,email,heslo,heslos,heslov) values (@userid,@username,@email,@heslo,@heslos,@heslov)";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _userid = new SQLiteParameter("@userid", System.Data.DbType.Int32);
					_userid.Value = item.UserId;
					command.Parameters.Add(_userid);

					SQLiteParameter _username = new SQLiteParameter("@username", System.Data.DbType.String);
					_username.Value = item.username;
					command.Parameters.Add(_username);

					SQLiteParameter _email = new SQLiteParameter("@email", System.Data.DbType.String);
					_email.Value = item.email;
					command.Parameters.Add(_email);

					SQLiteParameter _heslo = new SQLiteParameter("@heslo", System.Data.DbType.String);
					// heslo is always written as an empty string here; only heslos and heslov take
					// byte data from item.
					_heslo.Value = "";
					command.Parameters.Add(_heslo);

					SQLiteParameter _heslos = new SQLiteParameter("@heslos", System.Data.DbType.Binary);
					_heslos.Value = item.heslos;
					command.Parameters.Add(_heslos);

					SQLiteParameter _heslov = new SQLiteParameter("@heslov", System.Data.DbType.Binary);
					_heslov.Value = item.heslov;
					command.Parameters.Add(_heslov);

					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception ex)
			{
				var _info = String.Format("InsertUser: {0}", ex.Message);
				MessageBox.Show(_info, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Update row in SQLite table Users
		/// </summary>
		/// <param name="item">User</param>
		/// <returns>if 0 error</returns>
		public static int UpdateUser(UserCache item)
		{
			// Rewrites name, email, both blobs and heslo for every row with item.UserId and
			// returns that row count. It returns 0 when no row has the UserId and also on any
			// error.
			int res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "update users set username=@username,email=@email,heslos=@heslos,heslov=@heslov,heslo=@heslo where userid=@userid";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _userid = new SQLiteParameter("@userid", System.Data.DbType.Int32);
					_userid.Value = item.UserId;
					command.Parameters.Add(_userid);

					SQLiteParameter _username = new SQLiteParameter("@username", System.Data.DbType.String);
					_username.Value = item.username;
					command.Parameters.Add(_username);

					SQLiteParameter _email = new SQLiteParameter("@email", System.Data.DbType.String);
					_email.Value = item.email;
					command.Parameters.Add(_email);

					SQLiteParameter _heslos = new SQLiteParameter("@heslos", System.Data.DbType.Binary);
					_heslos.Value = item.heslos;
					command.Parameters.Add(_heslos);

					SQLiteParameter _heslov = new SQLiteParameter("@heslov", System.Data.DbType.Binary);
					_heslov.Value = item.heslov;
					command.Parameters.Add(_heslov);

					SQLiteParameter _heslo = new SQLiteParameter("@heslo", System.Data.DbType.String);
					_heslo.Value = item.heslo;
					command.Parameters.Add(_heslo);

					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}

		/// <summary>
		/// Get collection of User from Users table
		/// </summary>
		/// <returns>List of UserCache</returns>
		public static List<UserCache> GetLocalUsers()
		{
			//Collection for users
			var users = new List<UserCache>();

			SQLiteConnection connection;

			// Loads every cached user in table order. Errors while reading leave the users
			// gathered so far, and a failure to open propagates.
			using (connection = new SQLiteConnection("Data Source=" + App.dbPath))
			{

				connection.Open();

				try
				{
					string sql = "select userid,username,email,heslo,heslos,heslov" +
								 " from users";
					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;

						SQLiteDataReader reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							while (reader.Read())
							{
								UserCache item = new UserCache();
								item.UserId = reader.GetInt32(0);
								item.username = reader.GetString(1);
								item.email = reader.GetString(2);
								// username, email and heslo are read with no NULL check because
								// the schema declares all three NOT NULL.
								item.heslo = reader.GetString(3);

								if (!reader.IsDBNull(4))
								{
									// Each blob is read with a single GetBytes call into a
									// 256-byte buffer, so at most 256 bytes are kept. size is the
									// number of bytes actually copied: a 32-byte blob gives size
									// 32 and a 32-byte array. A NULL blob leaves the property at
									// UserCache's default.
									var buffer = new byte[256];
									var size = reader.GetBytes(4, 0, buffer, 0, 256);
									item.heslos = new byte[size];
									Array.Copy(buffer, item.heslos, size);
								}
								if (!reader.IsDBNull(5))
								{
									var buffer = new byte[256];
									var size = reader.GetBytes(5, 0, buffer, 0, 256);
									item.heslov = new byte[size];
									Array.Copy(buffer, item.heslov, size);
								}
								users.Add(item);
							}
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					connection.Close();
				}
			}

			return users;
		}

		/// <summary>
		/// Delete user if exist
		/// </summary>
		/// <param name="username">User name</param>
		/// <returns>count of removed users, 0 if something was wrong</returns>
		public static int Deleteuser(string username)
		{
			// Deletes every row whose username matches exactly and returns the number deleted. 0
			// stands both for no match and for an error.
			int res;

			SQLiteConnection connection = new SQLiteConnection("Data Source=" + App.dbPath);
			try
			{
				connection.Open();

				string sql = "delete from users where username=@username";
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;

					SQLiteParameter _username = new SQLiteParameter("@username", System.Data.DbType.String);
					_username.Value = username;
					command.Parameters.Add(_username);
					res = command.ExecuteNonQuery();
				}

				connection.Close();

				return res;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
			}
		}
		#endregion
	}
}
