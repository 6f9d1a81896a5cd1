/*
 * Sets up an NHibernate convention mapper whose persistence rules come from item metadata instead
 * of attributes or mapping files. Predicates registered in the constructor decide which types are
 * entities or roots, and which properties become the id, plain columns, many-to-one references or
 * bags. Each decision checks the ItemMetadata base-property list first and then the member
 * descriptions declared on the property's own type. Explicit class maps fix the id and version
 * columns for ItemBase and ExtensionSchema. BeforeMap handlers then fill in table names, column
 * names, lengths, laziness, user types, accessors, cascade and inverse settings for each mapped
 * member.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Type;
using System;
using System.Linq;

namespace RenriNex.Entities
{
    class EntitiesModelMapper : NHibernate.Mapping.ByCode.ConventionModelMapper
    {
        /// <summary>
        /// Holds the constructor argument; the registered lambdas capture the parameter itself, so
        /// both refer to the same instance.
        /// </summary>
        private readonly ItemMetadata metadata;

        public EntitiesModelMapper(ItemMetadata metadata)
        {
            this.metadata = metadata;

            // ExtensionSchema is an entity even though the metadata does not manage it; any other
            // type is an entity only if the metadata manages it.
            this.IsEntity((type, declared) => type == typeof(ExtensionSchema) || metadata.IsManagedType(type));
            // Types whose item type has an inheritance description are not roots; the
            // joined-subclass handler below gives them their table and key.
            this.IsRootEntity((type, declared) => type == typeof(ExtensionSchema) || ItemType.GetItemType(type).InheritanceDescription == null);
            // Checks run in order: every ExtensionSchema property persists, unmanaged types
            // persist nothing, base properties named in the metadata persist, and otherwise the
            // declared member description decides.
            this.IsPersistentProperty((propInfo, declared) => {
                if (propInfo.ReflectedType == typeof(ExtensionSchema)) return true;
                if (!metadata.IsManagedType(propInfo.ReflectedType)) return false;
                // Base properties match by name alone here, whether or not they carry a
                // ManyToOneType.
                if (metadata.GetItemBaseProperties(propInfo.ReflectedType).Any(d => d.PropertyInfo.Name == propInfo.Name))
                {
                    return true;
                }
                // Only descriptions declared on the reflected type are searched. If none has this
                // name, member is null, every type test below fails, and the property is ignored.
                // OneToOneLazyMemberDescription is not in the list, so such a member is not
                // persisted as a property; it only drives the foreign id generator in
                // BeforeMapClass.
                MemberDescription member = ItemType.GetItemType(propInfo.ReflectedType).DeclaredOnlyMemberDescriptions.FirstOrDefault(member => member.PropName == propInfo.Name);
                return 
                    member is ColumnMemberDescription || 
                    member is ConvertedColumnMemberDescription || 
                    member is ContextConvertedColumnMemberDescription ||
                    member is ManyToOneMemberDescription ||
                    member is CompositionMemberDescription ||
                    member is OneToManyMemberDescription ||
                    member is ManyToManyMemberDescription ||
                    member is ExtensionMemberDescription ||
                    member is BlobMemberDescription;
            });
            // A narrower test for scalar columns. A base property counts here only when its
            // attribute has no ManyToOneType, and the many-to-one predicate below takes the
            // opposite case, so each base property falls on exactly one side.
            this.IsProperty((propInfo, declared) => {
                if (!metadata.IsManagedType(propInfo.ReflectedType)) return false;
                if (metadata.GetItemBaseProperties(propInfo.ReflectedType).Any(d => d.PropertyInfo.Name == propInfo.Name && d.Attribute.ManyToOneType == null))
                {
                    return true;
                }
                MemberDescription member = ItemType.GetItemType(propInfo.ReflectedType).DeclaredOnlyMemberDescriptions.FirstOrDefault(member => member.PropName == propInfo.Name);
                return 
                    member is ColumnMemberDescription || 
                    member is ConvertedColumnMemberDescription ||
                    member is ContextConvertedColumnMemberDescription ||
                    member is ExtensionMemberDescription ||
                    member is BlobMemberDescription;
            });
            // A property named Id on any type is the identifier.
            this.IsPersistentId((propInfo, declared) => {
                if (propInfo.Name == nameof(ItemBase.Id)) return true;
                return false;
            });
            // Many-to-one and composition descriptions both map as many-to-one references; they
            // differ only in the cascade set in BeforeMapManyToOne.
            this.IsManyToOne((propInfo, declared) => {
                if (!metadata.IsManagedType(propInfo.ReflectedType)) return false;
                if (metadata.GetItemBaseProperties(propInfo.ReflectedType).Any(d => d.PropertyInfo.Name == propInfo.Name && d.Attribute.ManyToOneType != null))
                {
                    return true;
                }
                MemberDescription member = ItemType.GetItemType(propInfo.ReflectedType).DeclaredOnlyMemberDescriptions.FirstOrDefault(member => member.PropName == propInfo.Name);
                return 
                    member is ManyToOneMemberDescription ||
                    member is CompositionMemberDescription
                    ;
            });
            // Both collection kinds map as bags; IsOneToMany and IsManyToMany then choose the
            // relation used for the elements.
            this.IsBag((propInfo, declared) => {
                if (!metadata.IsManagedType(propInfo.ReflectedType)) return false;
                MemberDescription member = ItemType.GetItemType(propInfo.ReflectedType).DeclaredOnlyMemberDescriptions.FirstOrDefault(member => member.PropName == propInfo.Name);
                return
                    member is OneToManyMemberDescription ||
                    member is ManyToManyMemberDescription;
            });
            this.IsOneToMany((propInfo, declared) => {
                if (!metadata.IsManagedType(propInfo.ReflectedType)) return false;
                return ItemType.GetItemType(propInfo.ReflectedType).DeclaredOnlyMemberDescriptions.FirstOrDefault(member => member.PropName == propInfo.Name) is OneToManyMemberDescription;
            });
            this.IsManyToMany((propInfo, declared) =>
            {
                if (!metadata.IsManagedType(propInfo.ReflectedType)) return false;
                return ItemType.GetItemType(propInfo.ReflectedType).DeclaredOnlyMemberDescriptions.FirstOrDefault(member => member.PropName == propInfo.Name) is ManyToManyMemberDescription;
            });

            // Every item type uses the column "id" with a native generator, plus a "Version"
            // column that NHibernate uses for optimistic concurrency.
            this.Class<ItemBase>(map =>
            {
                map.Id(x => x.Id, m => {
                    m.Column("id");
                    m.Generator(Generators.Native);
                });
                map.Version(x => x.Version, m => {
                    m.Column("Version");
                });
            });
            // ExtensionSchema is mapped fully by hand, so the property handler returns early for
            // it and the class handler skips it.
            this.Class<ExtensionSchema>(map =>
            {
                map.Id(x => x.Id, m =>
                {
                    m.Column("id");
                    m.Generator(Generators.Native);
                });
                map.Version(x => x.Version, m =>
                {
                    m.Column("Version");
                });
                map.Property(x => x.Schema);
                map.Property(x => x.TableName);
                map.Property(x => x.DeletedFields);
                map.Table("ExtensionSchema");
            });
            // Runs for root classes. A type that declares a OneToOneLazy description takes its id
            // from the referenced object through a foreign generator, so both rows share one key.
            // SingleOrDefault throws if a type declares more than one such description.
            this.BeforeMapClass += (modelInspector, type, cam) =>
            {
                if (type != typeof(ExtensionSchema))
                {
                    ItemType itemType = ItemType.GetItemType(type);
                    MemberDescription? oneToOneMember = itemType.DeclaredOnlyMemberDescriptions.SingleOrDefault(md => md is OneToOneLazyMemberDescription);
                    if (oneToOneMember != null)
                    {
                        cam.Id(map =>
                        {
                            map.Column("id");
                            map.Generator(Generators.Foreign(oneToOneMember.PropInfo));
                        });
                    }
                    cam.Table(ItemType.GetTableName(type));
                }
            };
            // The subclass table joins its parent through a key column named "id", matching the
            // parent's id column.
            this.BeforeMapJoinedSubclass += (modelInspector, type, jsam) =>
            {
                ItemType itemType = ItemType.GetItemType(type);
                jsam.Key(km =>
                {
                    km.Column("id");
                });
                jsam.Table(itemType.TableName);
            };
            this.BeforeMapProperty += (modelInspector, member, propertyCustomizer) =>
            {
                if (member.LocalMember.ReflectedType == typeof(ExtensionSchema)) return;
                ItemType itemType = ItemType.GetItemType(member.LocalMember.ReflectedType);
                // Base properties have no declared description, so propertyMember can be null
                // here.
                MemberDescription? propertyMember = itemType.DeclaredOnlyMemberDescriptions.FirstOrDefault(md => md.PropName == member.LocalMember.Name);
                propertyMember.As<ColumnMemberDescription>(columnMember =>
                {
                    propertyCustomizer.Column(cm =>
                    {
                        cm.Name(columnMember.ColumnName);
                        // A MaxLength of zero or less leaves NHibernate's default length; a
                        // MaxLength of 200 gives a 200-character column.
                        if (columnMember.MaxLength > 0) cm.Length(columnMember.MaxLength);
                    });
                    propertyCustomizer.Lazy(columnMember.IsLazy);
                }).As<ConvertedColumnMemberDescription>(convertedColumnMember =>
                {
                    propertyCustomizer.Column(cm =>
                    {
                        cm.Name(convertedColumnMember.ColumnName);
                        if (convertedColumnMember.MaxLength > 0) cm.Length(convertedColumnMember.MaxLength);
                    });
                    propertyCustomizer.Lazy(convertedColumnMember.IsLazy);
                    // A closed user type is built for each converter: converter type X yields
                    // ConvertedColumnUserType<X>, with no parameters.
                    propertyCustomizer.Type(typeof(ConvertedColumnUserType<>).MakeGenericType(convertedColumnMember.ConverterType), null);
                }).As<ContextConvertedColumnMemberDescription>(contextConvertedColumnMember =>
                {
                    propertyCustomizer.Column(cm =>
                    {
                        cm.Name(contextConvertedColumnMember.ColumnName);
                        if (contextConvertedColumnMember.MaxLength > 0) cm.Length(contextConvertedColumnMember.MaxLength);
                    });
                    // Unlike the plain converted case, the description's Parameter is passed
                    // through UserTypeParameter, and laziness is left unset.
                    propertyCustomizer.Type(typeof(ContextConvertedColumnUserType<>).MakeGenericType(contextConvertedColumnMember.ConverterType), new UserTypeParameter() { Parameter = contextConvertedColumnMember.Parameter });
                }).As<ExtensionMemberDescription>(extensionMember =>
                {
                    propertyCustomizer.Column(cm =>
                    {
                        cm.Name(extensionMember.ColumnName);
                    });
                    // Extension and blob values go through custom accessors rather than direct
                    // property access, and no column length is set for them.
                    propertyCustomizer.Access(typeof(ExtensionPropertyAccessor));
                }).As<BlobMemberDescription>(blobMember =>
                {
                    propertyCustomizer.Column(cm =>
                    {
                        cm.Name(blobMember.ColumnName);
                    });
                    propertyCustomizer.Access(typeof(BlobPropertyAccessor));
                });
            };
            this.BeforeMapManyToOne += (modelInspector, member, propertyCustomizer) =>
            {
                // Base-property references get a column named after the property plus "Id": a
                // property Owner is stored in OwnerId.
                if (metadata.GetItemBaseProperties(member.LocalMember.ReflectedType).FirstOrDefault(d => d.PropertyInfo.Name == member.LocalMember.Name) != null)
                {
                    propertyCustomizer.Column(member.LocalMember.Name + "Id");
                    return;
                }
                ItemType itemType = ItemType.GetItemType(member.LocalMember.ReflectedType);
                MemberDescription? propertyMember = itemType.DeclaredOnlyMemberDescriptions.FirstOrDefault(md => md.PropName == member.LocalMember.Name);
                propertyMember.As<ManyToOneMemberDescription>(manyToOneMember =>
                {
                    propertyCustomizer.Column(manyToOneMember.ColumnName);
                    // When Fetch is set, the referenced row is loaded by a join in the same select
                    // instead of a separate query.
                    if (manyToOneMember.Fetch)
                    {
                        propertyCustomizer.Fetch(FetchKind.Join);
                    }
                    // Cascade is turned off only for a reference stored in the "id" column; other
                    // many-to-one references keep NHibernate's default cascade.
                    if (manyToOneMember.ColumnName == "id")
                    {
                        propertyCustomizer.Cascade(Cascade.None);
                    }
                }).As<CompositionMemberDescription>(compositionMember =>
                {
                    propertyCustomizer.Column(compositionMember.ColumnName);
                    if (compositionMember.Fetch)
                    {
                        propertyCustomizer.Fetch(FetchKind.Join);
                    }
                    // Compositions always get Cascade.None, whatever their Fetch setting.
                    propertyCustomizer.Cascade(Cascade.None);
                });
            };
            this.BeforeMapBag += (modelInspector, member, propertyCustomizer) =>
            {
                ItemType itemType = ItemType.GetItemType(member.LocalMember.ReflectedType);
                MemberDescription? propertyMember = itemType.DeclaredOnlyMemberDescriptions.FirstOrDefault(md => md.PropName == member.LocalMember.Name);
                // The key column lives in the child table and points back to the owner. When a
                // corresponding description exists, the bag is inverse, so the other side writes
                // the foreign key and changes to this bag alone are not saved.
                propertyMember.As<OneToManyMemberDescription>(oneToManyMember =>
                {
                    propertyCustomizer.Key(km =>
                    {
                        km.Column(oneToManyMember.ColumnName);
                    });
                    propertyCustomizer.Cascade(Cascade.None);
                    if (oneToManyMember.CorrespondingDescription != null) propertyCustomizer.Inverse(true);
                    propertyCustomizer.Access(typeof(BagPropertyAccessor));
                }).As<ManyToManyMemberDescription>(manyToManyMember =>
                {
                    propertyCustomizer.Key(km =>
                    {
                        km.Column(manyToManyMember.ColumnName);
                    });
                    propertyCustomizer.Cascade(Cascade.None);
                    propertyCustomizer.Access(typeof(BagPropertyAccessor));
                    // The pivot table holds ColumnName, pointing to the owner, and
                    // RelatedColumnName, pointing to the element, which is set in
                    // BeforeMapManyToMany. IsInverse marks the side that does not write pivot
                    // rows.
                    propertyCustomizer.Table(manyToManyMember.PivotTableName);
                    if (manyToManyMember.IsInverse)
                    {
                        propertyCustomizer.Inverse(true);
                    }
                });
            };
            // Names the element column in the pivot table; the key column for the owner was set in
            // BeforeMapBag.
            this.BeforeMapManyToMany += (modelInspector, member, manyToManyMapper) =>
            {
                ItemType itemType = ItemType.GetItemType(member.LocalMember.ReflectedType);
                MemberDescription? propertyMember = itemType.DeclaredOnlyMemberDescriptions.FirstOrDefault(md => md.PropName == member.LocalMember.Name);
                propertyMember.As<ManyToManyMemberDescription>(manyToManyMember =>
                {
                    manyToManyMapper.Column(manyToManyMember.RelatedColumnName);
                });
            };
        }
    }
}
