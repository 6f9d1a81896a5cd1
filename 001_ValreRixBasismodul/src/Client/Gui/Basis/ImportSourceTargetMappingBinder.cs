/*
 * Newtonsoft.Json binder that writes the listed mapping types under short fixed names instead of
 * full type and assembly names, and reads those names back to the same types.
 */
using Newtonsoft.Json.Serialization;
using System;

namespace RenriNex.ValreRix.Basismodul;

public class ImportDataMappingBinder : DefaultSerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // These cases and the checks in BindToName must match each other, or a written name will
        // not read back to the same type.
        switch (typeName)
        {
            case "StammdatenEintrag":
                return typeof(ImportStammdatenEintragMapping);
            case "Boolean":
                return typeof(ImportBooleanMapping);
            case "Gender":
                return typeof(ImportGenderMapping);
            case "Händigkeit":
                return typeof(ImportHändigkeitMapping);
            case "Data":
                return typeof(ImportDataMapping);
            default: // the settings around the mappings (ImportSettings, ImportMapping, ...)
                return base.BindToType(assemblyName, typeName);
        }
    }

    public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
        // A null assembly means only the short name is written. Any type not listed gets its usual
        // names from the base binder.
        assemblyName = null;
        if (serializedType == typeof(ImportStammdatenEintragMapping))
        {
            typeName = "StammdatenEintrag";
            return;
        }
        if (serializedType == typeof(ImportBooleanMapping))
        {
            typeName = "Boolean";
            return;
        }
        if (serializedType == typeof(ImportGenderMapping))
        {
            typeName = "Gender";
            return;
        }
        if (serializedType == typeof(ImportHändigkeitMapping))
        {
            typeName = "Händigkeit";
            return;
        }

        if (serializedType == typeof(ImportDataMapping))
        {
            typeName = "Data";
            return;
        }

        base.BindToName(serializedType, out assemblyName, out typeName);
    }
}
