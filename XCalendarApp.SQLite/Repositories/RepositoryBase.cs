/*
 * Shared table operations for one entity type over a connection lent by a context. CreateTable,
 * GetAll, Insert and DeleteAll are virtual, so a repository can keep side tables in step, as the
 * expanded-data repository does with its index.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace XCalendarApp.SQLite.Repositories
{
    public abstract class RepositoryBase<T> where T: new()
    {
        protected SQLiteConnection DbConnection { get; private set; }

        internal RepositoryBase(SQLiteConnection sqlConnection)
        {
            this.DbConnection = sqlConnection;
        }

        public virtual void CreateTable()
        {
            // sqlite-net creates the table from T's mapping if missing, or adds any missing
            // columns if it exists.
            DbConnection.CreateTable<T>();
        }

        public virtual List<T> GetAll()
        {
            // Loads every row of the table into memory.
            return this.DbConnection.Table<T>().ToList();
        }


        public virtual int Insert(T entity)
        {
            // Returns the number of rows inserted. For auto-increment keys, sqlite-net writes the
            // new ID back into the entity.
            return DbConnection.Insert(entity);
        }

        public void Update(T entity)
        {
            DbConnection.Update(entity);
        }

        public virtual void DeleteAll()
        {
            this.DbConnection.DeleteAll<T>();
        }
    }
}
