/*
 * Builds and caches, once per assembly, the entity metadata that ItemContext and the schema code
 * read. The constructor scans the assembly's loadable types twice: first for classes marked
 * ItemBaseClassAttribute, collecting their ItemBasePropertyAttribute properties, then for
 * TableNameAttribute types, which become managed types and are registered with ItemType. The
 * managed list is sorted by inheritance depth, so base types come before derived ones.
 * CreateDataSet walks that list three times: tables and base columns, then declared member columns
 * and relations, then many-to-one foreign keys, which need every table to exist already.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
    /// <summary>
    /// Metadata container for the entities defined in an assembly.
    /// </summary>
    public class ItemMetadata
    {
        /// <summary>
        /// Types carrying TableNameAttribute; after construction they are sorted by depth and then
        /// by name, and this order drives table creation.
        /// </summary>
        private readonly List<Type> managedTypes = new List<Type>();

        /// <summary>
        /// Keyed by ItemBaseClassAttribute types; each list holds that type's public properties
        /// (inherited ones included) that carry ItemBasePropertyAttribute.
        /// </summary>
        private readonly Dictionary<Type, List<ItemBasePropertyDescription>> itemBaseProperties =
            new Dictionary<Type, List<ItemBasePropertyDescription>>();

        /// <summary>
        /// Returns the cached <see cref="ItemMetadata"/> of the assembly.
        /// </summary>
        /// <param name="assembly">Not null</param>
        /// <returns>Is not null</returns>
        /// <exception cref="ArgumentNullException">assembly==null</exception>
        public static ItemMetadata GetMetadata(Assembly assembly)
        {
            // The first call for an assembly runs the full reflection scan; later calls return the
            // same instance from the static cache.
            if(!cache.ContainsKey(assembly))
            {
                cache.Add(assembly, new ItemMetadata(assembly));
            }
            return cache[assembly];
        }

        /// <summary>
        /// Counts the steps up to the root of the hierarchy: object gives 0, a class deriving
        /// directly from object gives 1, and C : B : object gives 2.
        /// </summary>
        private static int GetDepth(Type type)
        {
            if (type.BaseType == null)
                return 0;

            return 1 + GetDepth(type.BaseType);
        }

        #region constructor
        private ItemMetadata(Assembly assembly)
        {
	        foreach (var type in Discoverer.GetLoadableTypes(assembly))
	        {
		        if (AttributeHelper.FindAttribute<ItemBaseClassAttribute>(type) != null)
		        {
			        if (!itemBaseProperties.ContainsKey(type))
			        {
				        itemBaseProperties.Add(type, new List<ItemBasePropertyDescription>());
			        }
			        var x = itemBaseProperties[type];
			        foreach (var prop in type.GetProperties())
			        {
				        var attr = AttributeHelper.FindAttribute<ItemBasePropertyAttribute>(prop);
				        if (attr != null)
				        {
					        x.Add(new ItemBasePropertyDescription(prop, attr));
				        }
			        }
		        }
	        }

	        foreach (var type in Discoverer.GetLoadableTypes(assembly))
	        {
		        if (AttributeHelper.FindAttribute<TableNameAttribute>(type) != null)
		        {
			        managedTypes.Add(type);
			        // Builds and caches the ItemType now, so later GetItemType calls find it
			        // ready.
			        ItemType.Create(type);
		        }
	        }

	        // Shallower types sort first, so a base table is always added before its derived
	        // tables; types of equal depth are ordered by string.Compare on their simple names.
	        managedTypes.Sort(
		        (type1, type2) =>
		        {
			        var depth1 = GetDepth(type1);
			        var depth2 = GetDepth(type2);
			        if (depth1 < depth2)
			        {
				        return -1;
			        }

			        if (depth2 < depth1)
			        {
				        return 1;
			        }
			        return string.Compare(type1.Name, type2.Name);
		        });
        }
        #endregion

        #region methods
        /// <summary>
        /// Creates a <see cref="DataSet" /> with members mapped as columns and <see cref="ItemBasePropertyAttribute" />
        /// mapped as columns.
        /// </summary>
        /// <returns>Is not null</returns>
        public DataSet CreateDataSet()
        {
            var dataSet = new DataSet();
            // Die Basistabellen und ihre Spalten
            foreach (var type in managedTypes)
            {
	            var itemType = ItemType.GetItemType(type);
	            var table = dataSet.Tables.Add(itemType.TableName);
	            // Only root tables auto-increment id, with seed and step -1, so new rows get -1,
	            // -2, and so on; derived tables take their id from the base row.
	            table.Columns.Add(new DataColumn
	            {
		            ColumnName = "id",
		            AllowDBNull = false,
		            DataType = typeof(int),
		            AutoIncrement = itemType.InheritanceDescription == null,
		            AutoIncrementSeed = -1,
		            AutoIncrementStep = -1
	            });
	            // Passing true makes id the primary key of the table.
	            table.Constraints.Add(new UniqueConstraint(table.Columns["id"], true));
	            table.Columns["id"].Unique = true;
	            // The Version column exists only on root tables; derived tables share the root's
	            // row.
	            if (itemType.InheritanceDescription == null)
	            {
		            table.Columns.Add(new DataColumn
		            {
			            ColumnName = "Version",
			            DataType = typeof(int)
		            });
	            }

	            foreach (var prop in GetItemBaseProperties(type))
	            {
		            if (prop.Attribute.ManyToOneType != null)
		            {
			            // A many-to-one property becomes an int column named after it plus "Id",
			            // for example Owner becomes OwnerId; the constraint is added in the third
			            // pass.
			            table.Columns.Add(new DataColumn
			            {
				            ColumnName = prop.PropertyInfo.Name + "Id",
				            DataType = typeof(int)
			            });
		            }
		            else
		            {
			            Type type2 = null;
			            // Only int? is mapped here, as an int column; any other property type
			            // throws NotImplementedException naming that type.
			            if (prop.PropertyInfo.PropertyType == typeof(int?))
			            {
				            type2 = typeof(int);
			            }
			            else
			            {
				            throw new NotImplementedException(
					            string.Format(
						            "Für den Typ {0} ist keine Implementierung vorhanden.",
						            prop.PropertyInfo.PropertyType));
			            }
			            table.Columns.Add(new DataColumn
			            {
				            ColumnName = prop.PropertyInfo.Name,
				            DataType = type2
			            });
		            }
	            }
            }

            // Die Member und die zugehörige Spalten und Relationen
            foreach (var type in managedTypes)
            {
	            var itemType = ItemType.GetItemType(type);
	            var table = dataSet.Tables[itemType.TableName];
	            // Only members declared on this type itself are used, so inherited members keep
	            // their columns on the base type's table.
	            foreach (var memberDescription in itemType.DeclaredOnlyMemberDescriptions)
	            {
		            memberDescription.CreateColumns(table);
		            memberDescription.CreateRelations(table);
	            }
            }

            // Beziehungen der basistabellen anlegen
            foreach (var type in managedTypes)
            {
	            var itemType = ItemType.GetItemType(type);
	            var table = dataSet.Tables[itemType.TableName];
	            foreach (var prop in GetItemBaseProperties(type))
	            {
		            if (prop.Attribute.ManyToOneType != null)
		            {
			            var otherTableName = ItemType.GetItemType(prop.Attribute.ManyToOneType).TableName;
			            // The target table must already exist, which holds because the first pass
			            // created a table for every managed type.
			            var parentColumn = table.DataSet.Tables[otherTableName].Columns["id"];
			            var childColumn = table.Columns[prop.PropertyInfo.Name + "Id"];
			            // Formatting the DataTable inserts its TableName.
			            string foreignKey = string.Format("FK_{0}_{1}", table, otherTableName);
			            // Names longer than 21 characters keep the first 3 characters of the table
			            // name and drop the excess after them: for CustomerOrders and Product, 25
			            // characters become FK_CusrOrders_Product, exactly 21.
			            if (foreignKey.Length > 21)
			            {
				            foreignKey = string.Format(
					            "FK_{0}_{1}",
					            table.TableName.Substring(0, Math.Min(3, table.TableName.Length)) + table.TableName.Substring(Math.Min(table.TableName.Length, 3 + (foreignKey.Length - 21))),
					            otherTableName);
			            }
			            // When two properties would produce the same name, the property name is
			            // appended to keep the constraint and relation names distinct.
			            if (table.Constraints.Contains(foreignKey) || table.DataSet.Relations.Contains(foreignKey))
			            {
				            foreignKey = foreignKey + "_" + prop.PropertyInfo.Name;
			            }
			            // Changing a parent id cascades to the child column; deleting the parent
			            // sets the child column to null.
			            var fc = new ForeignKeyConstraint(
				            foreignKey,
				            parentColumn,
				            childColumn)
			            {
				            UpdateRule = Rule.Cascade,
				            DeleteRule = Rule.SetNull,
				            AcceptRejectRule = AcceptRejectRule.None
			            };
			            table.Constraints.Add(fc);
			            // The relation is created with createConstraints false because the
			            // matching constraint has just been added by hand.
			            table.DataSet.Relations.Add(new DataRelation(
				            foreignKey,
				            parentColumn,
				            childColumn,
				            false));
		            }
	            }
            }
            return dataSet;
        }
        #endregion

        #region properties
        /// <summary>
        /// All types mapped as <see cref="ItemType" />s. Not null.
        /// </summary>
        public IEnumerable<Type> ManagedTypes
        {
            get { return managedTypes; }
        }

        /// <summary>
        /// ItemTypes in the order of <see cref="ManagedTypes" />
        /// </summary>
        public IEnumerable<ItemType> ItemTypes
        {
            // Lazily maps each managed type through the ItemType cache, keeping the sorted order.
            get { foreach (var type in managedTypes) yield return ItemType.GetItemType(type); }
        }
        #endregion

        #region methods
        /// <summary>
        /// Gets the values with the <see cref="ItemBasePropertyAttribute" />.
        /// </summary>
        /// <param name="type">Is not null</param>
        /// <exception cref="ArgumentNullException">type==null</exception>
        public IEnumerable<ItemBasePropertyDescription> GetItemBaseProperties(Type type)
        {
            var itemType = ItemType.GetItemType(type);
            var list = new List<ItemBasePropertyDescription>();
            // Derived types return an empty list, so these columns appear only on root tables.
            if (itemType.InheritanceDescription == null)
            {
				foreach (var key in itemBaseProperties.Keys)
	            {
		            // Collects properties from every ItemBaseClass type that the given type is,
		            // derives from or implements.
		            if (key.IsAssignableFrom(type))
		            {
			            list.AddRange(itemBaseProperties[key]);
		            }
	            }
            }
            return list;
        }

        /// <summary>
        /// Determines if the specified type is managed in this metadata.
        /// </summary>
        /// <param name="type">May be null</param>
        /// <returns></returns>
        public virtual bool IsManagedType(Type type)
        {
            // A linear search of the list; null simply yields false.
            return managedTypes.Contains(type);
        }

        /// <summary>
        /// Returns the type of the specified ItemTypeReference.
        /// </summary>
        /// <param name="typeReference">Not null</param>
        /// <returns>Is not null</returns>
        /// <exception cref="InvalidOperationException">There is no type mapped as the provided type</exception>
        /// <exception cref="ArgumentNullException">typeReference==null!</exception>
        public Type GetType(ItemTypeReference typeReference)
        {
            // Matches on the simple type name only; when several managed types share a name, the
            // first one in sorted order is returned. When no type matches, First throws
            // InvalidOperationException.
            return managedTypes.First(type => type.Name == typeReference.TypeName);
        }
        #endregion

        private static Dictionary<Assembly, ItemMetadata> cache = new Dictionary<Assembly, ItemMetadata>();
    }
}
