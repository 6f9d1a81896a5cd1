/*
 * Describes a reference property that points to a single parent item and builds its part of the
 * DataSet schema. Its foreign-key column lives in this item's own table. A named constraint and
 * relation tie that column to the parent table's id column, which mirrors what the one-to-many
 * side adds to the child table. CreateColumns has to run before CreateRelations so the column
 * exists when the constraint is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
    public class ManyToOneMemberDescription : MemberDescription
    {
        private readonly ManyToOneMemberAttribute attribute;

        public ManyToOneMemberDescription( PropertyInfo propInfo, ManyToOneMemberAttribute attribute )
            : base( propInfo, attribute )
        {
            this.attribute = attribute;
        }

        public string ColumnName
        {
            get
            {
                // Prefixes id to the attribute's ColumnName, or to the property name when
                // ColumnName is null. A property Customer with no ColumnName gives idCustomer.
                return attribute.ColumnName == null ? string.Format( "id{0}", PropName )
                           : string.Format( "id{0}", attribute.ColumnName );
            }
        }

        public bool Fetch
        {
            get { return attribute.Fetch; }
        }
        public OneToManyMemberDescription CorrespondingDescription
        {
            get
            {
                // Searches the parent type's declared-only descriptions for a one-to-many whose
                // column name matches and whose element type equals this ObjectType. It returns
                // null if there is none.
                return ItemType.GetItemType( PropType )
                    .DeclaredOnlyMemberDescriptions.OfType<OneToManyMemberDescription>()
                    .FirstOrDefault( member => member.ColumnName == ColumnName && member.EnumeratedType == ObjectType );
            }
        }

        public override IEnumerable<IItemMember> CreateMembers()
        {
            // Yields exactly one member on every call, unlike the one-to-many side, which can
            // yield none.
            yield return new StaticMember(PropInfo, attribute, -1);
        }

        public override void CopyItem( ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping )
        {
            var o = (ItemBase)PropInfo.GetValue( itemSrc, null );
            // A null reference is copied as null. Otherwise the referenced item is replaced by its
            // copy from mapping, which must contain it.
            PropInfo.SetValue( itemDst, o != null ? mapping[o] : null, null );
        }

        public override void CreateColumns( DataTable table )
        {
            // Skipped once the named relation exists.
            if ( !table.DataSet.Relations.Contains( attribute.Relation ) )
            {
                var columnId = new DataColumn( ColumnName );
                columnId.DataType = typeof( int );
                table.Columns.Add( columnId );
            } 
        }

        public override void CreateRelations( DataTable table )
        {
            if ( !table.DataSet.Relations.Contains( attribute.Relation ) )
            {
                // The parent table is looked up by the property type's table name and must already
                // be in the DataSet.
                var tableOne = table.DataSet.Tables[ItemType.GetTableName( PropType )];
                var colOne = tableOne.Columns["id"];
                var colMany = table.Columns[ColumnName];
                var foreignKeyConstraint = new ForeignKeyConstraint( attribute.Relation, colOne, colMany );
                foreignKeyConstraint.UpdateRule = Rule.Cascade;
                foreignKeyConstraint.DeleteRule = Rule.SetNull;
                foreignKeyConstraint.AcceptRejectRule = AcceptRejectRule.None;
                table.Constraints.Add( foreignKeyConstraint );
                // createConstraints is false because the constraint was already added to this
                // table above.
                table.DataSet.Relations.Add( new DataRelation( attribute.Relation, colOne, colMany, false ) );
            }
        }
    }
}
