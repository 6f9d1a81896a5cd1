/*
 * Describes a one-to-many collection property and builds its part of the DataSet schema. The
 * foreign-key column goes into the child table, which is named after the collection's generic
 * argument. A named constraint and relation link that column back to the parent table's id column.
 * CreateColumns has to run before CreateRelations, because the relation step looks up the column
 * the first step added. The matching many-to-one description on the child type is found by column
 * name and element type, and it lets SyncOtherEnd set the child's back reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
    public class OneToManyMemberDescription : MemberDescription, IToManyMemberDescription
    {
        private readonly OneToManyMemberAttribute attribute;

        private readonly StaticMember staticMember;

        public OneToManyMemberDescription( PropertyInfo propInfo, OneToManyMemberAttribute attribute )
            : base( propInfo, attribute )
        {
            this.attribute = attribute;

            // GetProperty(string) finds public properties only, so staticMember stays null for a
            // non-public property and CreateMembers then yields nothing.
            if ( PropInfo.DeclaringType.GetProperty( propInfo.Name ) != null )
            {
                staticMember = new StaticMember(PropInfo, attribute, -1);
            }
        }

        public ManyToOneMemberDescription CorrespondingDescription
        {
            get
            {
                // Searches the element type's declared-only descriptions for the first many-to-one
                // whose column matches this one and whose ObjectType equals the element type. It
                // returns null if there is none.
                return ItemType.GetItemType( EnumeratedType ).DeclaredOnlyMemberDescriptions.OfType
                    <ManyToOneMemberDescription>().FirstOrDefault(
                        member => member.ColumnName == ColumnName && EnumeratedType == member.ObjectType );
            }
        }

        public Type EnumeratedType
        {
            // First generic argument of the property type, so a property typed IList<Order> gives
            // Order. A non-generic property type has no arguments, and indexing [0] then throws.
            get { return PropType.GetGenericArguments()[0]; }
        }

        public string ColumnName
        {
            // Uses the table name of the type the property was reflected from, not the element
            // type's table.
            get { return GetRealColumnName(ItemType.GetTableName(PropInfo.ReflectedType)); }
        }

        public override IEnumerable<IItemMember> CreateMembers()
        {
            if (staticMember != null)
            {
                yield return staticMember;
            }
        }

        public override void InitItem( ItemBase item )
        {
            // The collection object must already exist on the item, since a null value makes
            // GetType throw. Its non-public Init is invoked by reflection with the owner item and
            // this description.
            var rel = PropInfo.GetValue( item, null );
            rel.GetType().InvokeMember(
                "Init", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, rel,
                new object[] {item, this} );
        }

        public override void CopyItem( ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping )
        {
            // Both items' collections must exist, and every source element needs an entry in
            // mapping, or the indexer throws KeyNotFoundException.
            var collSrc = (IItemCollection)PropInfo.GetValue( itemSrc, null );
            var collDst = (IItemCollection)PropInfo.GetValue( itemDst, null );          
            foreach ( ItemBase src in collSrc )
            {
                collDst.Add( mapping[src] );
            }
        }

        public void SyncOtherEnd( ItemBase owner, ItemBase item )
        {
            // Points the child's many-to-one property at owner. Nothing is set when no matching
            // description exists.
            if ( CorrespondingDescription != null )
            {
                CorrespondingDescription.PropInfo.SetValue( item, owner, null );
            }
        }

        public override void CreateColumns( DataTable table )
        {
            // The child table must already be in the DataSet; Tables returns null for a missing
            // name, and using that null fails below.
            var table2 = table.DataSet.Tables[ItemType.GetTableName( PropType.GetGenericArguments()[0] )];

            // The relation name marks this link as already set up, and once that relation exists
            // no column is added.
            if ( !table.DataSet.Relations.Contains( attribute.Relation ) )
            {
                // The column goes into the child table and takes its name from the parent table.
                // For a parent table Customer with no ColumnName set, the column is idCustomer.
                var columnForeignKey = new DataColumn( GetRealColumnName(table.TableName) );
                columnForeignKey.DataType = typeof( int );
                table2.Columns.Add( columnForeignKey );
            }
        }

        public override void CreateRelations( DataTable table )
        {
            var table2 = table.DataSet.Tables[ItemType.GetTableName( PropType.GetGenericArguments()[0] )];

            if ( !table.DataSet.Relations.Contains( attribute.Relation ) )
            {
                // The parent key is its id column, and the child column is the one CreateColumns
                // added.
                var colOne = table.Columns["id"];
                var colMany = table2.Columns[GetRealColumnName(table.TableName)];
                var foreignKeyConstraint = new ForeignKeyConstraint( attribute.Relation, colOne, colMany );
                // Changing a parent id cascades to its children, deleting a parent sets their
                // foreign key to null, and AcceptChanges or RejectChanges are not passed on to the
                // children.
                foreignKeyConstraint.UpdateRule = Rule.Cascade;
                foreignKeyConstraint.DeleteRule = Rule.SetNull;
                foreignKeyConstraint.AcceptRejectRule = AcceptRejectRule.None;
                table2.Constraints.Add( foreignKeyConstraint );
                // createConstraints is false because the constraint was already added to the child
                // table above.
                table.DataSet.Relations.Add( new DataRelation( attribute.Relation, colOne, colMany, false ) );
            }
        }

        private string GetRealColumnName(string tableName)
        {
            // Prefixes id to the attribute's ColumnName when it is set, otherwise to the given
            // table name. ColumnName Owner gives idOwner; a null ColumnName with table Order gives
            // idOrder.
            return attribute.ColumnName == null ? string.Format("id{0}", tableName) : string.Format("id{0}", attribute.ColumnName);
        }
    }
}
