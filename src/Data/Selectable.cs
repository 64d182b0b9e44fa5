/*
 * Tables and views fetch their columns, constraints, indexes, triggers, row count and data through
 * the server's metadata provider and keep the results in a private SelectableCache. Each getter
 * loads its slot when refresh is true or the slot is still unloaded, then returns a fresh array
 * copy so callers can't change the cached list. A slot counts as unloaded when it is null, or -1
 * for the row count. GetData is the exception: it queries on every call.
 */
using DbStudio.Data.Common;
using System;

using System.Collections.Generic;
using System.Data;

namespace DbStudio.Data
{
    internal class Selectable : SchemaChild, ISelectable
    {
        /// <summary>
        /// Each instance has its own cache, so two Selectable objects for the same table load
        /// independently.
        /// </summary>
        private SelectableCache _cache = new SelectableCache();
        public Selectable(String name, ISchema schema) : base(name, schema)
        {
                       
        }

        public Column[] GetColumns()
        {
            return this.GetColumns(false);
        }

        public Column[] GetColumns(Boolean refresh)
        {
            if (refresh || _cache.Columns == null)
            {
                this.InitializeColumns();
            }

            // If the provider returned null, ToArray throws NullReferenceException. An empty list
            // stays cached and is not fetched again without refresh.
            return _cache.Columns.ToArray();
        }

        public Constraint[] GetConstraints()
        {
            return this.GetConstraints(false);
        }

        public Constraint[] GetConstraints(Boolean refresh)
        {
            if (refresh || _cache.Constraints == null)
            {
                this.InitializeConstraints();
            }

            return _cache.Constraints.ToArray();
        }

        public Index[] GetIndexes()
        {
            return this.GetIndexes(false);
        }

        public Index[] GetIndexes(Boolean refresh)
        {
            if (refresh || _cache.Indexes == null)
            {
                this.InitializeIndexes();
            }

            return _cache.Indexes.ToArray();
        }


        public Trigger[] GetTriggers()
        {
            return this.GetTriggers(false);
        }

        public Trigger[] GetTriggers(Boolean refresh)
        {
            if (refresh || _cache.Triggers == null)
            {
                this.InitializeTriggers();
            }

            return _cache.Triggers.ToArray();
        }

        /// <summary>
        /// Unlike the other getters there is no refresh flag: every call fetches again, so the
        /// limit passed is honoured.
        /// </summary>
        public DataTable GetData(long limit)
        {
            this.InitializeData(limit);

            return _cache.Data;
        }

        public long GetRowCount(bool refresh)
        {
            // The check is against -1 and not 0, so a table with zero rows is counted once and not
            // queried again.
            if (refresh || _cache.RowCount == -1)
            {
                this.InitializeRowCount();
            }

            return _cache.RowCount;
        }

        private void InitializeColumns()
        {
            // MetadataProvider is read on every call; for SqlServerProvider that builds a new
            // metadata provider object each time.
            _cache.Columns = this.Server.DbProvider.MetadataProvider.GetColumns(this);    
        }

        private void InitializeIndexes()
        {
            _cache.Indexes = this.Server.DbProvider.MetadataProvider.GetIndexes(this);
        }

        private void InitializeConstraints()
        {
            _cache.Constraints = this.Server.DbProvider.MetadataProvider.GetConstraints(this);
        }

        private void InitializeTriggers()
        {
            _cache.Triggers = this.Server.DbProvider.MetadataProvider.GetTriggers(this);
        }

        private void InitializeData(long limit)
        {
            _cache.Data = this.Server.DbProvider.MetadataProvider.GetData(this, limit);
        }

        private void InitializeRowCount()
        {
            _cache.RowCount = this.Server.DbProvider.MetadataProvider.GetRowCount(this);
        }
    }

    /// <summary>
    /// Stores the loaded metadata for one Selectable. Each list or table starts as null and
    /// RowCount starts at -1, which marks the slot as not yet loaded.
    /// </summary>
    internal class SelectableCache
    {
        internal SelectableCache()
        {
            // -1 serves as the not-loaded mark because 0 is a valid row count.
            RowCount = -1;
        }
        public List<Column> Columns { get; set; }
        public List<Index> Indexes { get; set; }
        public List<Constraint> Constraints { get; set; }
        public List<Trigger> Triggers { get; set; }
        public DataTable Data { get; set; }
        public long RowCount { get; set; }

        /// <summary>
        /// Returns every slot to its not-loaded value, so the next getter call queries again.
        /// </summary>
        internal void Reset()
        {
            this.Columns = null;
            this.Indexes = null;
            this.Constraints = null;
            this.Triggers = null;
            this.Data = null;
            this.RowCount = -1;
        }
    }
}
