/*
 * Exception types for SQLite failures that carry the SQLite3.Result code. Constructors are
 * protected, so instances come from the static New factories. The not-null variant can also report
 * the mapped columns that are non-nullable yet hold null on the given object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace SQLite4Unity3d
{
    public class SQLiteException : Exception 
    {
        public SQLite3.Result Result { get; private set; }

        protected SQLiteException (SQLite3.Result r,string message) : base(message)
        {
            Result = r;
        }

        public static SQLiteException New(SQLite3.Result r, string message)
        {
            return new SQLiteException(r, message);
        }
    }

    public class NotNullConstraintViolationException : SQLiteException
    {
        public IEnumerable<TableMapping.Column> Columns { get; protected set; }

        protected NotNullConstraintViolationException (SQLite3.Result r, string message)
                : this (r, message, null, null)
        {

        }

        protected NotNullConstraintViolationException (SQLite3.Result r, String message, TableMapping mapping, object obj)
            : base (r, message)
        {
            if (mapping != null && obj != null) 
            {
                // This is a deferred LINQ query. Column values are read from obj each time Columns
                // is enumerated, not when the exception is built. Columns stays null when mapping
                // or obj is missing.
                this.Columns = from c in mapping.Columns
                               where !c.IsNullable && c.GetValue (obj) == null
                               select c;
            }
        }

        /// <summary>
        /// "new" hides the base factory of the same signature, so calling New on this type returns
        /// the derived exception.
        /// </summary>
        public static new NotNullConstraintViolationException New(SQLite3.Result r, string message)
        {
            return new NotNullConstraintViolationException(r, message);
        }
        public static NotNullConstraintViolationException New(SQLite3.Result r, string message, TableMapping mapping, object obj)
        {
            return new NotNullConstraintViolationException(r, message, mapping, obj);
        }
        /// <summary>
        /// Copies only Result and Message from the wrapped exception; its stack trace and inner
        /// exception are not carried over.
        /// </summary>
        public static NotNullConstraintViolationException New (SQLiteException exception, TableMapping mapping, object obj)
        {
            return new NotNullConstraintViolationException (exception.Result, exception.Message, mapping, obj);
        }
    }
}
