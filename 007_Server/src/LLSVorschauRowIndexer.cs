/*
 * Exposes one DataRow as an indexer object, so a remote client can read each column by name. The
 * property names are the column names of the row's table. Reads go straight to the row and writes
 * through the indexer are discarded. Both hint methods report the same property names for fetching
 * and for remote properties.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenriNex.Remoting.Server;


namespace RenriNex.ValreRix.Basismodul
{
    public class LLSVorschauRowIndexer : IndexerObject, IRemoteHint, IRemoteFetchHint
    {
        private readonly DataRow row;

        /// <summary>
        /// The column-name array is built here from the row's table, at construction time, and
        /// handed to the base.
        /// </summary>
        public LLSVorschauRowIndexer(DataRow row)
            : base(row.Table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray())
        {
            this.row = row;
        }

        public override object this[string propertyName]
        {
            // DataRow's string indexer throws ArgumentException for a name that is not a column of
            // the table.
            get { return row[propertyName]; }
            set{}
        }

        #region Implementation of IRemoteFetchHint

        public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            remoteFetchPaths.AddRange(PropertyNames);
        }
        
        #endregion

        #region Implementation of IRemoteHint

        public void EnumRemoteProperties(RemotePropertyCollection remoteProperties)
        {
            remoteProperties.AddRange(PropertyNames);
        }

        #endregion
    }
}
