/*
 * Serves as the base for objects that live inside a schema. It hands the schema's database to
 * DatabaseChild and builds schema-qualified names from the schema's and its own SafeName.
 */
using DbStudio.Data.Common;
using System;

namespace DbStudio.Data
{
    internal abstract class SchemaChild : DatabaseChild, ISchemaChild
    {
        protected ISchema _schema;

        /// <summary>
        /// schema.Database is read before the body runs, so a null schema throws
        /// NullReferenceException here.
        /// </summary>
        public SchemaChild(String name, ISchema schema) : base(name, schema.Database)
        {            
            _schema = schema;
        }

        public SchemaChild(UInt32 oid, String name, ISchema schema) : base(name, schema.Database)
        {
            Oid = oid;
            _schema = schema;
        }

        /// <summary>
        /// The schema part is quoted by the engine, as in FullName.
        /// </summary>
        public string SafeNameWithSchema => $"{_schema.SafeName}.{SafeName}";

        public ISchema Schema
        {
            get
            {
                return _schema;
            }
            // Replacing the schema changes the names built below, but the database given to the
            // base constructor stays the same.
            set
            {
                _schema = value;
            }
        }

        public override string FullName => $"{_schema.SafeName}.{SafeName}";
    }   
}
